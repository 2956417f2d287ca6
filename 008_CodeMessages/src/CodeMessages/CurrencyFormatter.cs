/*
 * Implements currency(). The attribute value is parsed as a number and formatted with the en-US
 * currency pattern. The first parameter sets the number of decimal places, 2 by default.
 */
using System;
using System.Globalization;

namespace CodeMessages
{
    internal class CurrencyFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the CURRENCY() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=String         name=http://formatters.example/string /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of CURRENCY() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for CURRENCY()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            int decimals = 2;
            if (parameters != null && parameters.Length > 0)
            {
                // An unparseable count falls back to 2.
                decimals = StringUtil.ToInt(parameters[0], 2);
            }
            double number = StringUtil.ToDouble(value, 0.0);
            // A fresh en-US culture with user overrides disabled keeps the output independent of
            // the machine's regional settings. Its NumberFormat is writable, so setting the digits
            // below does not touch any shared culture.
            NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;
            // A negative count leaves the culture's own decimal digits in place. For 1234.5 with a
            // count of 1, the result is "$1,234.5".
            if (decimals >= 0)
            {
                numberFormat.CurrencyDecimalDigits = decimals;
            }
            return number.ToString("C", numberFormat);
        }
    }
}
