/*
 * Converts option strings to int, long and bool. Null becomes 0 or false, and text that cannot be
 * read raises Bu with code rsb:StrFormat and the original value in the message.
 */
using System;
using System.Data.Odbc;

using EvdeFen.ADO;
using Microsoft.VisualBasic;

namespace dbo200c
{
    internal class TqZ
    {
        public static int o(string value)
        {
            int result;
            bool notNull = !(value == null);
            bool flag = !notNull;
            int fallback;
            if (flag)
            {
                fallback = 0;
                result = fallback;
            }
            else
            {
                try
                {
                    // Whitespace is trimmed first, so " 42 " gives 42. Non-digits, or a value past
                    // Int32 range such as 3000000000, land in the catch and become a Bu quoting
                    // the untrimmed text.
                    result = int.Parse(value.Trim());
                    return result;
                }
                catch (System.Exception)
                {
                    throw new Bu("rsb:StrFormat", "Error parsing integer value [" + value + "]");
                }
            }
            return result;
        }

        public static long d(string value)
        {
            long result;
            bool notNull = !(value == null);
            bool flag = !notNull;
            long num;
            if (flag)
            {
                num = 0L;
                result = num;
            }
            else
            {
                try
                {
                    // Same rules with the Int64 range, so 3000000000 parses here although o
                    // rejects it.
                    result = long.Parse(value.Trim());
                    return result;
                }
                catch (System.Exception)
                {
                    throw new Bu("rsb:StrFormat", "Error parsing long value [" + value + "]");
                }
            }
            return result;
        }

        public static bool E(string value)
        {
            bool result;
            bool check = !(value == null);
            bool flag = !check;
            bool flag2;
            if (flag)
            {
                flag2 = false;
                result = flag2;
            }
            else
            {
                value = value.Trim();
                // Matching is done after trimming. "yes"/"true" and "no"/"false" ignore case
                // through ToLower, but "1" and "0" must match exactly. Anything else, such as
                // "on", throws Bu instead of defaulting to false.
                check = !value.Equals("1") && !value.ToLower().Equals("yes") && !value.ToLower().Equals("true");
                flag = !check;
                if (flag)
                {
                    flag2 = true;
                    result = flag2;
                }
                else
                {
                    check = !value.Equals("0") && !value.ToLower().Equals("no") && !value.ToLower().Equals("false");
                    flag = !check;
                    if (flag)
                    {
                        flag2 = false;
                        result = flag2;
                    }
                    else
                    {
                        throw new Bu("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
                    }
                }
            }
            return result;
        }
    }
}
