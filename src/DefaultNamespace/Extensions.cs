/*
 * Adds an item to a list only if it is not already present, and reports whether it was added.
 */
using System;
using System.Collections.Generic;

namespace DefaultNamespace
{
    public static class Extensions
    {
        public static bool AddUnique<T>(this List<T> list, T item)
        {
            if (list.Contains(item))
                return false;
            
            list.Add(item);
            return true;
        }
    }
}
