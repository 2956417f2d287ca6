/*
 * Implements dayofyear(). The attribute value is parsed as a date, with an optional input format
 * in the first parameter, and its day of the year is returned as text.
 */
using System;

namespace CodeMessages
{
    internal class DayOfYearFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the DAYOFYEAR() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://formatters.example/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of DAYOFYEAR() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for DAYOFYEAR()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            string result;
            try
            {
                string inputFormat = null;
                // Any parameters beyond the first are ignored.
                if (parameters != null && parameters.Length > 0)
                {
                    inputFormat = parameters[0];
                }
                // DateParser.Now() is passed to ToDate as the fallback date, and a null format
                // leaves detection to the parser.
                DateParser date = StringUtil.ToDate(value, DateParser.Now(), inputFormat);
                // DayOfYear() supplies the number, which FromInt converts to text.
                result = StringUtil.FromInt(date.DayOfYear());
            }
            catch (Exception e)
            {
                // Parse failures are rethrown as a CacheException with the formatter's name and
                // the original message.
                throw new CacheException(StringUtil.GetName(this), StringUtil.GetMessage(e));
            }
            return result;
        }
    }
}
