/*
 * Parses the input as a date and reformats it, taking an optional output format as the first
 * parameter and an optional input format as the second. Parsing goes through HttpUtil.ParseDate
 * and output through the parsed value's Format method, and any failure surfaces as a
 * ConfigException tagged with the formatter's name.
 */
using System;

namespace Formatters {
    class ToDateFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | todate([outputformat][,inp" +
            "utformat])]' desc='Returns the date specified by the attrib" +
            "ute value formatted as specified by the parameter if one was p" +
            "rovided.'>" +
            "<ns prefix='Date'           name=http://www.melmetro.com/formatters/" +
            "date />" +
            "<input name='outputformat' desc='The optional output form" +
            "at specifier. Valid specifiers include d (short date pattern)," +
            " D (long date pattern), f (long date/short time pattern), F (lo" +
            "ng date/time pattern), g (general short date/time pattern), G (" +
            "general short date/long time pattern), r or R (RFC1123 pattern)" +
            ", s (sortable date/time pattern), t (short time pattern), T (lo" +
            "ng time pattern), file (Windows file time), MM/dd/yy, etc.' def" +
            "ault=' ' />" +
            "<input name='inputformat' desc='The optional input form" +
            "at specifier. Default is autodetected.'/>" +
            "<output desc='The current system date formatted as spe" +
            "cified.'/></mirorel:info>";
            return info;
        }


        override public String Apply(String inputString, String[] parameters) {
            string outputFormat;
            string inputFormat;

            try {
                outputFormat = null;
                inputFormat = null;
                // With a null parameters array both formats stay null and are passed on as they
                // are.
                if(parameters != null) {
                    if(parameters.Length > 0)
                        outputFormat = parameters[0];
                    if(parameters.Length > 1)
                        inputFormat = parameters[1];

                    // When the output format is empty but an input format was given, the input
                    // format is reused for output, so parameters "" and "MM/dd/yy" both read and
                    // write with MM/dd/yy.
                    if(HttpUtil.IsEmpty(outputFormat))
                        outputFormat = inputFormat;
                }

                ValueNormalizer dateTime = HttpUtil.ParseDate(inputString, ValueNormalizer.CurrentUtc(), inputFormat);
                return dateTime.Format(outputFormat);

            } catch(Exception exc) {
                // All exceptions are wrapped, so callers see only a ConfigException with the
                // formatter name and the full message text from GetFullMessage.
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetFullMessage(exc));
            }
        }
    }

}
