namespace rjo150g {
    using System;

    /** 
     * Replaces tab characters with a space character.
     * <rsb:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></rsb:info>
     **/
    internal class Xnk : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></rsb:info>";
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
            int tabWidth = 8;
            if (args != null && args.Length > 0) {
                // A width that does not parse falls back to 8; zero or negative widths remove tabs
                // entirely.
                tabWidth = Xor.AX(args[0], 8);
            }
            String spaces = "";
            for (int ii = 0; ii < tabWidth; ii++) {
                spaces += " ";
            }
            // Each tab becomes a fixed run of spaces, not padding to the next tab stop.
            return value.Replace("\t", spaces);
        }
    }

}
