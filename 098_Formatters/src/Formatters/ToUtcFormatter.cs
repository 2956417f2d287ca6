/*
 * Parses the input as a date and returns it converted to UTC, formatted with an optional output
 * format from the first parameter, while the second parameter names the input format. Parsing goes
 * through HttpUtil.ParseDate and conversion through the parsed value's ToUtc method, and errors
 * surface as a ConfigException.
 */
using System;

namespace Formatters {
    class ToUtcFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | toutc([outputformat][, inp" +
            "utformat])]' desc='Returns the date specified by the attrib" +
            "ute value converted to UTC and formatted as specified by the " +
            "outputformat parameter if one was provided.'>" +
            "<ns prefix='Date'           name=http://www.melmetro.com/formatters/" +
            "date />" +
            "<input name='outputformat' desc='The optional format " +
            "specifier. Valid specifiers include d (short date pattern), D (" +
            "long date pattern), f (long date/short time pattern), F (long da" +
            "te/time pattern), g (general short date/time pattern), G (genera" +
            "l short date/long time pattern), r or R (RFC1123 pattern), s (so" +
            "rtable date/time pattern), t (short time pattern), T (long time " +
            "pattern), and file (Windows file time), MM/dd/yy, etc.' default" +
            "=' ' />" +
            "<output desc='The date converted to UTC and formatted " +
            "as specified.'/></mirorel:info>";
            return info;
        }


        override public String Apply(String inputString, String[] parameters) {
            string outputFormat;
            string inputFormat;

            try {
                outputFormat = null;
                inputFormat = null;
                // With a null array both formats stay null and are passed through as such.
                if(parameters != null) {
                    if(parameters.Length > 0)
                        outputFormat = parameters[0];
                    if(parameters.Length > 1)
                        inputFormat = parameters[1];

                    // An empty output format borrows the input format, so parameters "" and
                    // "MM/dd/yy" read and write that pattern; Describe lists only outputformat,
                    // although the second parameter is read here.
                    if(HttpUtil.IsEmpty(outputFormat))
                        outputFormat = inputFormat;
                }

                ValueNormalizer dateTime = HttpUtil.ParseDate(inputString, ValueNormalizer.CurrentUtc(), inputFormat);
                // The second argument to ToUtc is true, the same value UtcNowFormatter passes.
                return dateTime.ToUtc(outputFormat, true);

            } catch(Exception exc) {
                // Every exception is wrapped with the formatter name and the full message text
                // from GetFullMessage.
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetFullMessage(exc));
            }
        }
    }

}
