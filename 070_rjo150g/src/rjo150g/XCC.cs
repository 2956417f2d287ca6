namespace rjo150g {
    using System;

    /** 
     * Returns the day of the week from a date expression.
     * <rsb:info title='[rss:attr | dayofweek([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></rsb:info>
     **/
    internal class XCC : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></rsb:info>";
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
                XoH date = Xor.C(value, XoH.g(), inputFormat);
                // Shifts so index 0 is Monday; a raw value of 0 wraps to 6, Sunday.
                int dayIndex = date.T() - 1;
                if (dayIndex < 0) {
                    dayIndex = 6;
                }
                switch (dayIndex) {
                    case 0:
                        return "Monday";
                    case 1:
                        return "Tuesday";
                    case 2:
                        return "Wednesday";
                    case 3:
                        return "Thursday";
                    case 4:
                        return "Friday";
                    case 5:
                        return "Saturday";
                    case 6:
                        return "Sunday";
                    // Reached only if the raw day value is above 7.
                    default:
                        throw new XHa(Xor.EQ(this), "Unknown day of week.");
                }
            } catch (Exception ex) {
                // Also rewraps the "Unknown day of week" error raised inside the try.
                throw new XHa(Xor.EQ(this), Xor.Ek(ex));
            }
        }
    }

}
