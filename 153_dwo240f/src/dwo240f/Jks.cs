/*
 * Turns the attribute value into a file-name string. Null stays null, and a value made only of
 * dots becomes the same number of underscores. Any other value is cut to 255 characters, has each
 * of the nine listed characters replaced by an underscore, and is lowercased.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class Jks : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            String s = attrvalue;

            char[] badCharacters = new char[] { '\"', ':', '/', '*', '<', '>', '?', '\\', '|' };

            if (s == null) {
                return null;
            } else if (s.Replace(".", "") == "") {
                string ret = "";

                for (int i = 0; i < s.Length; i++) {
                    // (char)95 is the underscore.
                    ret += (char)95;
                }

                return ret;
            } else {
                if (s.Length > 255) {
                    s = s.Substring(0, 255);
                }

                string result = "";

                int j = 0;

                for (int i = 0; i < s.Length; i++) {
                    for (j = 0; j < badCharacters.Length; j++) {
                        if (s[i] == badCharacters[j]) {
                            break;
                        }
                    }

                    // j reaches badCharacters.Length only when the inner loop found no match, so
                    // any smaller j means s[i] is one of the listed characters.
                    if (j != badCharacters.Length) {
                        result += (char)95;
                    } else {
                        result = result + s[i];
                    }
                }

                // Lowercasing happens after the cut to 255 characters and the replacement; for
                // example "A:B" becomes "a_b".
                return result.ToLower();
            }
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'>" +
                "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" +
                "<output desc='A valid file name.'/>" + "</rsb:info>";

            return result;
        }
    }
}
