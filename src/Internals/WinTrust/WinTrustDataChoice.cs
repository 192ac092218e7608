/*
 * WINTRUST_DATA union choice: which kind of subject is being verified.
 */
namespace FlareNet.Core.Internals.WinTrust
{
    internal enum WinTrustDataChoice : uint
    {
        File = 1,
        Catalog = 2,
        Blob = 3,
        Signer = 4,
        Certificate = 5
    }
}
