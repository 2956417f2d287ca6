namespace bs160q {
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns the day of month for the date represented by the attribute value.
    /// </summary>
    internal class LUO : LBc, Ze {
        /// <summary>
        /// Returns the day of month for the date.
        /// </summary>
        /// <param name="value">String value of the date retrieved from the attribute.</param>
        /// <param name="args">The input format of the date.</param>
        /// <returns>The day of the month.</returns>
        /// <exception cref="Lva"> If there is an error calculating the date. </exception>
        public override string sQ(string value, string[] args) {
            try {
                // The only argument is the input format. Without it, the date parser picks the
                // format itself.
                string inputFormat = null;
                if (args != null) {
                    if (args.Length > 0) {
                        inputFormat = args[0];
                    }
                }

                // An empty attribute value gives the current day of the month.
                Lpt date = LBL.D(value, Lpt.Y(), inputFormat);
                // The result is the day within the month, from 1 to 31.
                string day = LBL.BJ(date.p());
                return day;
            } catch (Exception ex) {
                throw new Lva(LBL.gV(this), LBL.gM(ex));
            }
        }

        /// <summary>
        /// Returns documentation for the formatter.
        /// </summary>
        /// <returns>Returns documentation for the formatter.</returns>
        public string fx() {
            string str =
                    "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([inputformat])]' " +
                    "desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'>" +
                    "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
                    "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
                    "<output desc='The number representation of the day of the month.'/>" +
                    "</rsb:info>";
            return str;
        }
    }
}
