namespace App.Models
{
    ///<summary>
    /// A simple regular expression facility. Use this class to avoid lots of boilerplate for repeated ad-hoc regular expression
    ///matching throughout your code
    ///</summary>
    internal sealed class RegexPattern
    {
        ///<summary>
        /// A constructor
        ///</summary>
        ///<param name="pattern">The regular expression to use</param>
        public RegexPattern(string pattern)
            : this(pattern, 0)
        {
        }

        private System.Text.RegularExpressions.RegexOptions options;
        private string pattern;

        ///<summary>
        /// Create an instance of this class to run a regular expression matching over a piece of text.
        ///</summary>
        ///<param name="pattern">The Regular expression to use</param>
        ///<param name="mode">Bit flags: 1=Singleline..the entire text is one long piece of text; 2=Multiline..the text is many lines of text; 4=Ignore case</param>
        public RegexPattern(string pattern, int mode)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;

            // Singleline wins over Multiline: mode 3 gives Singleline only, and the 2 bit counts
            // only when the 1 bit is clear. Bits other than 1, 2 and 4 are ignored.
            if((mode & 1) == 1)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if((mode & 2) == 2)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }

            if((mode & 4) == 4)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }

            // Always added, so that with IgnoreCase the case comparison does not depend on the
            // current culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }

        ///<summary>
        /// Run a regex against a piece of text
        ///</summary>
        ///<param name="text">The text to run this regex against</param>
        ///<returns>Zero or more matches</returns>
        public MatchSet Find(string text)
        {
            // The pattern is first parsed here, not in the constructor, so a malformed pattern
            // throws on each call to Find.
            MatchSet result = new MatchSet(text, System.Text.RegularExpressions.Regex.Matches(text, pattern, options));
            return result;
        }
    }
}
