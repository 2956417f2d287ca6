using System.Text.RegularExpressions;

namespace CalendarEvents
{
	// Regular expression wrapper with option flags
    internal sealed class PatternReplacer
    {
		// basic constructor
        public PatternReplacer(string pattern) : this(pattern, 0)
        {
        }

		// regex options
        private RegexOptions options = RegexOptions.None;

		// regex pattern
        private string pattern = "";

		// advanced constructor that sets the regex options according to the flags and stores the regex pattern
        public PatternReplacer(string pattern, int flags)
        {
			// set base options (= no options set)
            options = RegexOptions.None;
			
			// Bits 1 and 2 exclude each other here: flags 3 gives Singleline without Multiline,
			// because the second test sits in the else branch.
			if ((flags & 1) == 1)  // if the first bit of flags is set
			{
				options |= RegexOptions.Singleline;  // let . match newlines as well
			}
			else if ((flags & 2) == 2)  // if the second bit of flags is set
			{
				options |= RegexOptions.Multiline;  // let ^ and $ match at the beginning and end of any line
			}

			// if the third bit in flags is set
			if ((flags & 4) == 4)
			{
				options |= RegexOptions.IgnoreCase;  // ignore case sensitivity when doing the comparison
			}	

            // Always added, so case-insensitive matching does not depend on the current culture.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

		// create a new matches object for the given input
        public PatternMatches MatchInput(string input)
        {
            // The pattern is first parsed here, so an invalid pattern throws on the first call
            // rather than in the constructor.
            PatternMatches matches = new PatternMatches(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, options));
            return matches;
        }
		
		// replace string (string input, string reg-pattern, string substitution to use if the input matches)
        public static string ReplaceIfMatch(string input, string pattern, string IFsubstitute)
        {
            // With flags 0, matching is case-sensitive and neither Singleline nor Multiline
            // applies.
            PatternReplacer RegEngine = new PatternReplacer(pattern, 0);
            PatternMatches matches = RegEngine.MatchInput(input);
            string output;
			
			// if the input does not match the reg-pattern, return the input unchanged
            if (!matches.u())
            {
                output = input;
            }
			// else, return with matches replaced using the substitution
			else
            {
                output = matches.W(IFsubstitute);
            }
			return output;
		}
    }
}
