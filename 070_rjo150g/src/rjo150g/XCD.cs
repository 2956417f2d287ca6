using System;
namespace rjo150g
{
    /** 
     * Returns an advanced date expression by adding a value to a specified date part.
     * <rsb:info title='[rss:attr | dateadd([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></rsb:info>
     **/
    internal class XCD : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></rsb:info>";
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
                int amount = 1;
                String outputFormat = null;
                String inputFormat = null;
                if (args != null) {
                    if (args.Length > 0) {
                        // Presumably an empty first parameter falls back to "Minute"; the matching
                        // below is case-insensitive.
                        interval = Xor.AW(args[0], "Minute");
                    }
                    if (args.Length > 1) {
                        // An amount that does not parse falls back to 1.
                        amount = Xor.AX(args[1], 1);
                    }
                    if (args.Length > 2) {
                        outputFormat = args[2];
                    }
                    if (args.Length > 3) {
                        inputFormat = args[3];
                    }
                    // Without an output format the result is written in the input format, so a
                    // date read in one pattern comes back in it.
                    if (Xor.Xk(outputFormat)) {
                        outputFormat = inputFormat;
                    }
                }
                // The attribute value is parsed, falling back to the current time, and then
                // shifted in place.
                XoH date = Xor.C(value, XoH.g(), inputFormat);
                interval = interval.ToLower();
                if (interval.Equals("year")) {
                    date.l(amount);
                } else if (interval.Equals("month")) {
                    date.v(amount);
                } else if (interval.Equals("day")) {
                    date.m(amount);
                } else if (interval.Equals("hour")) {
                    date.O(amount);
                } else if (interval.Equals("minute")) {
                    date.K(amount);
                } else if (interval.Equals("second")) {
                    date.w(amount);
                } else if (interval.Equals("millisecond")) {
                    date.n(amount);
                } else {
                    // Unknown intervals are rejected, and the catch below rewraps this error again
                    // with the same name.
                    throw new XHa(Xor.EQ(this), "Wrong interval specified.");
                }
                return date.ud(outputFormat);
            } catch (Exception ex) {
                throw new XHa(Xor.EQ(this), Xor.Ek(ex));
            }
        }
    }

}
