/*
 * Parses integer, long and boolean text after trimming it. Null gives 0 or false. Text that does
 * not parse throws a ProviderException with code rsb:StrFormat that quotes the input.
 */
using System;

namespace DataProviderSettings {
    class ValueParser {
        public static int ParseInt(String pstrI) {
            if (pstrI == null)
                return 0;

            try {
                // " 42 " gives 42. Text such as "4.2", or a number that overflows the type,
                // throws.
                return int.Parse(pstrI.Trim());
            } catch (Exception) {
                throw new ProviderException("rsb:StrFormat", "Error parsing integer value [" + pstrI + "]");
            }
        }

        public static long ParseLong(String pstrL) {
            if (pstrL == null)
                return 0;

            try {
                return long.Parse(pstrL.Trim());
            } catch (Exception) {
                throw new ProviderException("rsb:StrFormat", "Error parsing long value [" + pstrL + "]");
            }
        }

        public static bool ParseBool(String pstrB) {
            if (pstrB == null)
                return false;

            pstrB = pstrB.Trim();
            // "1", and yes or true in any case, give true; "0", no or false give false. " Yes "
            // gives true, while "2" or "" throws.
            if (pstrB.Equals("1") || pstrB.ToLower().Equals("yes") || pstrB.ToLower().Equals("true"))
                return true;

            else if (pstrB.Equals("0") || pstrB.ToLower().Equals("no") || pstrB.ToLower().Equals("false"))
                return false;

            throw new ProviderException("rsb:StrFormat", "Error parsing boolean value [" + pstrB + "]");
        }
    }
}
