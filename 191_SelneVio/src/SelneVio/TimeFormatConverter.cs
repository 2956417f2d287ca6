/*
 * Turns .NET custom time format strings into Excel number-format strings. It uses the same
 * DateTimeFormatContext table as the date converter, but splits on the culture's time separator
 * and writes Excel's time separator.
 */
using System;
using System.Text;

namespace SelneVio {

    internal sealed class TimeFormatConverter
    {
        
        private DateTimeFormatContext _context;

        public TimeFormatConverter(DateTimeFormatContext context)
        {
            this._context = context;
        }

        /// <summary>
        /// Example with : as both separators: HH:mm:ss becomes the hour code twice, :, the minute
        /// code twice, :, the second code twice. tt becomes AM/PM, quoted text is wrapped in double
        /// quotes, and a null Excel separator yields nothing.
        /// </summary>
        public String CustomTimeToExcelTime(String time) {

            var tokenizor = new DateTimeTokenizor(time, this._context.GetTimeSeparator());
            DateTimeToken token;
            var buffer = new StringBuilder();

            while ((token = tokenizor.Next()) != null) {
                String v;

                switch (token.Type) {
                    case DateTimeTokenType.Identifier:
                        v = this._context.GetExcelFormat(token.Value);
                        break;
                    case DateTimeTokenType.Separator:
                        v = this._context.GetXlTimeSeparator() ?? "";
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

            var excelTime = buffer.ToString();

            return excelTime;
        }

        /// <summary>
        /// Always returns null, whatever the input.
        /// </summary>
        public String ExcelTimeToCustomTime(string time) {
            return null;
        }

    }

}
