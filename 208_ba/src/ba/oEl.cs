/*
 * Parses setting strings. x trims the text and parses an int, while T accepts 1, yes or true and
 * 0, no or false, with the words in any case. Null gives 0 or false, and any other text throws nB
 * rsb:StrFormat.
 */
using System;

namespace ba{
internal class oEl
{
    /// <summary>
    /// Convert string value to integer.
    /// </summary>
    public static int x(string str)
    {
        if (str == null)
        {
            return 0;
        } else {
            try
            {
                // Blank text trims to empty and fails here, as do values beyond the int range;
                // both end in nB.
                return int.Parse(str.Trim());
            }
            catch (Exception)
            {
                throw new nB("rsb:StrFormat", "Error parsing integer value [" + str + "]");
            }
        }
    }

    /// <summary>
    /// Convert string to boolean.
    /// </summary>
    public static bool T(string str)
    {
        if (str == null)
        {
            return false;
        } else {
            str = str.Trim();
            if (str.Equals("1") || str.ToLower().Equals("yes") || str.ToLower().Equals("true"))
            {
                return true;
            } else if (str.Equals("0") || str.ToLower().Equals("no") || str.ToLower().Equals("false"))
            {
                return false;
            } else {
                throw new nB("rsb:StrFormat", "Error parsing boolean value [" + str + "]");
            }
        }
    }
}
}
