/*
 * Implements datediff(). It returns the difference between the attribute date and a second date,
 * which defaults to now. The difference is counted in the unit named by the first parameter. That
 * unit name is mapped to a numeric code, which DateParser.Difference receives along with the other
 * date.
 */
using System;

namespace CodeMessages
{
    internal class DateDiffFromNowFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the DATEDIFF() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name=http://formatters.example/date /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of DATEDIFF() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for DATEDIFF()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            string result;
            try
            {
                // The defaults are minutes, a detected input format, and the current time as the
                // other date.
                string interval = "Minute";
                string inputFormat = null;
                DateParser other = DateParser.Now();
                if (parameters != null)
                {
                    if (parameters.Length > 0)
                    {
                        interval = StringUtil.DefaultIfEmpty(parameters[0], "Minute");
                    }
                    // The third parameter is read before the second is parsed, so the input format
                    // governs both the other date and the attribute value.
                    if (parameters.Length > 2)
                    {
                        inputFormat = parameters[2];
                    }
                    // A second parameter that is present is always parsed; there is no
                    // empty-string check here.
                    if (parameters.Length > 1)
                    {
                        other = DateParser.Parse(parameters[1], inputFormat);
                    }
                }
                interval = interval.ToLower();
                // The codes are day 0, hour 1, minute 2, second 3 and millisecond 4, matched
                // case-insensitively. An unrecognized name leaves the code at -1, and that value
                // is still passed to Difference.
                int unit = -1;
                if (interval.Equals("day"))
                {
                    unit = 0;
                }
                else if (interval.Equals("hour"))
                {
                    unit = 1;
                }
                else if (interval.Equals("minute"))
                {
                    unit = 2;
                }
                else if (interval.Equals("second"))
                {
                    unit = 3;
                }
                else if (interval.Equals("millisecond"))
                {
                    unit = 4;
                }
                DateParser date = StringUtil.ToDate(value, DateParser.Now(), inputFormat);
                // Difference returns a long, which is converted with FromLong, so large
                // millisecond differences stay within range.
                result = StringUtil.FromLong(date.Difference(other, unit));
            }
            catch (Exception e)
            {
                throw new CacheException(StringUtil.GetName(this), StringUtil.GetMessage(e));
            }
            return result;
        }
    }
}
