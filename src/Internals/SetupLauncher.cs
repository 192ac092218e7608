/*
 * Starts a setup executable with elevation requested through the runas verb, then notifies the
 * host through an optional callback.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace FlareNet.Core.Internals
{
	internal class SetupLauncher
	{
		public bool Start(string setupFile, string arguments, Action shutdownCallback = null)
		{
			// A missing file returns false without starting anything or invoking the callback.
			if (!File.Exists(setupFile))
			{
				return false;
			}

			bool isStarted = StartSetupProcess(setupFile, arguments);
			shutdownCallback?.Invoke();
			return isStarted;
		}

		protected virtual bool StartSetupProcess(string setupFile, string arguments)
		{
			using (var process = new Process
			{
				StartInfo = new ProcessStartInfo(setupFile)
				{
					Arguments = arguments,
					CreateNoWindow = true,
					Verb = "runas"
				}
			})
			{
				return process.Start();
			}
		}
	}
}
