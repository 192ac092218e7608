namespace FlareNet.Core.Internals.WinTrust
{
    /// <summary>
    /// Native result of WinVerifyTrust; any value other than Success means the file is not
    /// trusted.
    /// </summary>
    internal enum WinVerifyTrustResult : uint
    {
        Success = 0
    }
}
