/*
 * Implements plus(). The attribute value is parsed as a number and the optional first parameter is
 * added to it, with 1 used when no parameter is given.
 */
using System;

namespace CodeMessages
{
    internal class AddFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the plus() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "([value])]' desc='Returns the sum of the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://formatters.example/math /><input name='value' desc='The optional numeric value to add to the specified attribute value. Default is 1.' default='1'/><output desc='Result of adding the specified parameter value to the attribute value.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of plus() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for plus()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            double number = StringUtil.ToDouble(value, 0.0);
            // This default applies when parameters is null or empty, so "5" with no parameters
            // gives 6.
            double addend = 1.0;
            if (parameters != null && parameters.Length > 0)
            {
                addend = StringUtil.ToDouble(parameters[0], 1.0);
            }
            return StringUtil.FromDouble(number + addend);
        }
    }
}
