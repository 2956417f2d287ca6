/*
 * Stores a regex pattern with options built from integer bit flags, and runs static Regex calls
 * with them.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace sx220t
{
    internal class RegexPattern
    {
        public RegexPattern(string pattern)
            : this(pattern, 0)
        {
        }

        private RegexOptions Options = RegexOptions.None;

        private string Pattern = "";

        public RegexPattern(string pattern, int flags)
        {
            Options = RegexOptions.None;
            // Bit 1 takes priority over bit 2, so flags 3 gives Singleline without Multiline.
            if ((flags & 1) == 1)
            {
                Options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                Options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                Options |= RegexOptions.IgnoreCase;
            }
            // Added for every flag value, including 0.
            Options |= RegexOptions.CultureInvariant;
            Pattern = pattern;
        }

        public bool IsMatch(string text)
        {
            // The pattern is parsed on each call, so an invalid pattern throws here rather than in
            // the constructor.
            bool result = Regex.IsMatch(text, Pattern, Options);
            return result;
        }

        public tQt GetMatches(string text)
        {
            // The input text is passed to tQt along with its matches.
            tQt result = new tQt(text, Regex.Matches(text, Pattern, Options));
            return result;
        }
    }
}
