/*
 * Holds four string settings, each "%", and a bit test.
 */
using System.Windows.Forms;
using System.Data.SqlTypes;
using System.Data.Odbc;
namespace DataProvider {
    internal static class WildcardDefaults {
        public static bool IsBooleanValue(int a) {
            // True only for 0 or 1: for 2, 2&~1 is 2, so the result is false.
            return (a&~1)==0;
        }
        public static string Wildcard="%";
        public static string Placeholder="%";
        public static string Escape="%";
        public static string Delimiter="%";
    }
}
