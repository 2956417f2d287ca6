namespace rjo150g {
    using System;
    using System.Globalization;

    /** 
      * Formats the string value using the decimal format.
     * <rsb:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></rsb:info>
     **/
    internal class XCQ : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></rsb:info>";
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
            int digits = 2;
            // A count that does not parse falls back to 2; a negative count keeps the culture
            // default.
            if (args != null && args.Length > 0) {
                digits = Xor.AX(args[0], 2);
            }
            double number = Xor.U(value, 0.0);
            NumberFormatInfo format = new CultureInfo("en-US", false).NumberFormat;
            if (digits >= 0) {
                format.NumberDecimalDigits = digits;
            }
            // US grouping is applied, e.g. 1234.5 with default digits gives "1,234.50".
            return number.ToString("N", format);
        }
    }

}
