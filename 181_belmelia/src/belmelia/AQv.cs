/*
 * Turns optional setting text into int or bool values. Null gives 0 or false, the text is trimmed
 * first, and text that cannot be read raises an OW with code rsb:StrFormat that quotes the
 * original value.
 */
using System;

namespace belmelia
{
    internal class AQv
    {
        public static int F(string value)
        {
            if (value == null)
            {
                return 0;
            }
            try
            {
                return Int32.Parse(value.Trim());
            }
            catch (Exception)
            {
                // Every Int32.Parse failure ends up here, including numbers beyond the int range
                // such as 3000000000.
                throw new OW("rsb:StrFormat", "Error parsing integer value [" + value + "]");
            }
        }

        public static bool M(string value)
        {
            if (value == null)
            {
                return false;
            }
            value = value.Trim();
            // The words are compared case-insensitively after trimming, so " Yes " gives true,
            // while "2" or "on" matches neither list and throws.
            if (value.Equals("1") ||
                value.ToLower().Equals("yes") ||
                value.ToLower().Equals("true"))
            {
                return true;
            }
            if (value.Equals("0") ||
                value.ToLower().Equals("no") ||
                value.ToLower().Equals("false"))
            {
                return false;
            }
            throw new OW("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
        }
    }
}
