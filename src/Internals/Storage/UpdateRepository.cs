/*
 * Converts between StoredUpdate and the StoredUpdateDto kept in UpdatesStore. Load returns an
 * EmptyStoredUpdate instead of null when the channel has no record.
 */
using System;

namespace FlareNet.Core.Internals.Storage
{
    internal class UpdateRepository
    {
        private readonly UpdatesStore _store;

        public UpdateRepository(UpdatesStore store)
        {
            _store = store;
        }

        public StoredUpdate Load(string channel)
        {
            var update = _store.Load(channel);
            if (!update.HasValue)
                return new EmptyStoredUpdate();

            return Map(update.Value);
        }

        public void Save(StoredUpdate info)
        {
            // The store first drops any record with the same channel, ignoring case, so saving
            // replaces rather than adds.
            _store.Store(Map(info));
        }

        private static StoredUpdate Map(StoredUpdateDto update)
        {
            // Version.Parse throws if the stored text is malformed. Versions round-trip through
            // ToString, so 1.2.0 is read back as 1.2.0.
            return new StoredUpdate(Version.Parse(update.Version), update.Channel, update.SetupPath)
            {
                Title = update.Title,
                Description = update.Description,
                Type = update.Type,
                Arguments = update.Arguments
            };
        }

        private static StoredUpdateDto Map(StoredUpdate update)
        {
            return new StoredUpdateDto
            {
                Title = update.Title,
                Description = update.Description,
                Type = update.Type,
                Channel = update.Channel,
                SetupPath = update.SetupPath,
                Version = update.Version.ToString(),
                Arguments = update.Arguments
            };
        }
    }
}
