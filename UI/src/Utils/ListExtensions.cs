using System.Collections.Generic;

namespace Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Removes the first occurrence of the item if the list holds it; true if it did.
        /// </summary>
        public static bool TryRemove<T>(this List<T> list, T item)
        {
            return list.Remove(item);
        }
    }
}
