using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Records
{
    /// <summary>
    /// Work with regular expressions to do match and replace functions. This object
    /// keeps the regular expression string together with its options so the options
    /// are built once rather than on every call.
    /// 
    /// There are two main things happening in this object:
    /// 
    ///  1.) The regular expression string is stored for matching
    ///  2.) This class keeps track of the options given in bitmap form, built once in the constructor
    ///      
    /// </summary>
    internal sealed class RegexReplacer
    {
        // Private Methods -> Constructors, etc ]---------------------------------


        // 0 is default
        public RegexReplacer(string reg)
            : this(reg, 0)
        {
        }


        // Member Variables ]--------------------------------------

        // This keeps track of the options. you can have multiple options
        private RegexOptions _options = RegexOptions.None;
        // This is the string holding the regular expression
        private string _regString = "";

        // 1 Singleline, 2 Multiline, 4 Ignorecase
        public RegexReplacer(string reg, int options)
        {
            // Process: We are going to set a member variable of the object in regexoption form
            // with all the regular expression options listed that we want so we don't have to
            // create these again and again. So a user passes in an option integer value using a
            // bitmap to create different options so we use that to set the regular expression
            // option value to process the regular expression with

            // initially set to none
            _options = RegexOptions.None;

            // The else means Singleline wins when bits 1 and 2 are both set: options 3 gives
            // Singleline only, never Multiline. Bits above 4 are ignored.
            if ((options & 1) == 1) _options |= RegexOptions.Singleline;
            else if ((options & 2) == 2) _options |= RegexOptions.Multiline;

            if ((options & 4) == 4) _options |= RegexOptions.IgnoreCase;

            // CultureInvariant is always added, so IgnoreCase matching does not depend on the
            // current culture, and options 0 still yields CultureInvariant.
            _options |= RegexOptions.CultureInvariant;
            // The pattern is only stored here. An invalid pattern is not parsed until Match, where
            // Regex throws ArgumentException.
            _regString = reg;
        }

        public RegexMatchResult Match(string source)
        {
            // Regex.Matches throws ArgumentNullException when source is null.
            return new RegexMatchResult(source, Regex.Matches(source, _regString, _options));
        }

        /// <summary>
        /// Gets matches for the given string and regex string and does a replacement
        /// of the matches found.
        /// 
        /// No options are set here, so all the options must be included in the regular
        /// expression itself (ignore case with "(?i)", multiline "(?m)", etc.)
        /// </summary>
        /// <param name="strIn">Input string</param>
        /// <param name="regStr">Regular expression to determine which matches to replace</param>
        /// <param name="strReplace">A string to replace the found match with</param>
        /// <returns>A copy of the input string with the matched chunks replaced, or the input string if nothing matched</returns>
        public static string Replace(string strIn, string regStr, string strReplace)
        {
            // Options 0 leaves only CultureInvariant, so case and line behaviour must come from
            // inline flags in regStr.
            RegexReplacer regX = new RegexReplacer(regStr, 0);
            RegexMatchResult objMatches = regX.Match(strIn);

            // Check if this match has Items in it

            if (!objMatches.success())
            {
                // The same string instance comes back when nothing matched.
                return strIn;
            }
            else return objMatches.replace(strReplace);
        }
    }
}
