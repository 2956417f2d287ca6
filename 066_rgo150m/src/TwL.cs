/*
 * Turns a regex pattern and an integer bit mask into .NET regex options, and N runs the pattern
 * over input, wrapping the input and its MatchCollection in a Twe; the static v builds one with
 * flags 0 and returns the input unchanged unless the Twe's b() is true, else c(replacement).
 */
namespace rgo150m {
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Windows.Forms;
    
    internal sealed class TwL {
        
        public TwL(string pattern) : 
                this(pattern, 0) {
        }
        
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        
        private string pattern = "";
        
        public TwL(string pattern, int flags) {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives Singleline without Multiline.
            if ((flags & 1) == 1) {
                this.options = (this.options 
                            | System.Text.RegularExpressions.RegexOptions.Singleline);
            }
            else if ((flags & 2) == 2) {
                this.options = (this.options 
                            | System.Text.RegularExpressions.RegexOptions.Multiline);
            }
            if ((flags & 4) == 4) {
                this.options = (this.options 
                            | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // CultureInvariant is added for every flags value, so IgnoreCase does not depend on
            // the current culture.
            this.options = (this.options 
                        | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            this.pattern = pattern;
        }
        
        public Twe N(string input) {
            // The static Matches parses the pattern on each call, so an invalid pattern throws
            // ArgumentException here, and a null input or pattern throws ArgumentNullException.
            Twe result = new Twe(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return result;
        }
        
        public static string v(string input, string pattern, string replacement) {
            // Flags 0 means matching is case-sensitive.
            rgo150m.TwL regex = new rgo150m.TwL(pattern);
            rgo150m.Twe matches = regex.N(input);
            string output;
            if ((matches.b() == false)) {
                output = input;
            }
            else {
                output = matches.c(replacement);
            }
            return output;
        }
    }
}
