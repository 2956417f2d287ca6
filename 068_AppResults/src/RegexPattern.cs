namespace App.Results
{
    using System;
    using System.Text.RegularExpressions;

    //------------------------------------------------------------------------------
    //
    //        A convenience class that simplifies using regular expressions. It
    //        can be used to match a string and to replace matches.
    //
    //------------------------------------------------------------------------------
    internal sealed class RegexPattern
    {
        /// <summary>
        /// Constructs a RegexPattern object using the regular expression pattern entered.
        /// By default, neither RegexOptions.Singleline nor RegexOptions.Multiline is set.
        /// Case sensitivity and other options need to be set explicitly.
        /// </summary>
        /// <param name="regexpPattern">
        /// Regular expression pattern to be matched.
        /// </param>
        public RegexPattern(string regexpPattern)
            : this(regexpPattern, 0)
        { }

        // describes what pattern to match and how to match it ... e.g. case insensitivity
        private RegexOptions re_Options = RegexOptions.None;
        // e.g. "abc(def)ghi(jkl)"
        private string patternToMatch = "";

        /// <summary>
        /// Constructs a RegexPattern object using the regular expression pattern
        /// given, and the given matching options.
        /// The matching options are provided as an integer, and can be a
        /// combination of flags: 1 for single line, 2 for multiple lines
        /// (ignored when 1 is set), and 4 to ignore case.
        /// </summary>
        /// <param name="regexpPattern">
        /// Regular expression pattern to be matched.
        /// </param>
        /// <param name="matchOptions">
        /// Flags indicating what options should be applied when matching a string.
        /// </param>
        public RegexPattern(string regexpPattern, int matchOptions)
        {
            re_Options = RegexOptions.None;
            // Bit 1 takes precedence: when both 1 and 2 are set, only Singleline is applied. For
            // example, 7 gives Singleline, IgnoreCase and CultureInvariant, and 6 gives Multiline
            // and IgnoreCase.
            if ((matchOptions & 1) == 1) // optimize for SINGLE LINE matching
                { re_Options |= RegexOptions.Singleline; }
            else if ((matchOptions & 2) == 2) // optimize for MUTLTIPLE LINE matching
                { re_Options |= RegexOptions.Multiline; }

            if ((matchOptions & 4) == 4) // ignore case
                { re_Options |= RegexOptions.IgnoreCase; }

            // This is always added whatever flags were passed, so case-insensitive matching does
            // not depend on the current thread's culture.
            re_Options |= RegexOptions.CultureInvariant;
            // and remember the regular expression sent
            patternToMatch = regexpPattern;
        }

        /// <summary>
        /// Matches the pattern that was provided when
        /// the RegexPattern object was constructed, and the matching options that might
        /// have been provided with it, against the string provided,
        /// and returns a MatchSet object containing the matches.
        /// </summary>
        /// <param name="matchString">
        /// The string to be matched against the regular expression
        /// in this RegexPattern object.
        /// </param>
        public MatchSet Match(string matchString)
        {
            // The pattern is only parsed here, so an invalid pattern throws ArgumentException on
            // the first Match call, not in the constructor. A null input or pattern throws
            // ArgumentNullException.
            MatchSet returnedMatches = new MatchSet
                (matchString, Regex.Matches(matchString, patternToMatch, re_Options));
            return returnedMatches;
        }

        /// <summary>
        /// Replaces the matches of the pattern in the source text with the
        /// replacement text. Returns the source unchanged when there is no match.
        /// </summary>
        /// <param name="source">
        /// Source text to check for the pattern.
        /// </param>
        /// <param name="pattern">
        /// The pattern to match, in regular expression format.
        /// </param>
        /// <param name="replacement">
        /// Text to replace the matched pattern with.
        /// </param>
        public static string ReplaceMatches(string source, string pattern, string replacement)
        {
            // Options 0 means case-sensitive matching with neither Singleline nor Multiline,
            // though the constructor still adds CultureInvariant.
            RegexPattern tD = new RegexPattern(pattern, 0);
            MatchSet returnedMatches = tD.Match(source);
            string returnedString;
            if (returnedMatches.V() == false)
                { returnedString = source; }
            else
                { returnedString = returnedMatches.E(replacement); }
            return returnedString;
        }
    }
}
