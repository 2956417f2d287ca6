namespace rjo150g {
    using System;

    /** 
     * Returns the state of the day of the year from a date expression.
     * <rsb:info title='[rss:attr | dayofyear([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></rsb:info>
     **/
    internal class XCn : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></rsb:info>";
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
            try {
                String inputFormat = null;
                if (args != null && args.Length > 0) {
                    inputFormat = args[0];
                }
                // Day of the year of the parsed value, falling back to the current date if it does
                // not parse.
                return Xor.Xl(Xor.C(value, XoH.g(), inputFormat).s());
} catch (Exception ex) {
                throw new XHa(Xor.EQ(this), Xor.Ek(ex));
            }
        }
    }

}
