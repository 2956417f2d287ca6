/*
 * Implements the ABS() formatter. The single attribute value is parsed as a number, and its
 * absolute value is returned as text. GetDefinition supplies the descriptive markup that
 * advertises the formatter.
 */
using System;

namespace CodeMessages
{
    internal class AbsoluteValueFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the ABS() formatter.
        /// </summary>

        public string GetDefinition()
        {
            // The title embeds the name returned by StringUtil.GetName(this), so the advertised
            // formatter name follows the concrete class.
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "()]' desc='Returns the absolute value of the numeric attribute value.'><ns prefix=Math             name=http://formatters.example/math /><output desc='The absolute value of the specified attribute value.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of ABS() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for ABS()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            return StringUtil.FromDouble(Math.Abs(StringUtil.ToDouble(value, 0.0)));
        }
    }
}
