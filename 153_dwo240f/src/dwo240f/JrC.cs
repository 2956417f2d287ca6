/*
 * Removes each '<' together with the nearest '>' after it and all the text between them, and
 * returns what remains of the attribute value.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JrC : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = attrvalue;

            // An empty value skips the loop and is returned unchanged.
            if (attrvalue.Length > 0) {
                // Positions are found in and cut from result, so leading white space
                // does not shift any cut.
                attrvalue = attrvalue.Trim();

                int pos1 = result.IndexOf('<');
                int pos2 = pos1 >= 0 ? result.IndexOf('>', pos1) : -1;

                // Each pass removes the first '<' and the first '>' after it, then searches again
                // from the start. For example "a<b>c<i>d" becomes "ac<i>d" and then "acd". A '<'
                // with no later '>' ends the loop and stays in place, and so does a '>' that has
                // no '<' before it.
                while (pos1 >= 0 && pos2 > 0 && pos2 > pos1) {
                    result = result.Substring(0, pos1) + result.Substring(pos2 + 1);

                    pos1 = result.IndexOf('<');
                    pos2 = pos1 >= 0 ? result.IndexOf('>', pos1) : -1;
                }
            }

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the string with any HTML markup removed.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<output desc='Returns the original string with any HTML markup removed.'/>" + "</rsb:info>";

            return result;
        }
    }
}
