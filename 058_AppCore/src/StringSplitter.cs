namespace App {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Splits a provider setting's list, under the member name each caller uses.
    /// </summary>
    internal static class StringSplitter {
        /// <summary>
        /// Splits a list at each separator, trimming the parts when asked; empty parts are dropped.
        /// </summary>
        public static string[] r(string list, bool trim, string separator) {
            List<string> parts = new List<string>();
            foreach (string part in list.Split(new string[] { separator }, StringSplitOptions.None)) {
                string s = trim ? part.Trim() : part;
                if (s.Length > 0) {
                    parts.Add(s);
                }
            }
            return parts.ToArray();
        }

        public static string[] Q(string list, bool trim, string separator) {
            return r(list, trim, separator);
        }
    }
}
