/*
 * Immutable holder for the expected signer's name, thumbprint and policy OID that setup files are
 * checked against before launch.
 */
namespace FlareNet.Core
{
	public class CertificateInfo
	{
		public CertificateInfo(string certificateThumbprint, string certificateName, string issuerOid)
		{
			CertificateThumbprint = certificateThumbprint;
			CertificateName = certificateName;
			IssuerOid = issuerOid;
		}

		public string CertificateName { get; }

		public string CertificateThumbprint { get; }
		
		public string IssuerOid { get; }
	}
}
