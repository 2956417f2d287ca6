using System;

namespace ixberia
{
    /// <summary>
    /// Parser class used to parse string values to specific strongly-typed values.
    /// </summary>
    internal class ValueParser
    {
        /// <summary>
        /// Converts a string to an integer value.
        /// </summary>
        /// <param name="val">A string representing an integer.</param>
        /// <returns>An integer representing the supplied string.</returns>
        /// <exception cref="YT">Thrown if a supplied value is not an integer.</exception>
        public static int Parse2Integer(string val)
        {
            // A null input yields 0 rather than an error, and surrounding whitespace is ignored.
            if (val != null)
            {
                try
                {
                    return int.Parse(val.Trim());
                }
                catch (Exception)
                {
                    // Any parse failure, including values outside the int range such as
                    // "2147483648", becomes YT with the untrimmed input in the message.
                    throw new YT("rsb:StrFormat", "Error parsing integer value [" + val + "]");
                }
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Converts a string to a boolean value.
        /// </summary>
        /// <param name="val">A string representing a boolean value.</param>
        /// <returns>A boolean representing the supplied string.</returns>
        /// <exception cref="YT">Thrown if a supplied value is not a boolean value.</exception>
        public static bool Parse2Boolean(string val)
        {
            // Null yields false. "1" and "0" must match exactly, while yes/no/true/false are
            // compared after ToLower, so " TRUE " gives true and "2" throws YT.
            if (val != null)
            {
                val = val.Trim();
                if (val.Equals("1") || val.ToLower().Equals("yes") || val.ToLower().Equals("true"))
                {
                    return true;
                }
                else if (val.Equals("0") || val.ToLower().Equals("no") || val.ToLower().Equals("false"))
                {
                    return false;
                }
                else
                {
                    throw new YT("rsb:StrFormat", "Error parsing boolean value [" + val + "]");
                }
            }
            else
            {
                return false;
            }
        }
    }
}
