/*
 * Shared argument checks that throw the standard argument exceptions.
 */
using System;

namespace FlareNet.Shared
{
    internal static class Guard
    {
        public static void NotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        /// <summary>
        /// Null throws ArgumentNullException and "" throws ArgumentException.
        /// </summary>
        public static void NotEmpty(string value, string name)
        {
            // This runs first, so a null value fails here and Length below is read only on
            // non-null strings.
            NotNull(value, name);
            if (value.Length == 0)
                throw new ArgumentException("Value cannot be empty.", name);
        }
    }
}
