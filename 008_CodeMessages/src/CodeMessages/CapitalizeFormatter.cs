/*
 * Implements capitalize(). Only the first character of the attribute value is upper-cased, and
 * only when it is a letter; the rest of the text is kept as is.
 */
using System;

namespace CodeMessages
{
    internal class CapitalizeFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the CAPITALIZE() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | capitalize()]' desc='Returns the original attribute value with only its first character capitalized.'><ns prefix=String         name=http://formatters.example/string /><output desc='The attribute value with its first letter capitalized.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of CAPITALIZE() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for CAPITALIZE()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            // Empty or null input yields an empty string, which also guards the value[0] read
            // below.
            if (StringUtil.IsNullOrEmpty(value))
            {
                return "";
            }
            char first = value[0];
            if (char.IsLetter(first))
            {
                first = char.ToUpper(first);
            }
            // A leading non-letter is kept unchanged, so "1abc" stays "1abc" while "abc" becomes
            // "Abc". JsonUtil.Substring supplies the text from index 1 onward.
            return first.ToString() + JsonUtil.Substring(value, 1);
        }
    }
}
