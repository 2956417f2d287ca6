namespace rjo150g {
    using System;

    /** 
     * Formats the value using the specified count function.
     * <rsb:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></rsb:info>
     **/
    internal class XCa : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></rsb:info>";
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
            if (args.Length < 1) {
                throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
            }
            String substring = args[0];
            int count = 0;
            int offset = 0;
            // An empty substring stops the loop at once, giving 0 rather than an endless match at
            // the same offset.
            while (!Xor.Xk(substring) && (offset = value.IndexOf(substring, offset)) != -1) {
                // Skipping past the whole match counts non-overlapping occurrences, so "aa" in
                // "aaaa" gives 2.
                offset += substring.Length;
                count++;
            } 
            return Xor.Xl(count);
        }

    }

}
