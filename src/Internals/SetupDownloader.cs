/*
 * Downloads a setup file over HTTP and writes it to a given path, creating the parent folder when
 * needed.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using FlareNet.Shared;

namespace FlareNet.Core.Internals
{
	internal sealed class SetupDownloader
	{
		private readonly HttpClient _httpClient;

		public SetupDownloader(HttpClient httpClient)
		{
			_httpClient = httpClient;
		}

		public async Task DownloadAsync(System.Uri url, string setupFilePath)
		{
			Guard.NotNull(url, nameof(url));
			Guard.NotEmpty(setupFilePath, nameof(setupFilePath));

			using (var response = await _httpClient.GetAsync(url))
			{
				// A non-success status throws before any folder or file is created.
				response.EnsureSuccessStatusCode();

				EnsureDirectoryExists(setupFilePath);

				// GetAsync reads the whole response body by default, so this stream copies from
				// content already buffered in memory.
				var responseStream = await response.Content.ReadAsStreamAsync();
				await SaveSetup(setupFilePath, responseStream);
			}
		}

		private static async Task SaveSetup(string setupFilePath, Stream setupStream)
		{
			// File.Create truncates any existing file at the same path.
			using (var fileStream = File.Create(setupFilePath))
			{
				await setupStream.CopyToAsync(fileStream);
				await fileStream.FlushAsync();
			}
		}
		
		private static void EnsureDirectoryExists(string filePath)
		{
			string directoryPath = Path.GetDirectoryName(filePath);
			if (!Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}
		}
	}
}
