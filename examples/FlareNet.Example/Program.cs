/*
 * Reads seven positional arguments and runs the updater's four jobs in order against one channel:
 * it lists releases, checks for an update, downloads with the given certificate details, then
 * starts the update with a shutdown callback. Exit code 2 means a wrong argument count, 1 means a
 * FlareException was caught and its message printed, and 0 means every job returned.
 */
using System;
using System.Threading.Tasks;
using FlareNet.Core;

namespace FlareNet.Example
{
    /// <summary>
    /// Runs the four jobs against a feed:
    /// FlareNet.Example.exe feedUrl product version channel thumbprint subjectName issuerOid
    /// </summary>
    internal static class Program
    {
        private static async Task<int> Main(string[] args)
        {
            // Any count other than seven prints usage and returns early, so every index up to
            // args[6] below is valid.
            if (args.Length != 7)
            {
                Console.WriteLine("usage: FlareNet.Example feedUrl product version channel thumbprint subjectName issuerOid");
                return 2;
            }

            var channel = args[3];
            // The last three arguments go to CertificateInfo in this order: thumbprint, subject
            // name, issuer OID.
            var certificate = new CertificateInfo(args[4], args[5], args[6]);
            try
            {
                var updater = new FlareUpdater(args[0], args[1], Version.Parse(args[2]));

                foreach (var release in await updater.GetReleases(channel))
                    Console.WriteLine($"release {release.Version}: {release.Title} - {release.Description}");

                var check = await updater.CheckForUpdate(channel);
                Console.WriteLine($"check: {check.Type} available={check.UpdateAvailable} downloaded={check.UpdateDownloaded} {check.Title}");

                // The download must come before UpdateAsync, which the tests show returns false
                // without calling the callback when nothing is stored.
                var download = await updater.DownloadUpdateAsync(certificate, channel);
                Console.WriteLine($"download: {download.Type} downloaded={download.UpdateDownloaded} {download.Title}");

                var started = await updater.UpdateAsync(certificate, channel, () => Console.WriteLine("shutdown: the installer is starting, closing the program"));
                Console.WriteLine($"update started: {started}");
                return 0;
            }
            catch (FlareException ex)
            {
                // Only FlareException is mapped to exit code 1.
                Console.WriteLine($"error: {ex.Message}");
                return 1;
            }
        }
    }
}
