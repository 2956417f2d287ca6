namespace rjo150g {
    using System;
    using System.Globalization;

    /** 
      * Formats the string value using the currency format.
     * <rsb:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></rsb:info>
     **/
    internal class XCe : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></rsb:info>";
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
            // A count that does not parse falls back to 2.
            int digits = 2;
            if (args != null && args.Length > 0) {
                digits = Xor.AX(args[0], 2);
            }
            double number = Xor.U(value, 0.0);
            // Fixed to US culture so the symbol and separators do not follow the server culture.
            NumberFormatInfo format = new CultureInfo("en-US", false).NumberFormat;
            // A negative count leaves the culture's own currency digit count in place.
            if (digits >= 0) {
                format.CurrencyDecimalDigits = digits;
            }
            // An unparsable value is formatted as zero, e.g. "$0.00".
            return number.ToString("C", format);
        }
    }

}
