/*
 * Returns the output of ValueParser.TryParseWithDefaults when that call succeeds; null, empty or
 * unparsed input is returned unchanged.
 */
using DataProvider;

namespace EvdeFen
{
    public class DSN
    {
        public static string ProtectSensitiveField(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            else if (ValueParser.TryParseWithDefaults(value, null, out string secureString))
            {
                return secureString;
            }
            else
            {
                return value;
            }
        }
    }
}
