/*
 * Keeps only the ASCII letters and digits of the attribute value, in their original order. For
 * example "a-1 B!" gives "a1B". All other characters, accented letters included, are dropped.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JrI : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            String result = "";

            char[] cs = attrvalue.ToCharArray();

            for (int i = 0; i < cs.Length; i++) {
                char c = cs[i];

                // Explicit range checks are used in place of char.IsLetterOrDigit, so letters
                // outside ASCII do not pass.
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')) {
                    result += c;
                }
            }

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns only the alphanumeric characters in a string.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<output desc='An alphanumeric string.'/>" + "</rsb:info>";

            return result;
        }
    }
}
