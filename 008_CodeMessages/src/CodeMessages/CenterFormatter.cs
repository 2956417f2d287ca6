/*
 * Implements center(). The attribute value is padded on both sides with a fill character up to the
 * width given by the first parameter. A value already at least that wide is returned unchanged.
 */
using System;

namespace CodeMessages
{
    internal class CenterFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the CENTER() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://formatters.example/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of CENTER() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for CENTER()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            if (parameters.Length < 1)
            {
                throw new CacheException(StringUtil.GetName(this), "You must set one parameter.");
            }
            char fill = ' ';
            if (parameters.Length > 1)
            {
                // Only the first character of the second parameter is used, and an empty second
                // parameter throws on the [0] read.
                fill = parameters[1][0];
            }
            // A width that fails to convert falls back to 0 through ToInt, which leaves the value
            // unchanged.
            long width = StringUtil.ToInt(parameters[0], 0);
            if (value.Length < width)
            {
                string padding = "";
                // The padding on each side is half the shortfall, rounded down. When the shortfall
                // is odd, the extra fill character goes on the left. For "ab" at width 5 with '*',
                // missing is 3 and padding is "*", so the result is "**ab*".
                long missing = width - value.Length;
                for (int count = 0; count < missing / 2L; count++)
                {
                    padding += fill;
                }
                value = padding + (missing - missing / 2L == missing / 2L ? "" : fill.ToString()) + value + padding;
            }
            return value;
        }
    }
}
