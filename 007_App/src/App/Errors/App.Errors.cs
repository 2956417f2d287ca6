/*
 * Wraps .NET regular expressions behind an integer flag set. A matcher stores a pattern plus
 * options translated from those flags. Match runs Regex.Matches and passes the input and the
 * matches to a MatchResult. Replace builds a default matcher, returns the input unchanged when y()
 * is false, and otherwise returns n(replacement).
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Net.Security;
using Microsoft.VisualBasic;
using System.Diagnostics.CodeAnalysis;
using System.Data.Common;
using System.IO.Compression;
using System.Runtime.Remoting;
using System.Security;
using System.Web;
using System.Management;
using System.Security.Cryptography.X509Certificates;
namespace App.Errors {
    internal sealed class PatternMatcher {
        private const int Singleline = 1;
        private const int Multiline = 2;
        private const int IgnoreCase = 4;
        public PatternMatcher(String pattern) : this(pattern, 0) { }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private String pattern = "";
        public PatternMatcher(String pattern, int flags) {
            options = RegexOptions.None;
            // Bit 1 is checked before bit 2, so flags 3 applies Singleline and drops Multiline.
            if ((flags & Singleline) == Singleline) {
                options |= RegexOptions.Singleline;
            } else if ((flags & Multiline) == Multiline) {
                options |= RegexOptions.Multiline;
            }
            if ((flags & IgnoreCase) == IgnoreCase) {
                options |= RegexOptions.IgnoreCase;
            }
            
            // CultureInvariant is always added, so IgnoreCase ignores the current culture; for
            // example, flags 5 yields Singleline, IgnoreCase and CultureInvariant.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public MatchResult Match(String input) {
            MatchResult match = new MatchResult(input, Regex.Matches(input, pattern, options));
            
            return match;
        }
        public static String Replace(String input, String pattern, String replacement) {
            PatternMatcher regex = new PatternMatcher(pattern);
            MatchResult matches = regex.Match(input);
            if (!(matches.y())) {
                return input;
            } else {
                return matches.n(replacement);
            }
        }
    }
}
