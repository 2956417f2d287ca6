/*
 * Passes text through a parser unless it is null, empty, or already starts with { after leading
 * spaces. Otherwise U parses it with fGc.b. When H() is non-null, it builds a parser from
 * BOv.U.e(fhd.ParserSettings), sets the option template to the BOv.U.F quote strings around {0},
 * and returns parser.es of H(). In every other case the text comes back unchanged.
 */
using System;
using Microsoft.VisualBasic;
using BOv;

namespace eo160p {
    internal static class BTp {
        public static string y = "%";
        public static string C = "%";
        public static string m = "%";
        public static string a = "%";

        public static string U(string text) {
            fGc parsed;
            fML parser;
            fMT options;
            string openQuote, closeQuote, result;
            if (!String.IsNullOrEmpty(text)) {
                // Only leading spaces are trimmed, so a tab before { still sends the text to the
                // parser.
                if (text.TrimStart(' ').StartsWith("{")) {
                    result = text;
                } else {
                    parsed = fGc.b(text);
                    if (parsed.H() != null) {
                        parser = fML.w(BOv.U.e(fhd.ParserSettings));
                        options = parser.X();
                        openQuote = BOv.U.F(fhd.OpenQuote, "\"");
                        closeQuote = BOv.U.F(fhd.CloseQuote, "\"");
                        options.Y(openQuote + "{0}" + closeQuote);
                        parser.V(options);
                        result = parser.es(parsed.H());
                    } else {
                        result = text;
                    }
                }
            } else {
                result = text;
            }
            return result;
        }
    }
}
