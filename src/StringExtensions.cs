/*
 * Adds a Contains overload that takes a StringComparison. It is built on IndexOf.
 */
using System;

namespace CaoProv.FTPS
{
    public static class StringExtensions
    {
        public static bool Contains(this string instance, string substring, StringComparison comparison)
        {
            // A null substring throws ArgumentNullException, and a value that is not a defined
            // StringComparison member throws ArgumentException.
            if (substring == null)
                throw new ArgumentNullException(nameof(substring),
                                                "substring cannot be null.");
            else if (!Enum.IsDefined(typeof(StringComparison), comparison))
                throw new ArgumentException("comparison is not a member of StringComparison",
                                            nameof(comparison));
            // IndexOf returns -1 when there is no match. An empty substring is found at index 0,
            // so it counts as contained.
            return instance.IndexOf(substring, comparison) >= 0;
        }
    }
}
