/*
 * Implements the current-date formatter. The attribute value is ignored, and the present time from
 * DateParser.Now() is formatted using the optional first parameter. Because it derives from
 * SingleAttributeFormatterBase, it still runs when the attribute is null. CurrentTimeFormatter
 * reuses it unchanged under another name.
 */
using System;

namespace CodeMessages
{
    internal class NowFormatter : SingleAttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the CURRENTDATE() formatter.
        /// </summary>

        public string GetDefinition()
        {
            // The class name is lower-cased for the title, so each subclass advertises its own
            // lowercase name.
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://formatters.example/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of CURRENTDATE() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for CURRENTDATE()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            // A null format is passed when parameters is null or empty, leaving DateParser to
            // choose its default output.
            return DateParser.Now().Format(parameters != null && parameters.Length > 0 ? parameters[0] : null);
        }
    }
}
