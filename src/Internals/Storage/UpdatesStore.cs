/*
 * Keeps at most one serialized record per channel in a single isolated-storage file. Every Store
 * and Load first reads and deserializes the whole file. Store then rewrites the entire file, so
 * each save is a read-modify-write. A new IsolatedStorageFile is taken from the factory for each
 * access and disposed after it.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using FlareNet.Shared;
using FlareNet.Core.Internals.Utility;

namespace FlareNet.Core.Internals.Storage
{
    /// <summary>
    /// Provides a simple key/value store for update info. Update info 
    /// is serialized using a DataContractSerializer and is stored
    /// in the application's isolated storage.
    /// </summary>
    internal class UpdatesStore
    {
        private const string FileName = "StoredUpdates.dat";

        private readonly DataContractSerializer _serializer;

        private readonly Func<IsolatedStorageFile> _isoStorageFactory;

        public UpdatesStore(Func<IsolatedStorageFile> isoStorageFactory)
        {
            // The root name and namespace must match the file's root element. Otherwise reading
            // fails and falls back to an empty collection.
            _serializer = new DataContractSerializer(typeof(StoredUpdatesCollection), "StoredUpdatesCollection", "StoredUpdates");
            _isoStorageFactory = isoStorageFactory;
        }

        public void Store(StoredUpdateDto value)
        {
            var collection = LoadUpdatesCollection();
            // Matching ignores case, so saving "Beta" replaces a stored "beta" record. The new
            // record is then appended at the end.
            collection.StoredUpdates.RemoveAll(d => d.Channel.EqualsIgnoringCase(value.Channel));
            collection.StoredUpdates.Add(value);

            using (var isolatedStorage = _isoStorageFactory())
            {
                // CreateFile replaces the existing file, so the full collection is written each
                // time.
                using (var fs = isolatedStorage.CreateFile(FileName))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        using (var xmlWriter = new XmlTextWriter(sw))
                        {
                            _serializer.WriteObject(xmlWriter, collection);
                        }
                    }
                }
            }
        }

        public Option<StoredUpdateDto> Load(string channel)
        {
            var collection = LoadUpdatesCollection();
            // Matching ignores case as in Store. The first match is returned, or null when no
            // channel matches.
            return collection.StoredUpdates.FirstOrDefault(s => s.Channel.EqualsIgnoringCase(channel));
        }

        private StoredUpdatesCollection LoadUpdatesCollection()
        {
            using (var isolatedStorage = _isoStorageFactory())
            {
                // With no file yet, an empty collection is returned, and the first Store creates
                // the file.
                if (!isolatedStorage.FileExists(FileName))
                {
                    return new StoredUpdatesCollection();
                }

                using (var fs = isolatedStorage.OpenFile(FileName, FileMode.Open))
                {
                    try
                    {
                        return (StoredUpdatesCollection)_serializer.ReadObject(fs);
                    }
                    catch (SerializationException)
                    {
                        // An unreadable file is treated as empty, so the next Store overwrites it
                        // and every earlier record is lost. Only SerializationException is caught
                        // here.
                        return new StoredUpdatesCollection();
                    }
                }
            }
        }

        [DataContract(Name = "StoredUpdatesCollection", Namespace = "http://schemas.datacontract.org/2004/07/UpdatesStore")]
        private class StoredUpdatesCollection
        {
            private System.Collections.Generic.List<StoredUpdateDto> _storedUpdates;

            [DataMember(Name = "StoredUpdates")]
            public System.Collections.Generic.List<StoredUpdateDto> StoredUpdates
            {
                // DataContractSerializer does not run constructors, so without this lazy getter
                // the list would stay null after a read.
                get { return _storedUpdates ?? (_storedUpdates = new System.Collections.Generic.List<StoredUpdateDto>()); }
            }
        }
    }
}
