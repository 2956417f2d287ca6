namespace rjo150g {
    using System;

    /** 
     * Divides the numeric value by the specified number.
     * <rsb:info title='[rss:attr | divide([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></rsb:info>
     **/
    internal class XCW : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></rsb:info>";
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
            double number = Xor.U(value, 0.0);
            // Defaults to 2 when no parameter is given or it does not parse.
            double divisor = 2;
            if (args != null && args.Length > 0) {
                divisor = Xor.U(args[0], 2);
            }
            // Dividing by zero in double gives infinity or NaN rather than an exception.
            return Xor.XC(number / divisor);
        }
    }

    /** 
     * Divides the numeric value by the specified number.
     **/
    internal class XCv : XCW {
    }

}
