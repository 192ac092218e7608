/*
 * Result returned to callers, giving an update's type and text and whether it is available and
 * already downloaded.
 */
namespace FlareNet.Core
{
	public class UpdateInfo
	{
		/// <summary>
		/// Type None, empty text and both flags false.
		/// </summary>
		internal static UpdateInfo CreateUnavailableUpdate()
		{
			return new UpdateInfo(UpdateType.None, "", "");
		}

		internal static UpdateInfo CreateDownloadedUpdate(UpdateType type, string title, string description)
		{
			// Downloaded implies available, so both flags are set.
			return new UpdateInfo(type, title, description) { UpdateAvailable = true, UpdateDownloaded = true };
		}

		internal static UpdateInfo CreateAvailableUpdate(UpdateType type, string title, string description)
		{
			// Only available, with UpdateDownloaded left false.
			return new UpdateInfo(type, title, description) { UpdateAvailable = true };
		}

		public UpdateInfo(UpdateType type, string title, string description)
		{
			Type = type;
			Title = title;
			Description = description;
		}

		public UpdateType Type { get; }
		
		public string Title { get; }
		public string Description { get; }

		public bool UpdateAvailable { get; set; }
		public bool UpdateDownloaded { get; set; }
	}
}
