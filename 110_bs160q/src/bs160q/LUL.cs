namespace bs160q {
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.
    /// </summary>
    internal class LUL : LBc, Ze {
        /// <summary>
        /// Returns a string representing the new date
        /// </summary>
        /// <param name="value">String value of the date retrieved from the attribute.</param>
        /// <param name="args">Interval you want added, number of intervals to add, the output format and the input format</param>
        /// <returns>Returns a string value of the datetime that results from adding the specified number 
        /// interval (a signed integer) to the specified date part of the date.</returns>
        /// <exception cref="Lva"> If there is an error calculating the date. </exception>
        public override string sQ(string value, string[] args) {
            try {
                string timeIntervalChoice = "Minute";
                int number = 1;
                string outputFormat = null;
                string inputFormat = null;
                if (args != null) {
                    if (args.Length > 0) {
                        // The interval defaults to Minute, so with no arguments the result is the
                        // input date plus one minute.
                        timeIntervalChoice = LBL.xx(args[0], "Minute");
                    }
                    if (args.Length > 1) {
                        // A non-integer count falls back to 1. Negative values move the date
                        // backwards.
                        number = LBL.w(args[1], 1);
                    }
                    if (args.Length > 2) {
                        outputFormat = args[2];
                    }
                    if (args.Length > 3) {
                        inputFormat = args[3];
                    }
                    // With no output format, the result is written in the input format, so
                    // round-tripping keeps the same shape.
                    if (LBL.BH(outputFormat)) {
                        outputFormat = inputFormat;
                    }
                }

                // An empty or unreadable attribute value starts from the current time.
                Lpt date = LBL.D(value, Lpt.Y(), inputFormat);

                // Interval names are matched without regard to case, so "YEAR" and "Year" both
                // work.
                timeIntervalChoice = timeIntervalChoice.ToLower();
                if (timeIntervalChoice.Equals("year")) {
                    date.K(number);
                } else if (timeIntervalChoice.Equals("month")) {
                    date.F(number);
                } else if (timeIntervalChoice.Equals("day")) {
                    date.H(number);
                } else if (timeIntervalChoice.Equals("hour")) {
                    date.D(number);
                } else if (timeIntervalChoice.Equals("minute")) {
                    date.p(number);
                } else if (timeIntervalChoice.Equals("second")) {
                    date.l(number);
                } else if (timeIntervalChoice.Equals("millisecond")) {
                    date.m(number);
                } else {
                    // An unknown interval is rejected. This Lva is caught below and rethrown as a
                    // new Lva with the message of this one.
                    throw new Lva(LBL.gV(this), "Wrong interval specified.");
                }

                // A null output format, reached when neither format is given, is handed as-is to
                // the date's default formatting.
                string finalDate = date.z(outputFormat);
                return finalDate;
            } catch (Exception ex) {
                throw new Lva(LBL.gV(this), LBL.gM(ex));
            }
        }

        /// <summary>
        /// Returns documentation on the formatter.
        /// </summary>
        /// <returns>Documentation on the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([interval][, integer_value][, outputformat][, inputformat])]' " +
                    "desc='Returns a string value of the datetime that results from adding the specified number" +
                    " interval (a signed integer) to the specified date part of the date.'>" +
                    "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
                    "<input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.'" +
                    " default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/>" +
                    "<input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.'" +
                    " default='1'/>" +
                    "<input name='outputformat' desc='The optional output format specifier. Valid specifiers" +
                    " include d(short date pattern), D(long date pattern), f(long date/short time pattern)," +
                    " F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern)," +
                    " r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern)," +
                    " file(Windows file time), MM/dd/yy, etc.' />" +
                    "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
                    "<output desc='String representation of the modified date and time.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
