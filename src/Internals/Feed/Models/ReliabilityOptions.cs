/*
 * Holds an update's length and hash from feed attributes; Length is 0 when absent.
 */
namespace FlareNet.Core.Internals.Feed.Models
{
    internal sealed class ReliabilityOptions
    {
        public int Length { get; set; }

        public string Hash { get; set; }
    }
}
