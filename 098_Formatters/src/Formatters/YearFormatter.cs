/*
 * Parses the input as a date, with an optional input format as the first parameter, and returns
 * its year as a string. Failures from parsing are rethrown as a ConfigException tagged with the
 * formatter name.
 */
using System;

namespace Formatters {
    class YearFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Return" +
            "s the year component of the date represented by" +
            " the attribute value.'>" +
            "<ns prefix='Date'           name=http://www.melmetro.com/formatters/" +
            "date />" +
            "<input name='inputformat' desc='The optional input form" +
            "at specifier. Default is autodetected.'/>" +
            "<output desc='The year.'/></mirorel:info>";
            return info;
        }

        override public String Apply(String inputString, String[] parameters) {
            string inputFormat;

            try {
                inputFormat = null;
                // A null or empty parameter array leaves the input format null for ParseDate.
                if((parameters != null) && parameters.Length > 0)
                    inputFormat = parameters[0];

                ValueNormalizer dateTime = HttpUtil.ParseDate(inputString, ValueNormalizer.CurrentUtc(), inputFormat);
                // Convert.ToString renders the year number as decimal digits.
                return Convert.ToString(dateTime.Year());

            } catch(Exception exc) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetFullMessage(exc));
            }
        }
    }

}
