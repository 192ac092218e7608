/*
 * WINTRUST_DATA revocation setting: no check, or check the whole chain.
 */
namespace FlareNet.Core.Internals.WinTrust
{
    internal enum WinTrustDataRevocationChecks : uint
    {
        None = 0x00000000,
        WholeChain = 0x00000001
    }
}
