/*
 * Record persisted after a successful download, holding the setup's path, version, channel, launch
 * arguments and display details.
 */
using System;
using FlareNet.Shared;

namespace FlareNet.Core.Internals.Storage
{
	internal class StoredUpdate
	{
		public StoredUpdate(Version version, string channel, string setupPath)
		{
			Guard.NotNull(version, nameof(version));
			
			Version = version;
			Channel = channel;
			SetupPath = setupPath;
		}

		public Version Version { get; }
		
		public string SetupPath { get; }
		
		public string Description { get; set; }
		
		public string Channel { get; }
		
		public string Title { get; set; }
		
		public UpdateType Type { get; set; }
		
		public string Arguments { get; set; }

		public virtual bool IsVersionCompatible(Version version)
		{
			// Version equality compares every component, so 1.2 does not equal 1.2.0.
			return (Version == version);
		}
	}
}
