namespace rjo150g {
    using System;

    /** 
     * Returns the value or a specified alternative if the value is null.
     * <rsb:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></rsb:info>
     **/
    internal class XCu : XoW , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></rsb:info>";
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
            // A null parameter array is not checked and would fault here.
            String existsValue = args.Length < 2 ? value : args[1];
            // Only a null value counts as missing; an empty string is returned as existing.
            return value == null ? (args.Length < 1 ? "" : args[0]) : existsValue;
        }
    }

}
