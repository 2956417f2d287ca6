namespace rjo150g {
    using System;

    /** 
      * Formats the string value that is centered within a string of a specified-width.
     * <rsb:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></rsb:info>
     **/
    internal class XCy : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></rsb:info>";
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
            // A missing width is rejected; a null parameter array is not checked and would fault
            // first.
            if (args.Length < 1) {
                throw new XHa(Xor.EQ(this), "You must set one parameter.");
            }
            char fillChar = ' ';
            if (args.Length > 1) {
                // Only the first character of the second parameter is used; an empty second
                // parameter would fault on index 0.
                fillChar = args[1][0];
            }

            long width = Xor.AX(args[0], 0);
            // A value already at or beyond the width is returned unchanged, never cut.
            if (value.Length < width) {
                String padding = "";
                long padCount = width - value.Length;
                for (int ii = 0; ii < padCount / 2; ii++) {
                    padding += fillChar;
                }
                // With an odd pad count the extra fill character goes on the left, e.g. "ab" to
                // width 5 gives pad 3: one each side plus one more on the left.
                value = padding + (padCount - padCount / 2 == padCount / 2 ? "" : fillChar.ToString()) + value + padding;
            }
            return value;
        }
    }

}
