using System;
using System.Runtime.CompilerServices;


namespace ks230A {
    /// <summary>
    /// Summary description for StringFormat.
    /// </summary>
    internal class lbC {
        /// <summary>
        /// Converts a string into an integer value.  If the string value is null then zero is returned.
        /// 
        /// The following String values are converted as follows: [Value is integer String] Returns the integer value of the String.
        /// </summary>
        /// <param name="value">The string to attempt to convert to an integer value.</param>
        /// <returns>The converted integer value.</returns>
        /// <exception cref="uu">If there was an error parsing the integer.</exception>
        public static int X(string value) {
            int result;
            if (value == null)
                result = 0;
            else {
                try {
                    // Surrounding whitespace is ignored; an empty or non-numeric string throws.
                    result = int.Parse(value.Trim());
                }
                catch (System.Exception) {
                    throw new uu("rsb:StrFormat", "Error parsing integer value [" + value + "]");
                }
            }
            return result;
        }
        /// <summary>
        /// Converts a string into a boolean value.  If the string value is null then false is returned.
        /// 
        /// The following String values are converted as follows:
        /// 1, yes, true: True (case-insensitive)
        /// 0, no, false: False (case-insensitive)
        /// </summary>
        /// <param name="value">The string to attempt to convert to a boolean value.</param>
        /// <returns>The converted boolean value.</returns>
        /// <exception cref="uu">If there was an error parsing the boolean.</exception>
        public static bool k(string value) {
            if (value == null)
                return false;

            // Text that matches neither list, including an empty string, throws instead of
            // returning false.
            value = value.Trim();
            if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
                return true;
            if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
                return false;
            throw new uu("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
        }
    }
}
