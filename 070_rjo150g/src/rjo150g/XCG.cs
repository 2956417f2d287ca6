namespace rjo150g {
    using System;

    /** 
     * Compares two dates.
     * <rsb:info title='[rss:attr | compare([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></rsb:info>
     **/
    internal class XCG : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></rsb:info>";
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
                // The comparison date defaults to the current time unless a non-empty first
                // parameter is given.
                XoH other = XoH.g();
                String inputFormat = null;
                if (args != null) {
                    if (args.Length > 1) {
                        inputFormat = args[1];
                    }
                    // An empty first parameter keeps the current time but the input format from
                    // the second parameter still applies to the attribute value.
                    if (args.Length > 0 && !Xor.Xk(args[0])) {
                        other = XoH.T(args[0], inputFormat);
                    }
                }
                // The attribute value is parsed with the same input format as the parameter,
                // falling back to the current time.
                return Xor.Xl(other.Z(Xor.C(value, XoH.g(), inputFormat)));
            } catch (Exception ex) {
                // Every failure, including parse errors, is rewrapped with this formatter's name.
                throw new XHa(Xor.EQ(this), Xor.Ek(ex));
            }
        }
    }

}
