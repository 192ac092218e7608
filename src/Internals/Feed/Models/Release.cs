/*
 * Model of one feed release. Version and update go through Guard at construction and are read-only
 * afterwards. MinimumOsVersion defaults to 0.0.
 */
using System;
using FlareNet.Shared;

namespace FlareNet.Core.Internals.Feed.Models
{
    /// <summary>
    /// Represents a release that points to an actual update.
    /// </summary>
    internal sealed class Release
    {
        public Release(Version version, Update update)
        {
            Guard.NotNull(version, "version");
            Guard.NotNull(update, "update");

            Version = version;

            Update = update;
        }

        public Version Version { get; }

        public string Title { get; set; }

        public string Description { get; set; }

        public Update Update { get; }

        public Version MinimumOsVersion { get; set; } = new Version();
    }
}
