/*
 * Implements and(). The attribute value and the first parameter are each read as booleans, and the
 * text "true" is returned only when both are true; every other outcome gives "false".
 */
using System;
namespace CodeMessages
{
    internal class AndFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the and() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | and(value)]' desc='Returns the AND of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://formatters.example/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary AND of the two inputs.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of and() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for and()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            // A missing parameter is an error. Parameters itself must be non-null, since Length is
            // read without a check.
            if (parameters.Length < 1)
            {
                throw new CacheException(StringUtil.GetName(this), "You must provide one parameter.");
            }
            // A conversion exception counts as false instead of propagating, so malformed input
            // yields "false" rather than an error.
            try
            {
                if (!StringUtil.ToBoolean(value, false))
                {
                    return "false";
                }
            }
            catch (Exception)
            {
                return "false";
            }
            // This block is reached only when the attribute value is true, so the parameter is
            // never converted once the value is already false.
            try
            {
                if (!StringUtil.ToBoolean(parameters[0], false))
                {
                    return "false";
                }
            }
            catch (Exception)
            {
                return "false";
            }
            // The lowercase string "true" is returned whatever spelling the inputs used, such as
            // yes/no or 1/0.
            return "true";
        }
    }
}
