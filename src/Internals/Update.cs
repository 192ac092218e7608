/*
 * Read-only view of a feed release chosen as an update, tagged with whether it is required.
 */
using System;
using FlareNet.Core.Internals.Feed.Models;
using FlareNet.Shared;

namespace FlareNet.Core.Internals
{
	internal sealed class Update
	{
		private readonly Release _release;

		public Update(UpdateType type, Release release)
		{
			Guard.NotNull(release, nameof(release));

			Type = type;
			_release = release;
		}
		
		public UpdateType Type { get; }

		public Version Version => _release.Version;
		public string Title => _release.Title;
		public string Description => _release.Description;
		/// <summary>
		/// These properties read through the release's update entry on every access instead of
		/// copying values at construction.
		/// </summary>
		public Uri SetupUrl => _release.Update.Url;
		public string Arguments => _release.Update.Arguments;

		public int SetupFileLength => _release.Update.ReliabilityOptions.Length;
		public string SetupFileHash => _release.Update.ReliabilityOptions.Hash;
	}
}
