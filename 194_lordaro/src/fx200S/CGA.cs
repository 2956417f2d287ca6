/*
 * Converts configuration strings to int, long and bool. A null input gives 0, 0 or false.
 * Otherwise the text is trimmed, and text that does not parse is rethrown as wG with code
 * rsb:StrFormat and the value in the message; this includes empty text and an int or long out of
 * range.
 */
using System;


namespace fx200S {
    internal class CGA {
        public static int k(String value) {
            if ((value == null)) {
                return 0;
            }
            try {
                return int.Parse(value.Trim());
            }catch (Exception) {
                throw new wG("rsb:StrFormat", "Error parsing integer value [" + value + "]");
            }
        }

        public static long L(String value) {
            if ((value == null)) {
                return 0;
            }
            try {
                return long.Parse(value.Trim());
            }catch (Exception) {
                throw new wG("rsb:StrFormat", "Error parsing long value [" + value + "]");
            }
        }

        public static bool b(String value) {
            if ((value == null)) {
                return false;
            }
            value = value.Trim();
            // Only the exact strings 1 and 0, or yes, no, true and false in any letter case, are
            // accepted, so 2 or on throws.
            bool match = value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true");
            if (match) {
                return true;
            }
            match = value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false");
            if (match) {
                return false;
            }
            throw new wG("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
        }
    }
}
