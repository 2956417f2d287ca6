/*
 * Turns an integer flag mask into .NET regex options, and on each call to Execute runs the stored
 * pattern over the input and wraps the input and its match collection in an LYF.
 */
namespace rfo150y {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : this(pattern, 0) {
        }

        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";

        public RegexPattern(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline; bit 2 is checked only when bit 1 is clear, so flags 3 give
            // Singleline without Multiline.
            bool flagMissing = !((flags & 1) == 1);
            if (!flagMissing) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else {
                flagMissing = !((flags & 2) == 2);
                if (!flagMissing) {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            flagMissing = !((flags & 4) == 4);
            if (!flagMissing) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is always added, so case-insensitive matching ignores the current
            // culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public LYF Execute(string input)
        {
            LYF result = new LYF(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, options));
            return result;
        }
    }

}
