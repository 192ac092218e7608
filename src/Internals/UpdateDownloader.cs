/*
 * Implements the two network steps of updating: fetching the feed to pick an update, and
 * downloading and validating its setup. UpdateManager calls GetUpdate first and passes its result
 * to GetSetupFile.
 */
using System;
using System.Threading.Tasks;
using FlareNet.Core.Internals.Feed;
using FlareNet.Core.Internals.Utility;

namespace FlareNet.Core.Internals
{
	internal class UpdateDownloader : IUpdateFacade
	{
		private readonly FeedDownloader _feedDownloader;
		private readonly UpdateFinder _updateFinder;
		private readonly SetupFilePathBuilder _setupFilePathBuilder;
		private readonly SetupDownloader _setupDownloader;
		private readonly SetupFileValidator _setupFileValidator;

		public UpdateDownloader(FeedDownloader feedDownloader, UpdateFinder updateFinder, SetupFilePathBuilder setupFilePathBuilder, SetupDownloader setupDownloader, SetupFileValidator setupFileValidator)
		{
			_feedDownloader = feedDownloader;
			_updateFinder = updateFinder;
			_setupFilePathBuilder = setupFilePathBuilder;
			_setupDownloader = setupDownloader;
			_setupFileValidator = setupFileValidator;
		}

		public async Task<Option<Update>> GetUpdate(string updateChannel, Version userVersion)
		{
			var feed = await _feedDownloader.DownloadAsync();
			
			// The running OS version filters out releases that require a newer system.
			return _updateFinder.Find(feed, updateChannel, userVersion, Environment.OSVersion.Version);
		}

		public async Task<Option<string>> GetSetupFile(string updateChannel, Version userVersion, Update update, CertificateInfo certificateInfo)
		{
			// The folder path uses the user's current version, not the update's version.
			var setupFilePath = _setupFilePathBuilder.Build(updateChannel, userVersion);
			await _setupDownloader.DownloadAsync(update.SetupUrl, setupFilePath);
			// Length and hash come from the feed, and both trust checks are enabled. An unsigned
			// or mismatched setup yields None, and the downloaded file is left on disk.
			var isSetupFileValid = _setupFileValidator.IsValid(setupFilePath, update.SetupFileLength, update.SetupFileHash, certificateInfo, true, true);
			return isSetupFileValid ? Option<string>.Some(setupFilePath) : Option<string>.None;
		}
	}
}
