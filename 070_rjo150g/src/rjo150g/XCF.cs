namespace rjo150g {
    using System;

    /** 
     * Returns the difference between two date expressions.
     * <rsb:info title='[rss:attr | datediff([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></rsb:info>
     **/
    internal class XCF : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></rsb:info>";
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
                String interval = "Minute";
                String inputFormat = null;
                XoH other = XoH.g();
                if (args != null) {
                    if (args.Length > 0) {
                        interval = Xor.AW(args[0], "Minute");
                    }
                    // The input format is read before the second parameter is parsed so both dates
                    // use it.
                    if (args.Length > 2) {
                        inputFormat = args[2];
                    }
                    if (args.Length > 1 && !Xor.Xk(args[1])) {
                        other = XoH.T(args[1], inputFormat);
                    }
                }
                interval = interval.ToLower();
                // An unrecognised interval leaves the unit at -1 and is passed on rather than
                // rejected.
                int unit = -1;
                if (interval.Equals("day")) {
                    unit = 0;
                } else if (interval.Equals("hour")) {
                    unit = 1;
                } else if (interval.Equals("minute")) {
                    unit = 2;
                } else if (interval.Equals("second")) {
                    unit = 3;
                } else if (interval.Equals("millisecond")) {
                    unit = 4;
                }
                XoH date = Xor.C(value, XoH.g(), inputFormat);
                // The difference is attribute date against the second date, which defaults to the
                // current time.
                return Xor.Xr(date.R(other, unit));
        } catch (Exception ex) {
                throw new XHa(Xor.EQ(this), Xor.Ek(ex));
            }
        }
    }

}
