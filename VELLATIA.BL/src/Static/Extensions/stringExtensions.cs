using System;
using System.Collections.Generic;
using System.Globalization;

namespace VELLATIA.BL.Static.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Implicit converter helper to avoid cases when different PCs
        /// have different "." or "," as double separator in mathematical expressions.
        /// </summary>
        /// <param name="value"></param>
        public static double ToDouble(this string value)
        {
            double result;
            // The current culture is tried first without group separators, so "1,5" on a machine
            // with a comma separator gives 1.5, and "12.6" there falls through to the invariant
            // parse.
            if (double.TryParse(value,
                NumberStyles.Any & ~NumberStyles.AllowThousands,
                CultureInfo.CurrentCulture, out result))
                return result;

            if (double.TryParse(value,
                NumberStyles.Any & ~NumberStyles.AllowThousands,
                CultureInfo.CurrentUICulture, out result))
                return result;

            // Invariant culture is the last fallback, so "1.5" still parses when both user
            // cultures use a comma.
            if (double.TryParse(value, NumberStyles.Any,
                CultureInfo.InvariantCulture, out result))
                return result;

            // Null, empty or unparsable text ends here, so callers never get a default value.
            throw new DoubleParseException("GetDouble could not match any culture to convert for: " + value);
        }

        public static IEnumerable<string> SplitInParts(this String s, Int32 partLength)
        {
            if (s == null)
                throw new ArgumentNullException(nameof(s));
            if (partLength <= 0)
                throw new ArgumentException("Part length has to be positive.", nameof(partLength));

            // The last part holds the remainder: "ABCDEFG" with length 3 yields "ABC", "DEF", "G".
            // An empty string yields no parts.
            for (var i = 0; i < s.Length; i += partLength)
                yield return s.Substring(i, Math.Min(partLength, s.Length - i));
        }

        public static byte[] GetBytes(this string s)
        {
            var bytes = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                // The cast keeps only the low byte of each UTF-16 char, so characters above 255
                // lose data.
                bytes[i] = (byte)s[i];
            }
            return bytes;
        }

        public static byte[] GetBytesArgument(string s)
        {
            var bytes = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                bytes[i] = (byte)s[i];
            }
            return bytes;
        }
    }
}
