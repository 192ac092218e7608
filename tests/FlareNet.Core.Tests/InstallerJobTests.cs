/*
 * These tests run the download and update jobs against a signed setup.exe from the test output's
 * Data folder, served next to a feed. The feed's length, MD5 hash and arguments fields are filled
 * in from that file and a random temporary output path. The tests expect the setup, once started,
 * to write its arguments into that path. Each test clears the stored update first, and Dispose
 * deletes the output file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace FlareNet.Core.Tests
{
    /// <summary>
    /// Needs the test root trusted (cert-sync --user Data/TestRoot.crt) and MONO_IOMAP=all, as
    /// the README's test command does.
    /// </summary>
    public class InstallerJobTests : IDisposable
    {
        /// <summary>
        /// This is the thumbprint Signer passes by default, and the tests expect it to be accepted
        /// for the served setup.
        /// </summary>
        private const string Thumbprint = "51265D393A7CF84146070F6685F1949292898FB2";
        private const string Feed = @"<channels><channel name=""default"">
  <title>Stable</title><description>Stable releases</description>
  <releases>
    <release><title>Release 2.0</title><description>Signed</description><version>2.0</version>
      <update url=""{base}setup.exe"" length=""{length}"" hash=""{hash}"" arguments=""{arguments}"" /></release>
  </releases>
</channel></channels>";

        private readonly FeedServer _server = new FeedServer();
        private readonly byte[] _setup = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "setup.exe"));
        /// <summary>
        /// Each instance gets a random file name, so the argument file written by one test cannot
        /// satisfy another.
        /// </summary>
        private readonly string _outputFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public InstallerJobTests()
        {
            FeedServer.ClearStoredUpdates();
            _server.Add("setup.exe", _setup);
            // By default the feed carries the correct hash. The refusal test serves a different
            // one when it needs to.
            ServeFeed(Md5(_setup));
        }

        public void Dispose()
        {
            _server.Dispose();
            File.Delete(_outputFile);
        }

        /// <summary>
        /// Calling this again overwrites feed.xml, so the last call decides what the updater reads.
        /// </summary>
        private void ServeFeed(string hash) => _server.AddFeed(Feed
            .Replace("{length}", _setup.Length.ToString())
            .Replace("{hash}", hash)
            .Replace("{arguments}", _outputFile + " --silent"));

        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        private FlareUpdater Updater(string userVersion = "1.0") => new FlareUpdater(_server.FeedUrl, "FlareTest", Version.Parse(userVersion));

        /// <summary>
        /// The signer uses a fixed subject name and an empty issuer OID.
        /// </summary>
        private static CertificateInfo Signer(string thumbprint = Thumbprint) => new CertificateInfo(thumbprint, "Example Corp", "");

        [Fact]
        public async Task DownloadUpdateAsync_StoresTheSignedSetup()
        {
            var updater = Updater();

            var info = await updater.DownloadUpdateAsync(Signer());

            Assert.True(info.UpdateDownloaded);
            Assert.Equal("Release 2.0", info.Title);
            // A fresh check now reports the stored download.
            Assert.True((await updater.CheckForUpdate()).UpdateDownloaded);
        }

        /// <summary>
        /// The cases are a served hash that differs from the setup's, a thumbprint other than the
        /// expected one, and a user who already has 2.0.
        /// </summary>
        [Theory]
        [InlineData("1.0", "00000000000000000000000000000000", Thumbprint, "Setup file is invalid")]
        [InlineData("1.0", null, "0000000000000000000000000000000000000000", "Setup file is invalid")]
        [InlineData("2.0", null, Thumbprint, "Update is not found")]
        public async Task DownloadUpdateAsync_Refuses(string userVersion, string hash, string thumbprint, string message)
        {
            // A null hash keeps the constructor's correct feed.
            if (hash != null)
                ServeFeed(hash);

            var error = await Assert.ThrowsAsync<FlareException>(() => Updater(userVersion).DownloadUpdateAsync(Signer(thumbprint)));

            Assert.Equal(message, error.Message);
            // After any refusal, nothing may be left stored.
            Assert.False((await Updater(userVersion).CheckForUpdate()).UpdateDownloaded);
        }

        [Fact]
        public async Task UpdateAsync_StartsTheStoredSetupWithTheFeedsArguments()
        {
            var updater = Updater();
            var shutdownCalled = false;
            await updater.DownloadUpdateAsync(Signer());

            // The update returns true and calls the shutdown callback.
            Assert.True(await updater.UpdateAsync(Signer(), shutdownCallback: () => shutdownCalled = true));

            Assert.True(shutdownCalled);
            // The setup runs on its own, so this polls up to 100 times at 100 ms, about ten
            // seconds, until the output file has content.
            for (var i = 0; i < 100 && !(File.Exists(_outputFile) && new FileInfo(_outputFile).Length > 0); i++)
                Thread.Sleep(100);
            Assert.Equal(_outputFile + " --silent", File.ReadAllText(_outputFile));
        }

        [Fact]
        public async Task UpdateAsync_IsFalseWithNothingStored()
        {
            var shutdownCalled = false;

            // With nothing stored, the update returns false and the callback is never called.
            Assert.False(await Updater().UpdateAsync(Signer(), shutdownCallback: () => shutdownCalled = true));
            Assert.False(shutdownCalled);
        }
    }
}
