namespace bs160q {
#region Using Directives
using System;
#endregion
    /// <summary>
    /// Returns the current date formatted using the format string argument to indicate a format that is acceptable to
    /// the formatter.
    /// </summary>
    internal class LBZ : LBr, Ze {
        /// <summary>
        /// Returns the current date formatted using the format string supplied.
        /// </summary>
        /// <param name="value">Attribute value retrieved from the attribute.</param>
        /// <param name="args">Attribute parameters to the formatter.</param>
        /// <returns>The current system date formatted as specified.</returns>
        public override string sQ(string value, string[] args) {
            // Only the optional output format is read. The attribute value is ignored, and the
            // result is always the current time.
            string result = Lpt.Y().z((args != null && args.Length > 0) ? args[0] : null);
            return result;
        }

        /// <summary>
        /// Returns documentation for the formatter.
        /// </summary>
        /// <returns>Returns documentation for the formatter.</returns>
        public string fx() {
            string str =
                "<rsb:info title='[rss:attr | " + LBL.gV(this).ToLower() + "([outputformat])]' " +
                "desc='Returns the current system date and time in the format specified by the parameter if one was provided.'>" +
                "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
                "<input name='outputformat' desc='The optional format specifier. Valid specifiers include "
                + "d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), " +
                "g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), " +
                "s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.'" +
                " default=' ' />" +
                "<output desc='The current system date formatted as specified.'/>" +
                "</rsb:info>";
            return str;
        }
    }
    /// <summary>
    /// Alias for the NOW formatter.
    /// </summary>
    internal class LUe : LBZ {
    }
}
