/*
 * WINTRUST_DATA UI context: the file is being executed or installed.
 */
namespace FlareNet.Core.Internals.WinTrust
{
    internal enum WinTrustDataUIContext : uint
    {
        Execute = 0,
        Install = 1
    }
}
