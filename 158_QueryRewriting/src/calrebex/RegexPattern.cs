/*
 * Turns an integer flag set into .NET regex options and runs the stored pattern against input
 * strings, passing both the input and its match collection to CSj.
 */
namespace calrebex {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : 
                this(pattern, 0) {
        }
        
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        
        private string pattern = "";
        
        public RegexPattern(string pattern, int flags) {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline, and Multiline (bit 2) is checked only when bit 1 is clear,
            // so flags 3 gives Singleline alone.
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                this.options = (this.options | System.Text.RegularExpressions.RegexOptions.Singleline);
            }
            else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    this.options = (this.options | System.Text.RegularExpressions.RegexOptions.Multiline);
                }
            }
            // Bit 4 adds IgnoreCase on its own, so flags 5 gives Singleline plus IgnoreCase.
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                this.options = (this.options | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // CultureInvariant is added for every flag value, including 0.
            this.options = (this.options | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            this.pattern = pattern;
        }
        
        public CSj Matches(string input) {
            // The stored pattern is parsed by the static Regex.Matches call, so an invalid pattern
            // throws here rather than in the constructor.
            CSj result = new CSj(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return result;
        }
    }
}
