/*
 * Implements arrayfind(). Unlike most formatters here, it works on the whole value array directly.
 * It returns the 1-based position of the first element equal to the search parameter, or -1.
 */
using System;

namespace CodeMessages
{
    internal class ArrayFindFormatter : IFormatter
    {
        /// <summary>
        /// Returns the definition of the arrayfind() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | arrayfind(substring)]' desc='Returns the index at which the string is found in the attribute array. The index is 1 based.'><ns prefix=String         name=http://formatters.example/string /><input name='searchstring' desc='The string to search for in the original value.' required='true' /><output desc='The index at which the string is found.  If the string is not found, -1 is returned.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of arrayfind() formatter.
        /// </summary>
        /// <param name="values">attribute values before formatting</param>
        /// <param name="parameters">Parameters for arrayfind()</param>
        /// <returns>attribute value after formatting</returns>

        public string Format(string[] values, string[] parameters)
        {
            // The search string is the first parameter; any further parameters are ignored.
            if (parameters.Length < 1)
            {
                throw new CacheException(StringUtil.GetName(this), "You must set one parameter.");
            }
            for (int index = 0; index < values.Length; index++)
            {
                // Null elements are skipped and the comparison is exact and case-sensitive. With
                // values {"a", null, "b"} and search "b", the loop stops at index 2 and returns 3.
                if (values[index] != null && values[index].Equals(parameters[0]))
                {
                    return StringUtil.FromInt(index + 1);
                }
            }
            // -1 is returned both when nothing matches and when the array is empty.
            return StringUtil.FromInt(-1);
        }
    }
}
