/*
 * Builds plain exceptions from format strings; the two constants are message templates used by the
 * ODBC registry code.
 */
using System;

namespace MelmeTro.core
{
    public class CoreProviderExceptions
    {
        public const string ERROR_READ_REGISTRY = "Error reading registry: {0}";
        public const string DSN_TOO_LONG = "The Data Source Name '{0}' is longer than {1} characters.";

        public static Exception Exception(string code, string msg, params object[] args)
        {
            return new Exception(string.Format(msg, args));
        }
    }
}
