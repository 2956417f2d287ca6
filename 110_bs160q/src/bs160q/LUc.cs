namespace bs160q {
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.
    /// </summary>
    internal class LUc : LBc, Ze {
        internal static char[] L;

        /// <summary>
        /// Returns the day of the year for the date.
        /// </summary>
        /// <param name="value">String value of the date retrieved from the attribute.</param>
        /// <param name="args">The input format to parse the date.</param>
        /// <returns>The day of the year.</returns>
        /// <exception cref="Lva"> If there is an error parsing the date. </exception>
        public override string sQ(string value, string[] args) {
            try {
                string inputFormat = null;
                if (args != null) {
                    if (args.Length > 0) {
                        inputFormat = args[0];
                    }
                }

                // An empty attribute value gives the current day of the year.
                Lpt date = LBL.D(value, Lpt.Y(), inputFormat);
                // The day within the year runs from 1 to 366, the extra day being in leap years.
                string day = LBL.BJ(date.K());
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
                    "desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'>" +
                    "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
                    "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
                    "<output desc='The number representation of the day of the year.' />" +
                    "</rsb:info>";
            return str;
        }
    }
}
