/*
 * Downloads the whole feed as one string with the injected HttpClient, then hands it to
 * FlareXmlFeedParser. Any HTTP failure propagates to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FlareNet.Core.Internals.Feed.Models;

namespace FlareNet.Core.Internals.Feed
{
    internal class FeedDownloader
    {
        private readonly FlareXmlFeedParser _feedParser;

        private readonly HttpClient _httpClient;

        private readonly string _feedUrl;

        public FeedDownloader(FlareXmlFeedParser feedParser, HttpClient httpClient, string feedUrl)
        {
            _feedParser = feedParser;
            _httpClient = httpClient;
            _feedUrl = feedUrl;
        }

        public async Task<IList<Channel>> DownloadAsync()
        {
            var feedContents = await _httpClient.GetStringAsync(_feedUrl);
            var channels = _feedParser.Parse(feedContents);
            // ToList runs the parser's lazy projection here, so a malformed channel throws from
            // this call rather than later when the list is read.
            return channels.ToList();
        }
    }
}
