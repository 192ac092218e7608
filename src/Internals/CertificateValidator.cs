/*
 * Checks the Authenticode signature on a downloaded setup file in two ways: Windows trust
 * verification of the whole file, and inspection of the signer certificate against an expected
 * CertificateInfo. SetupFileValidator calls both, in that order.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using FlareNet.Core.Internals.WinTrust;
using FlareNet.Shared;

namespace FlareNet.Core.Internals
{
	internal static class CertificateValidator
	{
		/// <summary>
		/// Passed as the window handle to WinVerifyTrust, which means there is no interactive user
		/// and no UI.
		/// </summary>
		private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
		private const string WINTRUST_ACTION_GENERIC_VERIFY_V2 = "{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}";
		private const string CertificatePoliciesOid = "2.5.29.32";

		[DllImport("wintrust.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = false)]
		private static extern WinVerifyTrustResult WinVerifyTrust(
			[In] IntPtr hwnd,
			[In, MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID,
			[In] WinTrustData pWVTData
		);

		public static bool IsValidCertificate(string fileName)
		{
			using (var fileInfo = new WinTrustFileInfo(fileName))
			using (var data = new WinTrustData(fileInfo))
			{
				Guid action = new Guid(WINTRUST_ACTION_GENERIC_VERIFY_V2);
				// Only Success counts, so every other result, including untrusted or unsigned,
				// returns false.
				return WinVerifyTrust(INVALID_HANDLE_VALUE, action, data) == WinVerifyTrustResult.Success;
			}
		}
		
		/// <summary>
		/// Every check must pass, and any exception yields false, such as CreateFromSignedFile
		/// throwing on an unsigned file. The subject must contain the expected name as a substring,
		/// the thumbprint must match via EqualsIgnoringCase, and the certificate must not have
		/// expired by local time.
		/// </summary>
		public static bool IsValidSigning(string setupFile, CertificateInfo certificateInfo)
		{
			try
			{
				var cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(setupFile));
				return IsCertificateCodeSigningEV(cert, certificateInfo) &&
				       cert.Verify() &&
				       !string.IsNullOrEmpty(cert.SubjectName.Name) &&
				       cert.Subject.Contains(certificateInfo.CertificateName) &&
				       !string.IsNullOrEmpty(cert.Thumbprint) &&
				       cert.Thumbprint.EqualsIgnoringCase(certificateInfo.CertificateThumbprint) &&
				       cert.NotAfter > DateTime.Now;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Formats each certificate-policies extension as text and accepts the certificate if the
		/// expected issuer policy OID appears anywhere in that text.
		/// </summary>
		private static bool IsCertificateCodeSigningEV(X509Certificate2 certificate, CertificateInfo certificateInfo)
		{
			return certificate.Extensions
				.Cast<X509Extension>()
				.Where(ext => ext.Oid.Value == CertificatePoliciesOid)
				.Select(ext => new AsnEncodedData(ext.Oid, ext.RawData).Format(true))
				.Any(ext => ext.Contains(certificateInfo.IssuerOid));
		}
	}
}
