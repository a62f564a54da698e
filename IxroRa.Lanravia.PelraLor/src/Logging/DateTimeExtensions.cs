/*
 * Formats a DateTime with the invariant culture, so separators and digits do not follow the
 * current thread's culture.
 */
using System;
using System.Globalization;

namespace IxroRa.Lanravia.PelraLor.Logging
{
    internal static class DateTimeExtensions
    {
        public static string ToStringInvariant(this DateTime dt, string formatString)
        {
            return dt.ToString(formatString, CultureInfo.InvariantCulture);
        }
    }
}
