using System;
using System.Text.RegularExpressions;

namespace dvo160T
{
    /// <summary>
    /// Wraps a regular expression built from a pattern and a set of option flags.
    /// </summary>
    internal sealed class RegEx
    {
        public RegEx(string pattern)
            : this(pattern, 0)
        {
        }

        private RegexOptions regexOptions = RegexOptions.None;
        private System.String expression = "";

        /// <summary>
        /// Builds a regular expression using the given expression.
        /// </summary>

        /// <param name="pattern">The expression used to build the regular expression.</param>
        /// <param name="options">The Settings used to build the regular expression.</param>
        public RegEx(string pattern, int options)
        {
            this.regexOptions = RegexOptions.None;
            // Bit 1 wins over bit 2, so options 3 gives Singleline without Multiline. Bit 4 adds
            // IgnoreCase independently, so 5 gives Singleline plus IgnoreCase.
            if ((options & 1) == 1)
            {
                this.regexOptions |= RegexOptions.Singleline; // SingleLine
            }
            else if ((options & 2) == 2)
                this.regexOptions |= RegexOptions.Multiline; // MultiLine
            if ((options & 4) == 4)
                this.regexOptions |= RegexOptions.IgnoreCase; // IgnoreCase

            // CultureInvariant is added for every value of options, including 0.
            this.regexOptions |= RegexOptions.CultureInvariant;
            expression = pattern;
        }

        /// <summary>
        /// Performs a parse of the given string looking for the options.
        /// </summary>
        /// <param name="data">The data the parse.</param>
        /// <returns>Returns an instance with the found data.</returns>
        public ParseResult Parse(string data)
        {
            // The pattern is only parsed here, so an invalid pattern throws ArgumentException on
            // Parse, not in the constructor.
            return new ParseResult(data, Regex.Matches(data, expression, regexOptions));
        }
    }
}
