/*
 * Holds a .NET regular-expression pattern with integer flag bits mapped to RegexOptions, and runs
 * it against input strings to build a Yu from every match. The static Replace builds an instance
 * with no flags, matches the input, and returns either the input unchanged or the result of j on
 * the matches, as decided by G.
 */
namespace rgo150m {
    using System;
    using System.Text.RegularExpressions;

    internal sealed class RegexPattern
    {
        public RegexPattern(String pattern) : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private String pattern = "";

        public RegexPattern(String pattern, Int32 flags)
        {
            options = RegexOptions.None;

            // Bit 1 wins over bit 2, so flags 3 gives only Singleline, while flags 6 gives
            // Multiline with IgnoreCase.
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }

            if ((flags & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }

            // Added for every flags value, including 0.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public Yu Match(String input)
        {
            // The pattern is passed as a string on each call, and Regex.Matches throws on null
            // input or an invalid pattern.
            Yu result = new Yu(input, Regex.Matches(input, pattern, options));
            return result;
        }

        public static String Replace(String input, String pattern, String replacement)
        {
            // Flags 0 means matching here is case-sensitive.
            RegexPattern regex = new RegexPattern(pattern, 0);
            Yu matches = regex.Match(input);
            String output;

            if (!matches.G())
            {
                output = input;
            } else {
                output = matches.j(replacement);
            }

            return output;
        }
    }
}
