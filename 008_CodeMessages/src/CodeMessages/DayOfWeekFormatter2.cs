/*
 * Implements dayofweek(). The attribute value is parsed as a date, and the English name of its
 * weekday is returned. The number from DateParser.DayOfWeek() is shifted down by one so that
 * Monday maps to 0. The switch then turns the shifted number into a name.
 */
using System;

namespace CodeMessages
{
    internal class DayOfWeekFormatter2 : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the DAYOFWEEK() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://formatters.example/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of DAYOFWEEK() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for DAYOFWEEK()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            string result;
            try
            {
                string inputFormat = null;
                if (parameters != null && parameters.Length > 0)
                {
                    inputFormat = parameters[0];
                }
                DateParser date = StringUtil.ToDate(value, DateParser.Now(), inputFormat);
                // A raw value of 1 becomes 0 and maps to Monday; a raw value of 3 becomes 2, which
                // is Wednesday.
                int day = date.DayOfWeek() - 1;
                // Any negative shifted value, including the -1 from a raw 0, is moved to 6,
                // Sunday. A raw 7 also reaches 6 directly, so both name Sunday.
                if (day < 0)
                {
                    day = 6;
                }
                switch (day)
                {
                    case 0:
                        result = "Monday";
                        break;
                    case 1:
                        result = "Tuesday";
                        break;
                    case 2:
                        result = "Wednesday";
                        break;
                    case 3:
                        result = "Thursday";
                        break;
                    case 4:
                        result = "Friday";
                        break;
                    case 5:
                        result = "Saturday";
                        break;
                    case 6:
                        result = "Sunday";
                        break;
                    // Only a raw value above 7 can reach this case, since every negative shifted
                    // value was already moved to 6.
                    default:
                        throw new CacheException(StringUtil.GetName(this), "Unknown day of week.");
                }
            }
            catch (Exception e)
            {
                // Parse errors and the default-case exception are both rewrapped with the
                // formatter's name.
                throw new CacheException(StringUtil.GetName(this), StringUtil.GetMessage(e));
            }
            return result;
        }
    }
}
