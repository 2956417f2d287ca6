/*
 * Translates a LIKE-style pattern into a regular expression and searches the second argument with
 * it. Its % markers are honoured only at the ends of the pattern. Those markers decide which end
 * of the text is anchored, the character loop escapes the rest, and the first match's 0-based
 * index becomes a 1-based position.
 */
namespace DataProvider {
    using System;
    using System.Text.RegularExpressions;
    
    
    /// <summary>
    /// The PATINDEX function returns the 1-based position of the first match of a pattern in a string, or 0 when there is none.
    /// </summary>
    internal class PatIndexFunction : ScalarFunction {
        
        public PatIndexFunction() : 
                base("PATINDEX", 11, 1, 2) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string pattern;
            bool leadingWildcard;
            bool trailingWildcard;
            SqlBuilder builder;
            int index;
            char ch;
            Regex regex;
            Match match;
            object result;
            // The pattern must be non-empty and a second argument must be present, otherwise the
            // result is null. The args.Length test comes before args[1] is read, so
            // short-circuiting keeps the index in range.
            bool check = ((IsTrueValue(args[0]) == false) 
                        && (ScalarFunction.Functions.VN(args[0], null).Length > 0)
                        && (args.Length > 1) && (IsTrueValue(args[1]) == false));
            if ((check == false)) {
                result = null;
            }
            else {
                pattern = ScalarFunction.Functions.VN(args[0], null);
                leadingWildcard = false;
                trailingWildcard = false;
                check = pattern.StartsWith("%");
                if ((check == true)) {
                    leadingWildcard = true;
                }
                check = pattern.EndsWith("%");
                if ((check == true)) {
                    trailingWildcard = true;
                }
                check = (leadingWildcard 
                            && trailingWildcard);
                if ((check == true)) {
                    // With % at both ends no anchor is added, so the match may begin anywhere in
                    // the text.
                    pattern = StringSlicer.g(pattern, 1, (pattern.Length - 1));
                }
                else {
                    check = (leadingWildcard && (trailingWildcard == false));
                    if ((check == true)) {
                        // A leading % alone gives a pattern closed by $, so the match must finish
                        // at the end of the text.
                        pattern = (StringSlicer.j(pattern, 1) + "$");
                    }
                    else {
                        check = ((leadingWildcard == false) 
                                    && trailingWildcard);
                        if ((check == true)) {
                            // A trailing % alone opens the pattern with ^, so the match must start
                            // at the first character.
                            pattern = ("^" + StringSlicer.g(pattern, 0, (pattern.Length - 1)));
                        }
                        else {
                            // A pattern with no % at either end returns 0 without any search.
                            result = 0;
                            return result;
                        }
                    }
                }
                builder = new SqlBuilder();
                // inSet records whether the loop is inside a [...] set, where every character,
                // including _, is copied unchanged.
                bool inSet = false;
                for (index = 0; (index < pattern.Length); index = (index + 1)) {
                    ch = pattern[index];
                    check = (ch == '_') && (inSet == false);
                    if ((check == true)) {
                        // Each _ becomes ".", which matches exactly one character. The added
                        // anchors and "[...]" sets are copied as they are; other characters are
                        // escaped so they match literally.
                        builder.NM(".");
                    }
                    else if (inSet || ch == '[' || (index == 0 && leadingWildcard == false)
                                || (index == pattern.Length - 1 && trailingWildcard == false)) {
                        builder.NM(ch);
                        // The set closes at the first ']' after '['; for "[ab]" all four
                        // characters are copied and inSet is false again after the ']'.
                        inSet = ch != ']' && (inSet || ch == '[');
                    }
                    else {
                        builder.NM(Regex.Escape(ch.ToString()));
                    }
                }
                pattern = builder.ToString();
                // Singleline lets the "." made from an _ also match a newline.
                regex = new Regex(pattern, RegexOptions.Singleline);
                match = regex.Match(ScalarFunction.Functions.VN(args[1], null));
                check = match.Success;
                if ((check == true)) {
                    // match.Index is 0-based, so a match at the first character returns 1.
                    result = (match.Index + 1);
                }
                else {
                    result = 0;
                }
            }
            return result;
        }
    }
}
