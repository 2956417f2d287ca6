/*
 * Parses the input as a date, with an optional input format as the first parameter, and returns it
 * formatted with the "file" specifier that Describe presents as a file time. Any failure is
 * rethrown as a ConfigException named after the formatter.
 */
using System;

namespace Formatters {
    class ToFileTimeFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | tofiletime([inputformat])" +
            "]' desc='Converts a valid datetime to a valid file time val" +
            "ue.'>" +
            "<ns prefix='Date'           name=http://www.melmetro.com/formatters/" +
            "date />" +
            "<input name='inputformat' desc='The optional input form" +
            "at specifier. Default is autodetected.'/>" +
            "<output desc='The datetime string converted to a valid" +
            " file-time string.'/></mirorel:info>";
            return info;
        }

        override public String Apply(String inputString, String[] parameters) {
            string inputFormat;

            try {
                inputFormat = null;
                // A null or empty parameter array leaves the input format null, which Describe
                // presents as autodetection.
                if((parameters != null) && parameters.Length > 0)
                    inputFormat = parameters[0];

                ValueNormalizer dateTime = HttpUtil.ParseDate(inputString, ValueNormalizer.CurrentUtc(), inputFormat);
                // The output format is fixed to "file"; unlike ToDateFormatter, no output-format
                // parameter is read.
                return dateTime.Format("file");

            } catch(Exception exc) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetFullMessage(exc));
            }
        }
    }

}
