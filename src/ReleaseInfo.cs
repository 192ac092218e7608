/*
 * Public description of one release in a channel's history: the version is required, while title
 * and description are optional.
 */
using System;
using FlareNet.Shared;

namespace FlareNet.Core
{
	public class ReleaseInfo
	{
		public ReleaseInfo(Version version)
		{
			Guard.NotNull(version, nameof(version));

			Version = version;
		}

		public Version Version { get; }
		
		public string Title { get; set; }
		
		public string Description { get; set; }
	}
}
