/*
 * Selects the newest release a user should install from the parsed feed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlareNet.Core.Internals.Feed.Models;
using FlareNet.Core.Internals.Utility;
using FlareNet.Shared;

namespace FlareNet.Core.Internals
{
	internal sealed class UpdateFinder
	{
		public Option<Update> Find(IList<Channel> channels, string userChannel, Version userReleaseVersion, Version userOsVersion)
		{
			Guard.NotNull(userReleaseVersion, nameof(userReleaseVersion));
			Guard.NotNull(userOsVersion, nameof(userOsVersion));

			// FindUpdate returns null when nothing applies, and Option.HasValue checks for null,
			// so Some(null) reads as no update.
			return Option<Update>.Some(FindUpdate(channels, userChannel, userReleaseVersion, userOsVersion));
		}

		private static Update FindUpdate(IList<Channel> channels, string userChannel, Version userReleaseVersion, Version userOsVersion)
		{
			// Falls back to the channel named default when the requested one is absent.
			var channel = channels.FirstOrDefault(c => c.Name.EqualsIgnoringCase(userChannel)) ?? channels.FirstOrDefault(c => c.Name.EqualsIgnoringCase("default"));
			if (channel == null)
			{
				return null;
			}

			// Example: for user 1.0 on OS 6.3, with releases 1.1 (minimum OS 6.1) and 2.0 (minimum
			// OS 10.0), release 1.1 is selected. A channel minimum of 1.1 then makes it Required.
			var newestRelease = channel.Releases
				.Where(r => userOsVersion >= r.MinimumOsVersion)
				.OrderByDescending(r => r.Version)
				.FirstOrDefault();
			
			if (newestRelease == null || newestRelease.Version <= userReleaseVersion)
			{
				return null;
			}

			if (channel.MinimumReleaseVersion > userReleaseVersion)
			{
				return new Update(UpdateType.Required, newestRelease);
			}

			return new Update(UpdateType.Normal, newestRelease);
		}
	}
}
