/*
 * Implements count(), which counts the non-overlapping occurrences of the first parameter within
 * the attribute value and returns the count as text.
 */
using System;
namespace CodeMessages
{
    internal class CountFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the COUNT() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=String         name=http://formatters.example/string /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of COUNT() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for COUNT()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            if (parameters.Length < 1)
            {
                throw new CacheException(StringUtil.GetName(this), "You must set at least one parameter.");
            }
            // Only the first parameter is used.
            string search = parameters[0];
            int count = 0;
            int position = 0;
            // An empty or null search string stops the loop at once and gives 0. Without this, the
            // search would keep matching at the same position.
            while (!StringUtil.IsNullOrEmpty(search) && (position = value.IndexOf(search, position)) != -1)
            {
                // Advancing past the whole match keeps occurrences non-overlapping. Searching
                // "aaaa" for "aa" matches at 0 and 2, giving 2 rather than 3.
                position += search.Length;
                count++;
            }
            return StringUtil.FromInt(count);
        }
    }
}
