/*
 * Public entry point that wires the update pipeline together and exposes its steps. The private
 * constructor builds every collaborator once. One feed downloader serves both update lookup and
 * release history, one HttpClient serves both feed and setup downloads, and an update repository
 * sits over isolated storage. Callers check for an update, then download it, which validates and
 * stores the setup, then call UpdateAsync to launch the stored setup. Each public method checks
 * the channel and delegates. It lets FlareException pass unchanged and wraps any other exception
 * in one.
 */
using System;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Threading.Tasks;
using FlareNet.Core.Internals;
using FlareNet.Core.Internals.Feed;
using FlareNet.Core.Internals.Storage;
using FlareNet.Shared;

namespace FlareNet.Core
{
	public class FlareUpdater
	{
		private readonly Version _userVersion;
		private readonly SetupLauncher _setupLauncher;
		private readonly UpdateManager _updateManager;
		private readonly ReleaseHistoryDownloader _releaseHistoryDownloader;

		/// <summary>
		/// Product name and version come from the entry assembly, and the default HttpClient times
		/// out after five minutes.
		/// </summary>
		public FlareUpdater(string feedUrl)
			: this(feedUrl, GetEntryAssemblyName().Name, GetEntryAssemblyName().Version, IsolatedStorageFile.GetUserStoreForDomain, new SetupLauncher(), new HttpClient{ Timeout = TimeSpan.FromMinutes(5) })
		{ }

		public FlareUpdater(string feedUrl, HttpClient httpClient)
			: this(feedUrl, GetEntryAssemblyName().Name, GetEntryAssemblyName().Version, IsolatedStorageFile.GetUserStoreForDomain, new SetupLauncher(), httpClient)
		{ }

		public FlareUpdater(string feedUrl, string product, Version userVersion)
			: this(feedUrl, product, userVersion, IsolatedStorageFile.GetUserStoreForDomain, new SetupLauncher(), new HttpClient{ Timeout = TimeSpan.FromMinutes(5) })
		{ }

		/// <summary>
		/// Unlike the other public overloads, this one uses the assembly-scoped isolated store
		/// rather than the domain-scoped one.
		/// </summary>
		public FlareUpdater(string feedUrl, string product, Version userVersion, HttpClient httpClient)
			: this(feedUrl, product, userVersion, IsolatedStorageFile.GetUserStoreForAssembly, new SetupLauncher(), httpClient)
		{ }

		internal FlareUpdater(string feedUrl, string product, Version userVersion, SetupLauncher setupLauncher, Func<IsolatedStorageFile> isolatedStorageFactory)
			: this(feedUrl, product, userVersion, isolatedStorageFactory, setupLauncher, new HttpClient{ Timeout = TimeSpan.FromMinutes(5) })
		{ }

		/// <summary>
		/// Guards run before anything is built, so an empty URL or product, or a null version or
		/// client, fails at construction.
		/// </summary>
		private FlareUpdater(string feedUrl, string product, Version userVersion, Func<IsolatedStorageFile> isoStoreFactory, SetupLauncher setupLauncher, HttpClient httpClient)
		{
			Guard.NotEmpty(feedUrl, nameof(feedUrl));
			Guard.NotEmpty(product, nameof(product));
			Guard.NotNull(userVersion, nameof(userVersion));
			Guard.NotNull(httpClient, nameof(httpClient));

			_setupLauncher = setupLauncher;
			_userVersion = userVersion;

			var setupDownloader = new SetupDownloader(httpClient);
			var setupFilePathBuilder = new SetupFilePathBuilder(product);
			var feedDownloader = new FeedDownloader(new FlareXmlFeedParser(), httpClient, feedUrl);
			var updateRepository = new UpdateRepository(new UpdatesStore(isoStoreFactory));
			var setupFileValidator = new SetupFileValidator();
			var updateFinder = new UpdateFinder();
			var updateFacade = new UpdateDownloader(feedDownloader, updateFinder, setupFilePathBuilder, setupDownloader, setupFileValidator);

			_updateManager = new UpdateManager(updateRepository, updateFacade, setupFileValidator);
			
			_releaseHistoryDownloader = new ReleaseHistoryDownloader(feedDownloader);
		}

		public virtual async Task<UpdateInfo> CheckForUpdate(string updateChannel = "default")
		{
			// The guard sits outside the try, so whatever it throws reaches the caller unwrapped.
			Guard.NotEmpty(updateChannel, nameof(updateChannel));

			try
			{
				return await _updateManager.FindNewestUpdate(updateChannel, _userVersion);
			}
			catch (FlareException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new FlareException("Failed to check for update.", ex);
			}
		}

		public virtual async Task<UpdateInfo> DownloadUpdateAsync(CertificateInfo certificateInfo, string updateChannel = "default")
		{
			Guard.NotEmpty(updateChannel, nameof(updateChannel));

			try
			{
				return await _updateManager.DownloadNewestUpdate(certificateInfo, updateChannel, _userVersion);
			}
			catch (FlareException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new FlareException("Failed to update.", ex);
			}
		}
		
		/// <summary>
		/// Runs synchronously and returns a completed task. The result is true only if a stored
		/// setup for the channel passes the signature checks and its process starts. It is false
		/// when no valid setup is stored.
		/// </summary>
		public virtual Task<bool> UpdateAsync(CertificateInfo certificateInfo, string updateChannel = "default", Action shutdownCallback = null)
		{
			Guard.NotEmpty(updateChannel, nameof(updateChannel));

			try
			{
				var storedUpdate = _updateManager.GetStoredUpdate(updateChannel, certificateInfo);
				if (storedUpdate != null)
				{
					// SetupLauncher invokes the callback after attempting the start, whether or
					// not the start succeeded.
					return Task.FromResult(_setupLauncher.Start(storedUpdate.SetupPath, storedUpdate.Arguments, shutdownCallback));
				}

				return Task.FromResult(false);
			}
			catch (FlareException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new FlareException("Failed to update.", ex);
			}
		}
		
		public virtual async Task<System.Collections.Generic.IList<ReleaseInfo>> GetReleases(string updateChannel = "default")
		{
			Guard.NotEmpty(updateChannel, nameof(updateChannel));

			try
			{
				return await _releaseHistoryDownloader.GetReleases(updateChannel);
			}
			catch (FlareException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new FlareException("Failed to update.", ex);
			}
		}

		private static System.Reflection.AssemblyName GetEntryAssemblyName()
		{
			// GetEntryAssembly can return null, for example when called from unmanaged code, and
			// that case becomes a FlareException.
			return (System.Reflection.Assembly.GetEntryAssembly() ?? throw new FlareException("Failed to get entry assembly.")).GetName();
		}
	}
}
