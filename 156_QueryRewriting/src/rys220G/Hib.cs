/*
 * Static parsers that trim a string and convert it to int, long or bool. A null input gives 0 or
 * false. Text that cannot be parsed throws Ny with code rsb:StrFormat and the value in brackets.
 */
using System;

namespace rys220G
{
    class Hib
    {
        public static int Y(String value) {
            int result;
            bool hasValue = value != null;
            if(!hasValue) {
                result = 0;
            }
            else {
                try {
                    // int.Parse rejects both overflow and non-digit text, and both end in the same
                    // Ny error. For example, " 42 " gives 42, while "4.2" throws.
                    result = int.Parse(value.Trim());
                }
                catch(Exception) {
                    throw new Ny("rsb:StrFormat", "Error parsing integer value [" + value + "]");
                }
            }
            return result;
        }

        public static long G(String value) {
            long result;
            bool hasValue = value != null;
            if(!hasValue) {
                result = 0;
            }
            else {
                try {
                    // Same rule as Y but over the long range, so "3000000000" parses here yet
                    // would throw in Y.
                    result = long.Parse(value.Trim());
                }
                catch(Exception) {
                    throw new Ny("rsb:StrFormat", "Error parsing long value [" + value + "]");
                }
            }
            return result;
        }

        public static bool S(String value) {
            bool result;
            bool flag = value != null;
            if(!flag) {
                result = false;
            }
            else {
                value = value.Trim();
                // Words compare case-insensitively. For example, " YES " gives true and "False"
                // gives false.
                flag = !value.Equals("1") && !value.ToLower().Equals("yes") && !value.ToLower().Equals("true");
                if(!flag) {
                    result = true;
                }
                else {
                    flag = !value.Equals("0") && !value.ToLower().Equals("no") && !value.ToLower().Equals("false");
                    if(!flag) {
                        result = false;
                    }
                    else {
                        // The message shows the trimmed text, because value was reassigned above;
                        // for example, " y " reports [y].
                        throw new Ny("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
                    }
                }
            }
            return result;
        }
    }
}
