/*
 * Instance-style forms of string.Format, string.IsNullOrEmpty and an ordinal, culture-independent,
 * case-insensitive string.Equals. IsNullOrEmpty and EqualsIgnoreCase also work on a null receiver,
 * and two nulls count as equal.
 */
using System;

namespace CalKj.Core.Extensions
{
    public static class StringExtensions
    {
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
