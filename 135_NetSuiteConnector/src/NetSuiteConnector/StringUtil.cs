using System.Text.RegularExpressions;

namespace NetSuiteConnector {
    /// <summary>
    /// String checks and setting-name forms of the provider.
    /// </summary>
    internal static class StringUtil {
        private static readonly Regex Spaces = new Regex(@"\s+");

        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool IsNullOrEmpty(string value) {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// The form a setting's name is looked up under: without spaces, in lower case, as the
        /// builder keeps it ("Auth Scheme" gives "authscheme").
        /// </summary>
        public static string hp(string name) {
            return Spaces.Replace(name, string.Empty).ToLowerInvariant();
        }

        /// <summary>
        /// The form a setting's name is stored under; the same as hp, so a look-up finds what was
        /// stored.
        /// </summary>
        public static string OU(string name) {
            return hp(name);
        }
    }
}
