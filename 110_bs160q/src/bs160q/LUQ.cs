namespace bs160q {
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.
    /// </summary>
    internal class LUQ : LBc, Ze {
        /// <summary>
        /// Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.
        /// </summary>
        /// <param name="value">String value of the date retrieved from the attribute.</param>
        /// <param name="args">This array contains the parameters to the formatter - first parameter is the needed units,
        /// second is the date to compare with, third is the input date format.</param>
        /// <returns>Returns the difference between the two dates expressed in the first parameter.</returns>
        /// <exception cref="Lva"> If there is an error calculating the difference. </exception>
        public override string sQ(string value, string[] args) {
            try {
                string interval = "Minute";
                string inputFormat = null;
                Lpt date = Lpt.Y();
                if (args != null) {
                    if (args.Length > 0) {
                        // The unit defaults to Minute. Year and Month are not accepted here.
                        interval = LBL.xx(args[0], "Minute");
                    }
                    // The input format is read before the comparison date because it is needed to
                    // parse that date.
                    if (args.Length > 2) {
                        inputFormat = args[2];
                    }
                    // Only an explicit second argument replaces "now" as the comparison date.
                    if (args.Length > 1 && !LBL.BH(args[1])) {
                        date = Lpt.J(args[1], inputFormat);
                    }
                }
                interval = interval.ToLower();
                // An unrecognized interval leaves unit at -1, which is passed straight to the
                // difference call.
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
                // The attribute date is the one the other date is subtracted from, and it defaults
                // to now if empty.
                Lpt datePlus = LBL.D(value, Lpt.Y(), inputFormat);
                string result = LBL.Bt(datePlus.D(date, unit));
                return result;
            } catch (Exception ex) {
                throw new Lva(LBL.gV(this), LBL.gM(ex));
            }
        }

        /// <summary>
        /// Returns documentation on the formatter.
        /// </summary>
        /// <returns>Returns documentation on the formatter</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([interval][, value][, inputformat])]' " +
                    "desc='Returns the difference (in units specified by the first parameter) " +
                    "between now and the date specified by the second parameter.'>" +
                    "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
                    "<input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/>" +
                    "<input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/>" +
                    "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
                    "<output desc='The difference between the two dates.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
