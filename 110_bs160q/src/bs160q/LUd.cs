namespace bs160q {
#region Using Directives
using System;
using System.Globalization;
#endregion
    /// <summary>
    /// Returns the value formated as a decimal number.
    /// </summary>
    internal class LUd : LBc, Ze {
        /// <summary>
        /// Returns the value of the attribute formated in decimal.
        /// </summary>
        /// <param name="value">Attribute value retrieved from the attribute.</param>
        /// <param name="args">Attribute parameters to the formatter.</param>
        /// <returns>The original value formated as decimal.</returns>
        public override string sQ(string value, string[] args) {
            // The default is two decimal places, and a bad argument also gives 2.
            int places = 2;
            if (args != null && args.Length > 0) {
                places = LBL.w(args[0], 2);
            }
            // A non-numeric value is treated as 0, which produces "0.00".
            double amount = LBL.A(value, 0d);
            // The fixed en-US culture means a comma for groups and a dot for decimals, so 1234.5
            // becomes "1,234.50".
            CultureInfo ciUS = new CultureInfo("en-US", false);
            NumberFormatInfo nbrFormatter = ciUS.NumberFormat;
            // A negative count keeps the culture's default digits.
            if (places >= 0)
                nbrFormatter.NumberDecimalDigits = places;
            string result = amount.ToString("N", nbrFormatter);
            return result;
        }

        /// <summary>
        /// Returns documentation for the formatter.
        /// </summary>
        /// <returns>Returns documentation for the formatter.</returns>
        public string fx() {
            string str =
                "<rsb:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'>" +
                "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                "<input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.'" +
                " default='2'/>" +
                "<output desc='The original value formated as decimal.'/>" +
                "</rsb:info>";
            return str;
        }
    }
}
