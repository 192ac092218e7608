/*
 * WINTRUST_DATA UI choice: show all, show none, suppress bad, or suppress good.
 */
namespace FlareNet.Core.Internals.WinTrust
{
    internal enum WinTrustDataUIChoice : uint
    {
        All = 1,
        None = 2,
        NoBad = 3,
        NoGood = 4
    }
}
