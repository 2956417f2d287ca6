/*
 * Turns a pattern string and an integer of bit flags into regex options, then runs the pattern
 * over an input and wraps every match, with that input, in a MatchResult.
 */
using System.Windows.Forms;
using System.Text.RegularExpressions;
namespace Inventory.Records {
        internal sealed class PatternMatcher {
                private RegexOptions options = RegexOptions.None;
                private string pattern = "";
                public PatternMatcher(string pattern, int flags)
                {
                    options = RegexOptions.None;
                    bool flag = (flags & 1) == 1;
                    if (flag)
                    {
                        options |= RegexOptions.Singleline;
                    }
                    else
                    {
                        // Multiline is only checked when bit 1 is clear, so flags 3 give
                        // Singleline alone.
                        flag = (flags & 2) == 2;
                        if (flag)
                        {
                            options |= RegexOptions.Multiline;
                        }
                    }
                    // IgnoreCase is independent, so flags 5 give Singleline plus IgnoreCase.
                    flag = (flags & 4) == 4;
                    if (flag)
                    {
                        options |= RegexOptions.IgnoreCase;
                    }
                    // CultureInvariant is added for every flag value.
                    options |= RegexOptions.CultureInvariant;
                    this.pattern = pattern;
                }
                public MatchResult FindMatches(string input)
                {
                    MatchResult result = new MatchResult(input, Regex.Matches(input, pattern, options));
                    return result;
                }
                /// <summary>
                /// Flags 0 leave only CultureInvariant set.
                /// </summary>
                public PatternMatcher(string pattern) : this(pattern, 0)
                {}
        }
}
