/*
 * Wraps .NET Regex behind an integer flag word, turning flag bits into RegexOptions and passing
 * all matches of the pattern, with the input, to LBe.
 */
using System.Text.RegularExpressions;

namespace lanteren
{
    /*makes it so that we don't have to use C# syntax for RegEx*/
    internal sealed class RegexMatcher{
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        public RegexMatcher(string regex):this(regex, 0){}
        public RegexMatcher(string regex, int flags){
            options = RegexOptions.None;
            // Bits 1 and 2 exclude each other here: flags 3 sets only Singleline, so Multiline is
            // dropped.
            if ((flags & 1) == 1){
                options |= RegexOptions.Singleline;
            }else if ((flags & 2) == 2){
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4){
                options |= RegexOptions.IgnoreCase;
            }
            // Added whatever the flags, so IgnoreCase matching ignores the current culture.
            options |= RegexOptions.CultureInvariant;
            pattern = regex;
        }
        public LBe Match(string input){
            LBe result = new LBe(input, Regex.Matches(input, pattern, options));
            return result;
        }
        public static string Replace(string input, string regex, string replacement){
            RegexMatcher matcher = new RegexMatcher(regex);
            LBe result = matcher.Match(input);
            string retstr;
            // When U() is false the input comes back unchanged; otherwise the result is what n
            // returns for the replacement.
            if(!result.U()){
                retstr = input;
            }else{
                retstr = result.n(replacement);
            }
            return retstr;
        }
    }
}
