/*
 * Converts a zero-based column index to letters: 0 gives A, 25 gives Z, 26 gives AA, and negatives
 * give an empty string.
 */
using System;
using System.Text;


namespace fx200S {
    internal class CGw {
        public static String P(int index) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            index++;
            while (index > 0) {
                sb.Insert(0, (char)('A' + (index - 1) % 26));
                index = (index - 1) / 26;
            }
            return sb.ToString();
        }
    }
}
