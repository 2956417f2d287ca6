/*
 * Turns .NET custom date format strings into Excel number-format strings written with Excel's own
 * locale codes. DateTimeFormatContext reads the year, month, day, hour, minute and second codes
 * and both separators from the Excel application once, and keeps them in a table keyed by .NET
 * specifiers. DateFormatConverter feeds the input through DateTimeTokenizor, split on the
 * culture's date separator. It then rewrites each token: identifiers go through the table,
 * separators become Excel's date separator, and quoted text becomes a double-quoted literal.
 */
using System;
using System.Text;

namespace SelneVio {

    internal sealed class DateTimeFormatContext
    {

        /// <summary>
        /// Shared instance filled by the first GetDefault call and never reset, so later calls
        /// return it whatever app and info they pass.
        /// </summary>
        private static DateTimeFormatContext Default;

        private System.Collections.Generic.IDictionary<String, String> _table;
        private char _dateSeparator;
        private char _timeSeparator;
        private String _xlDateSeparator;
        private String _xlTimeSeparator;

        /// <summary>
        /// Only the first call reads Excel's international settings; each get_International result
        /// is cast to String, so a non-string result would throw here.
        /// </summary>
        public static DateTimeFormatContext GetDefault(Microsoft.Office.Interop.Excel._Application app, System.Globalization.DateTimeFormatInfo info) {
            if (Default == null) {
                String xlDateSeparator = (String)app.get_International(Microsoft.Office.Interop.Excel.XlApplicationInternational.xlDateSeparator);
                String xlTimeSeparator = (String)app.get_International(Microsoft.Office.Interop.Excel.XlApplicationInternational.xlTimeSeparator);
                String xlYear = (String)app.get_International(Microsoft.Office.Interop.Excel.XlApplicationInternational.xlYearCode);
                String xlMonth = (String)app.get_International(Microsoft.Office.Interop.Excel.XlApplicationInternational.xlMonthCode);
                String xlDay = (String)app.get_International(Microsoft.Office.Interop.Excel.XlApplicationInternational.xlDayCode);
                String xlHour = (String)app.get_International(Microsoft.Office.Interop.Excel.XlApplicationInternational.xlHourCode);
                String xlMinites = (String)app.get_International(Microsoft.Office.Interop.Excel.XlApplicationInternational.xlMinuteCode);
                String xlSecond = (String)app.get_International(Microsoft.Office.Interop.Excel.XlApplicationInternational.xlSecondCode);
                Default = new DateTimeFormatContext(info, xlYear, xlMonth, xlDay, xlHour, xlMinites, xlSecond, xlDateSeparator, xlTimeSeparator);
            }
            return Default;
        }

        /// <summary>
        /// Each .NET specifier repeated n times maps to the Excel code repeated n times: if Excel's
        /// year code were J, yyyy would map to JJJJ. h and H share the hour code, and t and tt both
        /// become the literal AM/PM.
        /// </summary>
        public DateTimeFormatContext(
            System.Globalization.DateTimeFormatInfo info,
            string xlYear,
            string xlMonth,
            string xlDay, 
            string xlHour,
            string xlMinites,
            string xlSecond,
            string xlDateSeparator,
            string xlTimeSeparator)
        {
            this._table = new System.Collections.Generic.Dictionary<String, String>();
            this._table.Add("y", xlYear);
            this._table.Add("yy", xlYear + xlYear);
            this._table.Add("yyy", xlYear + xlYear + xlYear);
            this._table.Add("yyyy", xlYear + xlYear + xlYear + xlYear);
            this._table.Add("M", xlMonth);
            this._table.Add("MM", xlMonth + xlMonth);
            this._table.Add("MMM", xlMonth + xlMonth + xlMonth);
            this._table.Add("MMMM", xlMonth + xlMonth + xlMonth + xlMonth);
            this._table.Add("d", xlDay);
            this._table.Add("dd", xlDay + xlDay);
            this._table.Add("ddd", xlDay + xlDay + xlDay);
            this._table.Add("dddd", xlDay + xlDay + xlDay + xlDay);
            this._table.Add("h", xlHour);
            this._table.Add("hh", xlHour + xlHour);
            this._table.Add("H", xlHour);
            this._table.Add("HH", xlHour + xlHour);
            this._table.Add("m", xlMinites);
            this._table.Add("mm", xlMinites + xlMinites);
            this._table.Add("s", xlSecond);
            this._table.Add("ss", xlSecond + xlSecond);
            this._table.Add("t", "AM/PM");
            this._table.Add("tt", "AM/PM");
            // Only the first character of each culture separator is kept, because the tokenizer
            // compares single characters; an empty separator string would throw here.
            this._dateSeparator = info.DateSeparator[0];
            this._timeSeparator = info.TimeSeparator[0];
            this._xlDateSeparator = xlDateSeparator;
            this._xlTimeSeparator = xlTimeSeparator;
        }

        /// <summary>
        /// Matching is on the whole token: yyyyy has no key and comes back unchanged, as does any
        /// token not in the table; null and empty are returned as given.
        /// </summary>
        public String GetExcelFormat(String format) {
            if (string.IsNullOrEmpty(format)) {
                return format;
            } else if (this._table.ContainsKey(format)) {
                return this._table[format];
            } else {
                return format;
            }
        }


        public char GetDateSeparator() {
            return this._dateSeparator;
        }

        public char GetTimeSeparator() {
            return this._timeSeparator;
        }

        public String GetXlDateSeparator() {
            return this._xlDateSeparator;
        }

        public String GetXlTimeSeparator() {
            return this._xlTimeSeparator;
        }

        /// <summary>
        /// True as soon as any mapped Excel code occurs anywhere in format, by case-sensitive
        /// substring search; a format holding AM/PM therefore counts even with no other code.
        /// </summary>
        public bool IsDateTimeFormat(string format) {
            if (string.IsNullOrEmpty(format)) {
                return false;
            }

            foreach (String value in this._table.Values) {
                if (format.Contains(value)) {
                    return true;
                }
            }

            return false;
        }
    }

    internal sealed class DateFormatConverter {

        private DateTimeFormatContext _context;

        public DateFormatConverter(DateTimeFormatContext context)
        {
            this._context = context;
        }

        /// <summary>
        /// Example with / as both the culture and the Excel date separator: yyyy/MM/dd gives the
        /// tokens yyyy, /, MM, /, dd, and the output is the year code four times, /, the month code
        /// twice, /, the day code twice. Quoted text such as 'at' is emitted wrapped in double
        /// quotes. A null date throws inside the tokenizer.
        /// </summary>
        public String CustomDateToExcelDate(String date) {

            var tokenizor = new DateTimeTokenizor(date, this._context.GetDateSeparator());

            DateTimeToken token;
            var buffer = new StringBuilder();

            while ((token = tokenizor.Next()) != null) {
                String v;

                switch (token.Type) {
                    case DateTimeTokenType.Identifier:
                        v = this._context.GetExcelFormat(token.Value);
                        break;
                    case DateTimeTokenType.Separator:
                        // A null Excel separator yields nothing, so the date parts are joined
                        // directly.
                        v = this._context.GetXlDateSeparator() ?? "";
                        break;
                    case DateTimeTokenType.Constant:
                        v = ("\"" + token.Value + "\"");
                        break;
                    default:
                        v = token.Value;
                        break;
                }

                buffer.Append(v);
            }

            var excelDate = buffer.ToString();

            return excelDate;
        }

        /// <summary>
        /// Always returns null, whatever the input.
        /// </summary>
        public String ExcelDateToCustomDate(string date) {
            return null;
        }

    }
    
}
