using System.Collections;
using System.Collections.Generic;

namespace ZenvaRio
{
    public static class ListExtensions
    {
        /// <summary>
        /// The elements of the list that are of type T, in order, as a new list.
        /// </summary>
        public static List<T> OfType<T>(this IList list)
        {
            var result = new List<T>();
            foreach (var item in list)
            {
                if (item is T)
                {
                    result.Add((T)item);
                }
            }
            return result;
        }
    }
}
