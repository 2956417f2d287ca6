/*
 * Stores a pattern and regex options translated from an integer bit mask, then matches that
 * pattern against input strings on demand.
 */
namespace dds150K
{
	internal sealed class RegexPattern
    {
        public RegexPattern(string pattern) : this(pattern, 0)
        {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

        private string patternText = "";

        public RegexPattern(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bits 1 and 2 exclude each other here: with flags 3, only Singleline is set and
            // Multiline is ignored.
            if ((flags & 1) == 1)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Culture-invariant matching is added for every flag value, including 0 from the
            // one-argument constructor.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            patternText = pattern;
        }

        public gTw Match(string input)
        {
            // Each call matches the whole input with the stored options and hands both the input
            // and the match collection to gTw.
            gTw result = new gTw(input, System.Text.RegularExpressions.Regex.Matches(input, patternText, options));
            return result;
        }
    }
}
