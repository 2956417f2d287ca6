namespace Formatters
{
    using System.Data.Common;
    using System.Collections;
    using IEnumerator = System.Collections.IEnumerator;
    using System.Data.Odbc;
    using System.Text.RegularExpressions;
    using System.Management;
    using System.Security.Cryptography;

    /// <summary>
    /// A regular expression pattern with its matching options
    /// </summary>
    internal sealed class RegexPattern
    {
        public RegexPattern(string regex):this(regex, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public RegexPattern(string regex, int regexFlags)
        {
            //Setup regex options
            this.options = RegexOptions.None;

            // Bit 1 takes precedence over bit 2, so flags 3 give Singleline only. Bits other than
            // 1, 2 and 4 are ignored.
            if((regexFlags & 1) == 1)
                this.options |= RegexOptions.Singleline;
            else
                if((regexFlags & 2) == 2)
                    this.options |= RegexOptions.Multiline;

            if((regexFlags & 4) == 4)
                this.options |= RegexOptions.IgnoreCase;

            // Always added, so case-insensitive matching does not depend on the current culture.
            this.options |= RegexOptions.CultureInvariant;

            this.pattern = regex;
        }

        /// <summary>
        /// Gets a Matches class from a string using the properties set in this class
        /// </summary>
        /// <param name="value">The string to search on</param>
        /// <returns>A RegexMatchSet class containing the results of a regular expression</returns>
        public RegexMatchSet Search(string value)
        {
            // The pattern is parsed here, not in the constructor, so an invalid pattern throws
            // only on search, as does a null value.
            RegexMatchSet mc = new RegexMatchSet(value,Regex.Matches(value,this.pattern,this.options));
            return mc;
        }
    }
}
