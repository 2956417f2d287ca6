/*
 * Implements contains(), which reports whether the attribute value contains the first parameter.
 * It returns "true" or "false" by default, or the replacement strings given as the second and
 * third parameters.
 */
using System;

namespace CodeMessages
{
    internal class ContainsFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the CONTAINS() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://formatters.example/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of CONTAINS() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for Contains()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            string ifContains = "true";
            string ifNotContains = "false";
            // The search text is required. The two result strings are optional, and each overrides
            // its default independently.
            if (parameters.Length < 1)
            {
                throw new CacheException(StringUtil.GetName(this), "You must set at least one parameter.");
            }
            if (parameters.Length > 1)
            {
                ifContains = parameters[1];
            }
            if (parameters.Length > 2)
            {
                ifNotContains = parameters[2];
            }
            // IndexOf returns 0 for an empty search string, so an empty first parameter always
            // selects ifContains. For the value "hello" with parameters "ell", "yes", "no", the
            // result is "yes".
            return value.IndexOf(parameters[0]) >= 0 ? ifContains : ifNotContains;
        }
    }
}
