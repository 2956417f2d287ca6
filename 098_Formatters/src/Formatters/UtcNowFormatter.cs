/*
 * Ignores its input and returns the current UTC date and time, formatted with an optional first
 * parameter. Unlike the other date formatters it derives from ValueFormatterBase, and it
 * lowercases its own name in the Describe title.
 */
using System;

namespace Formatters {
    class UtcNowFormatter : ValueFormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this).ToLower() + "([outputf" +
            "ormat])]' desc='Returns the current system UTC date and tim" +
            "e.'>" +
            "<ns prefix='Date'           name=http://www.melmetro.com/formatters/" +
            "date />" +
            "<input name='outputformat' desc='The optional format " +
            "specifier. Valid specifiers include d (short date pattern), D (" +
            "long date pattern), f (long date/short time pattern), F (long da" +
            "te/time pattern),  g(general short date/time pattern), G (gener" +
            "al short date/long time pattern), r or R (RFC1123 pattern), s (s" +
            "ortable date/time pattern), t (short time pattern), T (long time" +
            " pattern), file (Windows file time), MM/dd/yy, etc.' default=' " +
            "' />" +
            "<output desc='Current date and time expressed as (UTC" +
            "Coordinated Universal Time ).'/></mirorel:info>";
            return info;
        }

        override public String Apply(String inputString, String[] parameters) {
            // A null or empty parameter array passes null as the format, and the input string is
            // never read. ToUtc receives true as its second argument, as in ToUtcFormatter.
            string format = ValueNormalizer.CurrentUtc().ToUtc((parameters != null) && parameters.Length > 0 ? parameters[0] : null, true);
            return format;

        }
    }

}
