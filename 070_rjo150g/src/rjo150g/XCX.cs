namespace rjo150g {
    using System;

    /** 
     * Formats the value using the ceiling of the numeric value.
     * <rsb:info title='[rss:attr | ceiling()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The smallest integer greater than or equal to the specified attribute value.'/></rsb:info>
     **/
    internal class XCX : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The smallest integer greater than or equal to the specified attribute value.'/></rsb:info>";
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
            // An unparsable value falls back to 0.0, so the result is "0".
            String result = Xor.XC(Math.Ceiling(Xor.U(value, 0.0)));
            return result;
        }
    }

}
