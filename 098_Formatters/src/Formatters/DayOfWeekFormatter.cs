/*
 * Parses the input as a date and returns its weekday as a number, with an optional first parameter
 * naming the input format. Parsing goes through HttpUtil.ParseDate, and any failure is rethrown as
 * a ConfigException tagged with the formatter's name.
 */
using System;

namespace Formatters {
    class DayOfWeekFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "([inputformat])]" +
            "' desc='Returns the day of the week as an integer whe" +
            "re Monday is 0 and Sunday is 6.'>" +
            "<ns prefix='Date'           name=http://www.melmetro.com/formatters/" +
            "date />" +
            "<input name='inputformat' desc='The optional input form" +
            "at specifier. Default is autodetected.'/>" +
            "<output desc='The day of the week as an integer.' /></rs" +
            "b:info>";
            return info;
        }

        override public String Apply(String inputString, String[] parameters) {
            string inputFormat;

            try {
                inputFormat = null;
                if((parameters != null) && parameters.Length > 0)
                    inputFormat = parameters[0];

                ValueNormalizer dateTime = HttpUtil.ParseDate(inputString, ValueNormalizer.CurrentUtc(), inputFormat);
                // Subtracting one and mapping a negative result to 6 rotates the numbering: a
                // DayOfWeekNumber of 0 becomes 6, 1 becomes 0 and 6 becomes 5.
                int dayOfWeekNum = dateTime.DayOfWeekNumber() - 1;
                if(dayOfWeekNum < 0)
                    dayOfWeekNum = 6;
                return Convert.ToString(dayOfWeekNum);

            } catch(Exception exc) {
                // Every exception, whether from parsing or from the conversion, leaves as a
                // ConfigException carrying the full message text built by GetFullMessage.
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetFullMessage(exc));
            }
        }
    }

}
