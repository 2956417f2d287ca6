/*
 * Implements the date comparison formatter. The attribute value and an optional parameter date are
 * both parsed, and the result of comparing them is returned as text. The parameter date defaults
 * to now. A second parameter gives the input format, which is used for both dates.
 */
using System;

namespace CodeMessages
{
    internal class DateDiffFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the COMPAREDATE() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=http://formatters.example/date /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of COMPAREDATE() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for COMPAREDATE()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            string result;
            try
            {
                DateParser other = DateParser.Now();
                string inputFormat = null;
                if (parameters != null)
                {
                    // The input format is read before the first parameter is parsed, so it applies
                    // to that parameter as well as to the attribute value.
                    if (parameters.Length > 1)
                    {
                        inputFormat = parameters[1];
                    }
                    // An empty first parameter keeps the comparison date at now.
                    if (parameters.Length > 0 && !StringUtil.IsNullOrEmpty(parameters[0]))
                    {
                        other = DateParser.Parse(parameters[0], inputFormat);
                    }
                }
                DateParser date = StringUtil.ToDate(value, DateParser.Now(), inputFormat);
                // The output is whatever DateParser.CompareTo returns for the attribute date
                // against the other date, converted with FromInt.
                result = StringUtil.FromInt(date.CompareTo(other));
            }
            catch (Exception e)
            {
                // Parse and conversion failures are rewrapped with the formatter name and the
                // original message.
                throw new CacheException(StringUtil.GetName(this), StringUtil.GetMessage(e));
            }
            return result;
        }
    }
}
