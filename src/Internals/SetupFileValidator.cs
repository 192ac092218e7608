/*
 * Decides whether a setup file on disk passes all requested checks, running the cheap size and
 * hash checks before the Windows trust and signer checks.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace FlareNet.Core.Internals
{
	internal class SetupFileValidator
	{
		/// <summary>
		/// Each check short-circuits. Both certificate checks are off unless requested, and the
		/// callers in UpdateDownloader and UpdateManager turn both on.
		/// </summary>
		public bool IsValid(string setupFile, int expectedLength, string expectedHash, CertificateInfo certificateInfo, bool validateCertificateChain = false, bool validateCert = false)
		{
			var validates = IsSetupLengthValid(setupFile, expectedLength) && IsSetupHashValid(setupFile, expectedHash);
			if (!validates)
			{
				return false;
			}
			
			if (validateCertificateChain)
			{
				validates = CertificateValidator.IsValidCertificate(setupFile);
				if (!validates)
				{
					return false;
				}
			}
			
			if (validateCert)
			{
				return CertificateValidator.IsValidSigning(setupFile, certificateInfo);
			}

			return true;
		}

		private static bool IsSetupLengthValid(string setupFilePath, int expectedLength)
		{
			// Zero disables the length check; UpdateManager passes zero and an empty hash so that
			// only the signatures are checked.
			if (expectedLength == 0)
			{
				return true;
			}

			var fileInfo = new FileInfo(setupFilePath);
			return expectedLength == fileInfo.Length;
		}

		private static bool IsSetupHashValid(string setupFilePath, string hash)
		{
			return string.IsNullOrEmpty(hash) || (CalculateMD5(setupFilePath).Equals(hash, StringComparison.Ordinal));
		}

		private static string CalculateMD5(string filename)
		{
			using (var md5 = MD5.Create())
			{
				using (var stream = File.OpenRead(filename))
				{
					var hash = md5.ComputeHash(stream);
					// Produces lowercase hex without dashes: bytes AB 01 give "ab01". The ordinal
					// comparison means an uppercase expected hash fails.
					return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
				}
			}
		}
	}
}
