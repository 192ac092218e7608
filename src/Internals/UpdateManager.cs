/*
 * Coordinates finding, downloading, recording and retrieving updates for each channel.
 * DownloadNewestUpdate fetches and validates a setup, then saves a StoredUpdate through the
 * repository. FindNewestUpdate reports an update as already downloaded when the stored version
 * matches and its file exists. GetStoredUpdate re-checks the stored file's signature before
 * UpdateAsync launches it. Failures on the download path surface as FlareException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FlareNet.Core.Internals.Storage;

namespace FlareNet.Core.Internals
{
	internal class UpdateManager
	{
		private readonly UpdateRepository _updateRepository;
		private readonly IUpdateFacade _updateFacade;
		private readonly SetupFileValidator _setupFileValidator;

		public UpdateManager(UpdateRepository updateRepository, IUpdateFacade updateFacade, SetupFileValidator setupFileValidator)
		{
			_updateRepository = updateRepository;
			_updateFacade = updateFacade;
			_setupFileValidator = setupFileValidator;
		}

		public StoredUpdate GetStoredUpdate(string updateChannel, CertificateInfo certificateInfo)
		{
			var storedUpdate = _updateRepository.Load(updateChannel);
			// Zero length and an empty hash skip those checks, leaving only the Windows trust and
			// signer checks on the stored file.
			var isSetupFileValid = _setupFileValidator.IsValid(storedUpdate.SetupPath, 0, string.Empty, certificateInfo, true, true);
			if (!isSetupFileValid)
			{
				return null;
			}

			return storedUpdate;
		}

		public async Task<UpdateInfo> DownloadNewestUpdate(CertificateInfo certificateInfo, string updateChannel, Version userVersion)
		{
			var maybeUpdate = await _updateFacade.GetUpdate(updateChannel, userVersion);
			
			if (!maybeUpdate.HasValue)
			{
				// FindNewestUpdate reports an unavailable update in this case, but here
				// downloading with nothing newer is an error.
				throw new FlareException("Update is not found");
			}

			var update = maybeUpdate.Value;
			var maybeSetupFile = await _updateFacade.GetSetupFile(updateChannel, userVersion, update, certificateInfo);
			
			if (!maybeSetupFile.HasValue)
			{
				throw new FlareException("Setup file is invalid");
			}

			// This save happens only after the setup file has passed validation.
			SaveUpdateDetails(updateChannel, update, maybeSetupFile.Value);

			return UpdateInfo.CreateDownloadedUpdate(update.Type, update.Title, update.Description);
		}

		public async Task<UpdateInfo> FindNewestUpdate(string updateChannel, Version userVersion)
		{
			var maybeUpdate = await _updateFacade.GetUpdate(updateChannel, userVersion);
			if (!maybeUpdate.HasValue)
			{
				return UpdateInfo.CreateUnavailableUpdate();
			}

			var update = maybeUpdate.Value;
			var storedUpdate = _updateRepository.Load(updateChannel);
			// Example: the feed offers 2.1, the stored record is 2.1 and its file exists, so the
			// result is Downloaded. A stored 2.0 or a deleted file gives Available.
			if (storedUpdate.IsVersionCompatible(update.Version) && IsSetupFilePersisted(storedUpdate))
			{
				return UpdateInfo.CreateDownloadedUpdate(update.Type, update.Title, update.Description);
			}
			
			return UpdateInfo.CreateAvailableUpdate(update.Type, update.Title, update.Description);
		}

		private void SaveUpdateDetails(string updateChannel, Update update, string setupFile)
		{
			_updateRepository.Save(new StoredUpdate(update.Version, updateChannel, setupFile)
			{
				Description = update.Description,
				Title = update.Title,
				Type = update.Type,
				Arguments = update.Arguments
			});
		}

		protected virtual bool IsSetupFilePersisted(StoredUpdate update)
		{
			return File.Exists(update.SetupPath);
		}
	}
}
