/*
 * Cuts the attribute value down to at most the character count given in args[0], and returns it
 * unchanged when it is already short enough.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JkB : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            if (args.Length < 1) {
                throw new RSBException(LA.hn(this), "You must set one parameter.");
            }

            // The count is read through LA.LQ, with 1 as its second argument.
            int count = LA.LQ(args[0], 1);

            // A negative count leaves the value untouched, and so does a count at or above the
            // length; for example "abcdef" with 3 becomes "abc".
            if (count >= 0 && attrvalue.Length > count) {
                attrvalue = attrvalue.Substring(0, count);
            }

            return attrvalue;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<input name='count' desc='The number of characters in the resulting string.' required='true' />" +
                "<output desc='The truncated string.'/></rsb:info>";

            return result;
        }
    }
}
