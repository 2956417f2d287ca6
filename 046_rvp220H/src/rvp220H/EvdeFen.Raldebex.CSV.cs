using System.Text.RegularExpressions;

namespace rvp220H {
    internal sealed class RegExp {
        #region Construction

        public RegExp(string pattern) : this(pattern, 0) { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="RegExp" /> class.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="flags">The flags: <br />
        /// 1: Singleline,
        /// 2: Multiline, 
        /// 4: IgnoreCase.</param>
        public RegExp(string pattern, int flags) {
            options = RegexOptions.None;

            // Flags 1 and 2 exclude each other: when both are set, only Singleline applies.
            if ((flags & 1) == 1) {
                options |= RegexOptions.Singleline;
            } else if ((flags & 2) == 2) {
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) { options |= RegexOptions.IgnoreCase; }
            // CultureInvariant is always added, so IgnoreCase ignores the current culture's casing
            // rules.
            options |= RegexOptions.CultureInvariant;

            _pattern = pattern;
        }
        #endregion


        #region Fields

        private RegexOptions options = RegexOptions.None;
        private string _pattern = "";
        #endregion

        #region Public Methods

        /// <summary>
        ///   Searchs the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public CZX Search(string input) {
            // The pattern is first parsed here, so a bad pattern throws ArgumentException on
            // Search rather than at construction.
            CZX ret = new CZX(
                input,
                System.Text.RegularExpressions.Regex.Matches(input, _pattern, options));
            return ret;
        }
        #endregion
    }
}
