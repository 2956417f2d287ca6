/*
 * Wraps a regex pattern with options built from integer flag bits and runs it over input strings,
 * handing the input and every match found to a Uix.
 */
namespace SelneVio.Email
{
    using System.Text.RegularExpressions;

    internal sealed class RegexPattern
    {
        public RegexPattern(string pattern) : this(pattern, 0)
        {
        }

        private RegexOptions _regexOptions = RegexOptions.None;
        private string _pattern = "";
        public RegexPattern(string pattern, int options)
        {
            _regexOptions = RegexOptions.None;
            // Bit 1 takes precedence: with both bits 1 and 2 set (options 3), only Singleline is
            // applied and Multiline is dropped.
            if ((options & 1) == 1)
            {
                _regexOptions |= RegexOptions.Singleline;
            }
            else if ((options & 2) == 2)
            {
                _regexOptions |= RegexOptions.Multiline;
            }

            if ((options & 4) == 4)
            {
                _regexOptions |= RegexOptions.IgnoreCase;
            }

            // CultureInvariant is always added, so IgnoreCase comparisons do not depend on the
            // current culture.
            _regexOptions =_regexOptions | RegexOptions.CultureInvariant;
            _pattern = pattern;
        }

        /// <summary>
        /// Matches the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        public Uix Match(string input)
        {
            // The static Regex.Matches is called on each use, and a null input throws
            // ArgumentNullException.
            Uix matches = new Uix(input, Regex.Matches(input, _pattern, _regexOptions));
            return matches;
        }
    }
}
