/*
 * Adds an ordinal, case-insensitive string comparison as an extension method.
 */
using System;

namespace FlareNet.Shared
{
    internal static class StringExtensions
    {
        public static bool EqualsIgnoringCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
