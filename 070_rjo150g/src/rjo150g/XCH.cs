namespace rjo150g {
    using System;

    /** 
     * Tests for the existence of a string within the attribute value.
     * <rsb:info title='[rss:attr | contains(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contain the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contains the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></rsb:info>
     **/
    internal class XCH : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contain the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contains the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></rsb:info>";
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
            // A null parameter array is not checked here and would fault before this message.
            if (args.Length < 1) {
                throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
            }
            String ifContains = "true";
            if (args.Length > 1) {
                ifContains = args[1];
            }
            String ifNotContains = "false";
            if (args.Length > 2) {
                ifNotContains = args[2];
            }
            // Ordinal, case-sensitive search under culture rules of IndexOf; an empty search
            // string always matches at 0.
            return value.IndexOf(args[0]) >= 0 ? ifContains : ifNotContains;
        }
    }

}
