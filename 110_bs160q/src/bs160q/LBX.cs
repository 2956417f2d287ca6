namespace bs160q {
#region Using Directives
using System;
using System.Globalization;

#endregion Using Directives
    /// <summary>
    /// Returns the value formated as currency.
    /// </summary>
    internal class LBX : LBc, Ze {
        /// <summary>
        /// Returns the value of the attribute formated as currency.
        /// </summary>
        /// <param name="value">Attribute value retrieved from the attribute.</param>
        /// <param name="args">Attribute parameters to the formatter.</param>
        /// <returns>The original value, formated as currency.</returns>
        public override string sQ(string value, string[] args) {
            // The default is two decimal places. A non-numeric argument also falls back to 2.
            int places = 2;
            if (args != null && args.Length > 0) {
                places = LBL.w(args[0], 2);
            }
            // A non-numeric attribute value is formatted as 0, so the result is "$0.00", not an
            // error.
            double amount = LBL.A(value, 0d);
            // A fresh en-US culture is created with user overrides off. This gives a fixed symbol
            // and separators on any machine, and keeps the shared culture object from being
            // changed.
            CultureInfo ciUS = new CultureInfo("en-US", false);
            NumberFormatInfo nbrFormatter = ciUS.NumberFormat;
            // A negative count keeps the culture's default digits instead of throwing.
            if (places >= 0)
                nbrFormatter.CurrencyDecimalDigits = places;
            string result = amount.ToString("C", nbrFormatter);
            return result;
        }

        /// <summary>
        /// Returns documentation for the formatter.
        /// </summary>
        /// <returns>Returns documentation for the formatter.</returns>
        public string fx() {
            string str =
                "<rsb:info title='[rss:attr | currency([integer_count])]' " +
                "desc='Returns the numeric value formatted as currency.'>" +
                "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
                "<input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.'" +
                " default='2'/>" +
                "<output desc='The original value, formatted as currency.'/>" +
                "</rsb:info>";
            return str;
        }
    }
}
