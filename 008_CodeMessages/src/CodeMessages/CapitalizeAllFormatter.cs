/*
 * Implements capitalizeall(). It walks the attribute value once and upper-cases the first letter
 * of the text. It also upper-cases the first letter after each space, period, double quote,
 * carriage return or line feed.
 */
using System;
namespace CodeMessages
{
    internal class CapitalizeAllFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the CAPITALIZEALL() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | capitalizeall()]' desc='Returns the original attribute value with the first character of all words capitalized.'><ns prefix=String         name=http://formatters.example/string /><output desc='The attribute value with the first letter of all words capitalized.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of CAPITALIZEALL() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for CAPITALIZEALL()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            if (StringUtil.IsNullOrEmpty(value))
            {
                return "";
            }
            TextBuilder builder = new TextBuilder();
            // Starts true so that the first letter of the text is capitalized.
            bool capitalizeNext = true;
            foreach (char ch in value.ToCharArray())
            {
                // The flag stays set across non-letters, so in "say (hi)" the h after the
                // parenthesis is still capitalized. Characters such as hyphens do not set the
                // flag, so "e-mail" becomes "E-mail".
                if (capitalizeNext && char.IsLetter(ch))
                {
                    builder.Append(char.ToUpper(ch));
                    capitalizeNext = false;
                }
                else
                {
                    builder.Append(ch);
                }
                // This check runs after the append, so a separator itself is never altered. "hello
                // world.again" becomes "Hello World.Again".
                if (ch == ' ' || ch == '.' || ch == '"' || ch == '\r' || ch == '\n')
                {
                    capitalizeNext = true;
                }
            }
            return builder.ToString();
        }
    }
}
