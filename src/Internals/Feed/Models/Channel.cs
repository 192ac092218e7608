using System;
using System.Collections.Generic;
using FlareNet.Shared;

namespace FlareNet.Core.Internals.Feed.Models
{
    /// <summary>
    /// Represents a channel for an application, usually
    /// specified with the &lt;channel&gt; element within
    /// the feed.
    /// </summary>
    internal sealed class Channel
    {
        public Channel(string name)
        {
            // The parser always supplies a name, falling back to "default".
            Guard.NotEmpty(name, "name");
            Name = name;
        }

        /// <summary>
        /// Defaults to 0.0 when the feed sets no minimum.
        /// </summary>
        public Version MinimumReleaseVersion { get; set; } = new Version();

        public string Name { get; }

        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Get-only; the parser fills both lists after construction.
        /// </summary>
        public IList<Release> Releases { get; } = new List<Release>();

        public IList<Version> DeprecatedReleases { get; } = new List<Version>();
    }
}
