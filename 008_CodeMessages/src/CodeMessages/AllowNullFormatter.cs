/*
 * Implements allownull(), which returns the attribute value unchanged, including null. It derives
 * from SingleAttributeFormatterBase, whose array entry point lets a null first value through. A
 * nonexistent attribute therefore reaches Format as null instead of being rejected.
 */
using System;

namespace CodeMessages
{
    internal class AllowNullFormatter : SingleAttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the allownull() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | allownull()]' desc='Returns NULL if the attribute does not exist or the value if it does.'><ns prefix=String         name=http://formatters.example/string /><output desc='Returns NULL if the attribute does not exist or the value if it does.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of allownull() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for allownull()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            // Null is handed straight back. Parameters are never read, so their content does not
            // matter here.
            if (value == null)
            {
                return null;
            }
            return value;
        }
    }
}
