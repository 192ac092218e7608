/*
 * Serialized form of one stored update. The contract name, namespace and member names must stay
 * fixed, or existing files stop deserializing. Version, SetupPath and Channel are marked required,
 * so a record missing any of them makes the whole read fail.
 */
using System;
using System.Runtime.Serialization;
using FlareNet.Shared;

namespace FlareNet.Core.Internals.Storage
{
    [DataContract(Name = "StoredUpdate", Namespace = "http://schemas.datacontract.org/2004/07/UpdatesStore")]
    internal class StoredUpdateDto
    {
        [DataMember(Name = "Version", IsRequired = true)]
        public string Version { get; set; }

        [DataMember(Name = "SetupPath", IsRequired = true)]
        public string SetupPath { get; set; }

        [DataMember(Name = "Channel", IsRequired = true)]
        public string Channel { get; set; }

        [DataMember(Name = "Type")]
        public UpdateType Type { get; set; }

        [DataMember(Name = "Title")]
        public string Title { get; set; }

        [DataMember(Name = "Description")]
        public string Description { get; set; }

        [DataMember(Name = "Arguments")]
        public string Arguments { get; set; }
    }
}
