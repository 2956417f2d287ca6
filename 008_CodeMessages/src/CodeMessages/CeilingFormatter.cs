/*
 * Implements ceiling(). The attribute value is parsed as a number, rounded up to the nearest
 * integer and returned as text.
 */
using System;

namespace CodeMessages
{
    internal class CeilingFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the CEILING() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=Math             name=http://formatters.example/math /><output desc='The smallest integer greater than or equal to the specified attribute value.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of CEILING() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for ceiling()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            return StringUtil.FromDouble(Math.Ceiling(StringUtil.ToDouble(value, 0.0)));
        }
    }
}
