using System;
namespace rjo150g
{
    /** 
     * Replaces a character with a pair of characters.
     * <rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></rsb:info>
     **/
    internal class XCZ : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></rsb:info>";
            return doc;
        }
        /**
         * Returns the resulting formatted string.
         *
         * @param  input         The original value.  
         * @param  parameters    Additional parameters specified for this format.
         * @return            The formatted string.
         **/
        public override String Lh(String input, System.String[] parameters) {
            String value = input;
            String[] args = parameters;
            if (args.Length < 2) {
                throw new XHa(Xor.EQ(this), "You passed an incorrect number of arguments to " + Xor.EQ(this));
            }

            // Only the first character of each argument is used; empty ones are rejected.
            if (args[0].Length <= 0 || args[1].Length <= 0) {
                throw new XHa(Xor.EQ(this), "You passed incorrect arguments to " + Xor.EQ(this));
            }

            String result = "";
            char toEscape = args[0][0];
            char escapeWith = args[1][0];
            for (int ii = 0; ii < value.Length; ii++) {
                if (value[ii] == toEscape) {
                    // A doubled escape character is treated as already escaped and passed through
                    // as one copy, e.g. with "'" and "\", "a''b" becomes "a'b"; with "'" and "'"
                    // both copies are kept.
                    if (ii + 1 < value.Length) {
                        if (value[ii + 1] != toEscape) {
                            result += escapeWith;
                            result += value[ii];
                        } else {
                            result += value[ii];
                            if (escapeWith == toEscape) {
                                result += value[ii + 1];
                            }
                            ii++;
                        }
                    } else {
                        // A trailing lone character is escaped like any other single occurrence.
                        result += escapeWith;
                        result += value[ii];
                    }
                } else {
                    result += value[ii];
                }
            }
            return result;
        }
    }

}
