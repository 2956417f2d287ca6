/*
 * Turns integer flags into RegexOptions, matches a stored pattern against input into a
 * RegexMatchSet, and offers a static replace helper built on that matching.
 */
using System;
using System.Text.RegularExpressions;
using System.Resources;
using System.Security;
using System.Security.Permissions;
using System.Linq.Expressions;
using System.ServiceProcess;
using System.Security.Principal;
using System.Security.AccessControl;

namespace App.Results { internal sealed class RegexPattern2 {
        private RegexOptions options = RegexOptions.None;
        private String pattern = "";
        public RegexPattern2(String patternText)
            : this(patternText, 0) {
        }
        public RegexPattern2(String patternText, int flags) {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags of 3 give Singleline only and never Multiline.
            if ((flags & 1) == 1) {
                options |= RegexOptions.Singleline;
            } else if ((flags & 2) == 2) {
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) {
                options |= RegexOptions.IgnoreCase;
            }
            // Added for every flag value, so case-insensitive matching does not depend on the
            // current culture.
            options |= RegexOptions.CultureInvariant;
            pattern = patternText;
        }
        public RegexMatchSet FindMatches(String input) {
            RegexMatchSet matches = new RegexMatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
            return matches;
        }
        public static string Replace(String input, String patternText, String replacement) {
            // With flags 0, the pattern is matched with only CultureInvariant set.
            RegexMatchSet mm = new RegexPattern2(patternText, 0).FindMatches(input);
            // When a() is false, the original input is returned and n is never called.
            return (!mm.a() ? input : mm.n(replacement));
        }
    }
}
