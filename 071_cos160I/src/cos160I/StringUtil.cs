using System;
using System.Collections.Generic;

namespace cos160I {
    internal static class StringUtil {
        /// <summary>
        /// Splits a list at each separator, trimming the parts when asked; empty parts are dropped.
        /// </summary>
        public static string[] Split(string list, bool trim, string separator) {
            List<string> parts = new List<string>();
            foreach (string part in list.Split(new string[] { separator }, StringSplitOptions.None)) {
                string s = trim ? part.Trim() : part;
                if (s.Length > 0) {
                    parts.Add(s);
                }
            }
            return parts.ToArray();
        }
    }
}
