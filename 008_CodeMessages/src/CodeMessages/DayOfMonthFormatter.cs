/*
 * Implements the day-of-month formatter. The attribute value is parsed as a date, optionally using
 * the input format in the first parameter, and its day component is returned as text.
 */
using System;

namespace CodeMessages
{
    internal class DayOfMonthFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the DATEPART() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://formatters.example/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of DATEPART() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for DATEPART()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            string result;
            try
            {
                string inputFormat = null;
                // Without a parameter the format is left null, so the date format is detected.
                if (parameters != null && parameters.Length > 0)
                {
                    inputFormat = parameters[0];
                }
                // DateParser.Now() is passed to ToDate as the fallback date.
                DateParser date = StringUtil.ToDate(value, DateParser.Now(), inputFormat);
                // Day() supplies the day of the month, converted to text with FromInt.
                result = StringUtil.FromInt(date.Day());
            }
            catch (Exception e)
            {
                // Parse failures are rewrapped with the formatter's name and the original message.
                throw new CacheException(StringUtil.GetName(this), StringUtil.GetMessage(e));
            }
            return result;
        }
    }
}
