/*
 * Builds the public release list for one channel from the downloaded feed, fetching the feed again
 * on every call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FlareNet.Core.Internals.Feed;
using FlareNet.Core.Internals.Feed.Models;
using FlareNet.Shared;

namespace FlareNet.Core.Internals
{
	internal class ReleaseHistoryDownloader
	{
		private readonly FeedDownloader _feedDownloader;

		public ReleaseHistoryDownloader(FeedDownloader feedDownloader)
		{
			_feedDownloader = feedDownloader;
		}
		
		public async Task<IList<ReleaseInfo>> GetReleases(string updateChannel)
		{
			var feed = await _feedDownloader.DownloadAsync();
			var channel = FindChannel(feed, updateChannel);
			var releases = new List<ReleaseInfo>();

			// An unknown channel gives an empty list rather than an error, and unlike UpdateFinder
			// there is no fallback to the default channel.
			if (channel == null)
			{
				return releases;
			}
			
			// Releases keep feed order and are not filtered by OS version.
			foreach (var release in channel.Releases)
			{
				releases.Add(new ReleaseInfo(release.Version)
				{
					Title = release.Title,
					Description = release.Description
				});
			}

			return releases;
		}
		
		private Channel FindChannel(IList<Channel> channels, string userChannel)
		{
			return channels.FirstOrDefault(c => c.Name.EqualsIgnoringCase(userChannel));
		}
	}
}
