using System.Collections.Generic;
using System.Text;

namespace TorreDex {
    /// <summary>
    /// String helpers of the provider.
    /// </summary>
    internal static class StringUtilities {
        /// <summary>
        /// Splits text at each separator that stands outside double quotes, so "a,\"b,c\"" gives
        /// "a" and "b,c". The quotes are dropped; each part is trimmed when trim is true.
        /// </summary>
        public static List<string> SplitQualified(string text, bool trim, string separator) {
            List<string> parts = new List<string>();
            StringBuilder part = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++) {
                if (text[i] == '"') {
                    quoted = !quoted;
                }
                else if (!quoted && string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0) {
                    parts.Add(trim ? part.ToString().Trim() : part.ToString());
                    part.Length = 0;
                    i += separator.Length - 1;
                }
                else {
                    part.Append(text[i]);
                }
            }
            parts.Add(trim ? part.ToString().Trim() : part.ToString());
            return parts;
        }
    }
}
