/*
 * Copies a list by cloning each element through ICloneable into a new List, in the original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaTix
{
    /// <summary>
    ///Extension methods for cloning
    /// </summary>
    ///https://stackoverflow.com/questions/8752715/c-sharp-deep-copy-generic-list

    internal static class Extensions_c
    {
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            // Each Clone result is cast back to T, so a clone of another type throws
            // InvalidCastException.
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }
    }
}
