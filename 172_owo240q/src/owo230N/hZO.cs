/*
 * Parses setting strings: S to int and D to bool. A null gives 0 or false, and any unparseable
 * text is rethrown as an IT tagged rsb:StrFormat that quotes the text.
 */
using System;

namespace owo230N {
    internal class hZO {
        public static int S(string value) {
            int result;

            if (value == null) {
                result = 0;
            } else {
                try {
                    // Trims first, so ' 42 ' gives 42, while '4.2' throws.
                    result = Int32.Parse(value.Trim());
                } catch (Exception) {
                    throw new IT("rsb:StrFormat", "Error parsing integer value [" + value + "]");
                }
            }

            return result;
        }

        public static bool D(string value) {
            bool result;

            if (value == null) {
                result = false;
            } else {
                value = value.Trim();

                // Matching ignores case, so 'YES' and 'True' give true; any other value than these
                // six words throws.
                if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
                    result = true;
                } else if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
                    result = false;
                } else {
                    throw new IT("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
                }
            }

            return result;
        }
    }
}
