/*
 * These tests cover the feed-reading jobs of FlareUpdater against a local FeedServer that serves
 * one XML feed with a default and a beta channel. xUnit builds a new instance for each test, so
 * every test gets its own server and a cleared update store. Dispose closes the listener. Parallel
 * runs are turned off because all tests share one isolated-storage file.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlareNet.Core.Tests
{
    public class FeedJobTests : IDisposable
    {
        /// <summary>
        /// In the default channel, releases are listed newest first and the minimum release is 1.5.
        /// Release 2.0 needs OS 999.0, so no real machine qualifies for it. AddFeed replaces {base}
        /// with this server's URL.
        /// </summary>
        private const string Feed = @"<channels>
  <channel name=""default"" minReleaseVersion=""1.5"">
    <title>Stable</title><description>Stable releases</description>
    <releases>
      <release minOSVersion=""999.0""><title>Release 2.0</title><description>Future OS only</description><version>2.0</version><update url=""{base}setup-2.0.exe"" /></release>
      <release><title>Release 1.8</title><description>Fixes</description><version>1.8</version><update url=""{base}setup-1.8.exe"" /></release>
      <release><title>Release 1.2</title><description>Old</description><version>1.2</version><update url=""{base}setup-1.2.exe"" /></release>
    </releases>
  </channel>
  <channel name=""beta"">
    <title>Beta</title><description>Previews</description>
    <releases>
      <release><title>Beta 1.9</title><description>Preview</description><version>1.9</version><update url=""{base}beta.exe"" /></release>
    </releases>
  </channel>
</channels>";

        private readonly FeedServer _server = new FeedServer();

        public FeedJobTests()
        {
            // The store is cleared before serving so that a download kept by an earlier run cannot
            // make UpdateDownloaded true here.
            FeedServer.ClearStoredUpdates();
            _server.AddFeed(Feed);
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// The product name stays fixed, so only the user's current version varies between tests.
        /// </summary>
        private FlareUpdater Updater(string userVersion) => new FlareUpdater(_server.FeedUrl, "FlareTest", Version.Parse(userVersion));

        [Fact]
        public async Task GetReleases_ListsTheChannelsReleasesInFeedOrder()
        {
            var releases = await Updater("1.0").GetReleases("default");

            // Release 2.0 is still listed despite its OS minimum, so listing does not apply the OS
            // filter that the check applies.
            Assert.Equal(new[] { "2.0", "1.8", "1.2" }, releases.Select(r => r.Version.ToString()));
            Assert.Equal("Release 1.8", releases[1].Title);
            Assert.Equal("Fixes", releases[1].Description);
        }

        [Fact]
        public async Task CheckForUpdate_OffersTheNewestReleaseTheOsSupports()
        {
            // For user 1.6, release 2.0 is skipped for the OS. Release 1.8 is newer than 1.6, and
            // 1.6 is at or above the 1.5 minimum, so the type is Normal.
            var info = await Updater("1.6").CheckForUpdate("default");

            Assert.Equal(UpdateType.Normal, info.Type);
            Assert.Equal("Release 1.8", info.Title);
            Assert.True(info.UpdateAvailable);
            Assert.False(info.UpdateDownloaded);
        }

        [Fact]
        public async Task CheckForUpdate_IsRequiredBelowTheChannelsMinimumRelease()
        {
            // For user 1.0, the version is below the channel's 1.5 minimum, so the same 1.8
            // release is offered as Required.
            var info = await Updater("1.0").CheckForUpdate("default");

            Assert.Equal(UpdateType.Required, info.Type);
            Assert.Equal("Release 1.8", info.Title);
        }

        [Fact]
        public async Task CheckForUpdate_IsNoneWhenTheUserIsUpToDate()
        {
            // For user 1.8, the user already has the newest eligible release, so the type is None
            // and nothing is available.
            var info = await Updater("1.8").CheckForUpdate("default");

            Assert.Equal(UpdateType.None, info.Type);
            Assert.False(info.UpdateAvailable);
        }

        [Fact]
        public async Task UnknownChannel_FallsBackToDefaultForACheckButListsNoReleases()
        {
            var updater = Updater("1.6");

            // The check on an unknown channel uses the default channel, but listing it returns
            // nothing. The beta channel lists only its own release.
            Assert.Equal("Release 1.8", (await updater.CheckForUpdate("nightly")).Title);
            Assert.Empty(await updater.GetReleases("nightly"));
            Assert.Equal("Beta 1.9", (await updater.GetReleases("beta")).Single().Title);
        }

        /// <summary>
        /// The three feeds are a channel without a releases element, a release whose version is
        /// "1", and a release with the relative URL "setup.exe".
        /// </summary>
        [Theory]
        [InlineData("<channels><channel><title>T</title><description>D</description></channel></channels>")]
        [InlineData("<channels><channel><title>T</title><description>D</description><releases><release><title>T</title><description>D</description><version>1</version><update url=\"http://127.0.0.1/s.exe\" /></release></releases></channel></channels>")]
        [InlineData("<channels><channel><title>T</title><description>D</description><releases><release><title>T</title><description>D</description><version>1.1</version><update url=\"setup.exe\" /></release></releases></channel></channels>")]
        public async Task ParserErrors_BecomeFlareException(string feed)
        {
            // This replaces the feed.xml served by the constructor, so both jobs below read the
            // broken feed.
            _server.AddFeed(feed);
            var updater = Updater("1.0");

            await Assert.ThrowsAsync<FlareException>(() => updater.GetReleases("default"));
            await Assert.ThrowsAsync<FlareException>(() => updater.CheckForUpdate("default"));
        }
    }
}
