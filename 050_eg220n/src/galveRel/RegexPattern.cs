/*
 * Turns a pattern and an integer bit set into .NET regex options, then runs the pattern over an
 * input and hands the input with its match collection to RDI.
 */
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.IO.Compression;
using System.Web;

namespace galveRel {
    #region Regular Expressions

    /// <summary>
    ///    Generic Regular Expression Class
    /// </summary>
    internal sealed class RegexPattern {
        /// <summary>
        /// Both fields are set by the second constructor, which the first one calls with flags 0.
        /// </summary>
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        /// <summary>
        ///    Create a New Regular Expression
        /// </summary>
        public RegexPattern (string pattern)
            : this(pattern, 0) {
        }
        /// <summary>
        ///    Create a New Regular Expression
        /// </summary>
        public RegexPattern (string pattern, int flags) {
            this.options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives Singleline only and never Multiline, while
            // flags 7 gives Singleline and IgnoreCase.
            if ((flags & 1) == 1) {
                this.options |= RegexOptions.Singleline;
            } else if ((flags & 2) == 2) {
                this.options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) {
                this.options |= RegexOptions.IgnoreCase;
            }
            // Added for every flag value, so flags 0 yields CultureInvariant alone.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        
        /// <summary>
        ///    Matches RE to the input
        /// </summary>
        public RDI Match (string input) {
            // The static Regex.Matches uses the stored pattern and options on each call; a null
            // input throws ArgumentNullException.
            RDI res = new RDI (input, Regex.Matches (input, pattern, this.options));
            return res;
        }
    }
    #endregion
}
