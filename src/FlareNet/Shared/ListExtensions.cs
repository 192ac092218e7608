using System.Collections.Generic;

namespace FlareNet.Shared
{
    internal static class ListExtensions
    {
        /// <summary>
        /// Appends the items in their order.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
                list.Add(item);
        }
    }
}
