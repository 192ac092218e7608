/*
 * Model of one downloadable update. Url and ReliabilityOptions go through Guard and are read-only,
 * while Arguments stays settable and is empty when the feed omits it.
 */
using FlareNet.Shared;

namespace FlareNet.Core.Internals.Feed.Models
{
    /// <summary>
    /// Represents an actual update.
    /// </summary>
    internal sealed class Update
    {
        public Update(System.Uri url, ReliabilityOptions reliabilityOptions)
        {
            Guard.NotNull(reliabilityOptions, "reliabilityOptions");
            Guard.NotNull(url, "url");

            Url = url;
            ReliabilityOptions = reliabilityOptions;
        }

        public System.Uri Url { get; }

        public ReliabilityOptions ReliabilityOptions { get; }

        public string Arguments { get; set; }
    }
}
