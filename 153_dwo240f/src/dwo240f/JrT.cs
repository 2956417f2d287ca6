/*
 * Returns part of the attribute value, starting at args[0] and with an optional length in args[1].
 * Both are kept inside the string, so indexes out of range give an empty or shorter result instead
 * of throwing.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JrT : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            if (args.Length < 1) {
                throw new RSBException(LA.hn(this), "You must set one parameter.");
            }

            String result;
            // If LA.Gh returns true for the value, the result is empty and the arguments are not
            // parsed.
            if (LA.Gh(attrvalue)) {
                result = "";
            } else {
                int start = LA.LQ(args[0], 0);
                // A negative start is treated as 0.
                if (start < 0) {
                    start = 0;
                }
                // A start at or past the end gives an empty string; for example a start of 6 on
                // "abcdef".
                if (start >= attrvalue.Length) {
                    result = "";
                } else {
                    // Without a second argument the length stays -1, which means the rest of the
                    // string is taken.
                    int length = -1;
                    if (args.Length > 1) {
                        length = LA.LQ(args[1], -1);
                    }
                    // A zero length gives an empty string, and any negative length takes
                    // everything from start to the end.
                    if (length == 0) {
                        result = "";
                    } else if (length < 0) {
                        result = attrvalue.Substring(start);
                    } else {
                        // length becomes an end index capped at the string length. For example
                        // "abcdef" with start 4 and length 5 gives an end of min(6, 9) = 6 and the
                        // result "ef".
                        length = System.Math.Min(attrvalue.Length, start + length);
                        result = attrvalue.Substring(start, length - start);
                    }
                }
            }

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<input name='index' desc='The zero-based index at which the substring starts.' required='true' />" +
                "<input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/>" +
                "<output desc='The substring.'/>" + "</rsb:info>";

            return result;
        }
    }
}
