/*
 * Keeps only the ASCII letters of the attribute value, in their original order. For example "a1-B"
 * gives "aB". Digits, punctuation and letters outside ASCII are dropped.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class Jrf : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            String result = "";

            char[] cs = attrvalue.ToCharArray();

            for (int i = 0; i < cs.Length; i++) {
                char c = cs[i];

                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')) {
                    result += c;
                }
            }

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns only the letters in a string.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<output desc='A string of letters.'/>" + "</rsb:info>";

            return result;
        }
    }
}
