/*
 * Holds a regex pattern with options decoded from integer flag bits, and returns every match in an
 * input wrapped together with that input.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;

namespace cw160N
{
    internal sealed class RegexPattern
    {
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public RegexPattern(string pattern) : this(pattern, 0)
        {
        }

        public RegexPattern(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 takes precedence over bit 2, so flags 3 gives Singleline only and never
            // Multiline.
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }
            // Added for every flags value, including 0.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public UoQ Matches(string input)
        {
            // Each call applies the stored pattern and options.
            UoQ result = new UoQ(input, Regex.Matches(input, pattern, options));
            return result;
        }
    }
}
