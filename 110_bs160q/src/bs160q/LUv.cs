namespace bs160q {
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns the day of week for the date represented by the attribute value.
    /// </summary>
    internal class LUv : LBc, Ze {
        /// <summary>
        /// Return the day of the week for the request date.
        /// </summary>
        /// <param name="value">String containing the date.</param>
        /// <param name="args">The input format of the date.</param>
        /// <returns>Days of the week.</returns>
        /// <exception cref="Lva"> If there is an error evaluating the day of the week. </exception>
        public override string sQ(string value, string[] args) {
            try {
                string inputFormat = null;
                if (args != null) {
                    if (args.Length > 0) {
                        inputFormat = args[0];
                    }
                }

                // An empty attribute value gives the current weekday.
                Lpt date = LBL.D(value, Lpt.Y(), inputFormat);
                // F() is 0 for Sunday. Shifting by one makes Monday 0, so Sunday becomes -1 and is
                // moved to the end below.
                int day = date.F() - 1;
                if (day < 0) {
                    // The request was for Sunday. DateTime returns a
                    // value of 0 for Sunday. This will overload with
                    // ordinal 0 so return the correct value here.
                    day = 6;
                }

                switch (day) {
                    case 0: return "Monday";
                    case 1: return "Tuesday";
                    case 2: return "Wednesday";
                    case 3: return "Thursday";
                    case 4: return "Friday";
                    case 5: return "Saturday";
                    case 6: return "Sunday";
                    // Unreachable for values 0 to 6. It is kept so the switch always returns or
                    // throws.
                    default: throw new Lva(LBL.gV(this), "Unknown day of week.");
                }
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
                    "desc='Returns the day of week for the date represented by the attribute value.'>" +
                    "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
                    "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
                    "<output desc='The day of the week.' />" +
                    "</rsb:info>";
            return str;
        }
    }
}
