/*
 * Chooses where a downloaded setup is stored, grouping files by product, channel and version under
 * the user's local application data.
 */
using System;
using System.IO;
using FlareNet.Shared;

namespace FlareNet.Core.Internals
{
	internal class SetupFilePathBuilder
	{
		private readonly string _product;

		public SetupFilePathBuilder(string product)
		{
			_product = product;
		}

		public string Build(string channel, Version version)
		{
			Guard.NotEmpty(channel, nameof(channel));
			Guard.NotNull(version, nameof(version));
			
			// Each call draws a fresh random name, so repeated downloads get distinct files.
			// Example: product App, channel beta and version 1.2.3 give
			// LocalAppData\App\Updates\beta\1.2.3\<random>.exe.
			string fileName = Path.ChangeExtension(Path.GetRandomFileName(), ".exe");
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			string updatesFolderPath = string.Format(@"{0}\Updates\{1}\{2}", _product, channel, version);
			return Path.Combine(folderPath, updatesFolderPath, fileName);
		}
	}
}
