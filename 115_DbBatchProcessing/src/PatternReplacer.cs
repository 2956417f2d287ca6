using System.Text.RegularExpressions;

namespace DbBatchProcessing {
    /// <summary>
    /// Defines an object that can be used to replace text in strings.  Replacement (substitution) patterns can be "bound" at class instantiation, and the object can then be used to perform "find and replace" operations.
    /// </summary>
    internal sealed class PatternReplacer {
        /// <summary>
        /// Constructor, default options.
        /// </summary>
        /// <param name="sSearchPattern">The search pattern</param>
        public PatternReplacer(string sSearchPattern) : this(sSearchPattern, 0) {
        }

        private RegexOptions _options = RegexOptions.None;
        private string _searchPattern = "";
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sSearchPattern">The search pattern</param>
        /// <param name="iOptions">Regular expression options</param>
        public PatternReplacer(string sSearchPattern, int iOptions) {
            // Options always start from None, so they hold only what iOptions selects plus
            // CultureInvariant.
            _options = RegexOptions.None;

            bool b = (iOptions & 1) == 1;

            // Singleline
            if(b) {
                this._options |= RegexOptions.Singleline;
            } else {

                // Multiline is checked only when bit 1 is clear, so Singleline wins: an iOptions
                // of 3 gives Singleline alone.
                bool c = (iOptions & 2) == 2;

                // Multiline
                if(c) {
                    this._options |= RegexOptions.Multiline;
                }

            }

            // Bit 4 adds IgnoreCase whatever the other bits are, so 5 gives Singleline with
            // IgnoreCase. Bits above 4 are ignored, and CultureInvariant is always added.
            bool d = (iOptions & 4) == 4;

            // IgnoreCase
            if(d) {
                _options |= RegexOptions.IgnoreCase;
            }

            // Culture invariant
            _options |= RegexOptions.CultureInvariant;

            // The pattern is kept as text, so an invalid pattern only shows up when Match passes
            // it to Regex.Matches, which throws ArgumentException.
            _searchPattern = sSearchPattern;
        }

        /// <summary>
        /// Find all matches of the search pattern in a string.
        /// </summary>
        /// <param name="sInputString">The input string</param>
        /// <returns>PatternMatches</returns>
        public PatternMatches Match(string sInputString) {

            // Create a new PatternMatches object and return it to the caller
            PatternMatches g = new PatternMatches(sInputString, Regex.Matches(sInputString, this._searchPattern, this._options));

            return g;
        }

        /// <summary>
        /// Perform a simple search and replace.
        /// </summary>
        /// <param name="sInputString">Input string</param>
        /// <param name="sSearchPattern">Search pattern</param>
        /// <param name="sReplacementPattern">Replacement pattern</param>
        /// <returns>Modified string</returns>
        public static string Replace(string sInputString, string sSearchPattern, string sReplacementPattern) {

            // Instantiate a PatternReplacer object
            PatternReplacer g = new PatternReplacer(sSearchPattern, 0);

            // Now perform the replacement
            PatternMatches g1 = g.Match(sInputString);
            string s;
            // When g1.H() is false the input comes back unchanged; otherwise g1.R applies the
            // replacement pattern.
            bool b = !g1.H();

            // If the match step gives no go-ahead, return the original
            if(b) {
                s = sInputString; // No modifications
            } else {
                s = g1.R(sReplacementPattern);
            }

            return s;
        }

    }   // End of PatternReplacer class

}   // End of namespace
