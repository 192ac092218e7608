/*
 * WINTRUST_DATA state actions: ignore, verify, close the state, or the two cache variants.
 */
namespace FlareNet.Core.Internals.WinTrust
{
    internal enum WinTrustDataStateAction : uint
    {
        Ignore = 0x00000000,
        Verify = 0x00000001,
        Close = 0x00000002,
        AutoCache = 0x00000003,
        AutoCacheFlush = 0x00000004
    }
}
