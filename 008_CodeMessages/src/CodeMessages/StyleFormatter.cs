/*
 * Implements style(), which wraps the attribute value in an HTML span whose style attribute is the
 * first parameter.
 */
namespace CodeMessages
{
    internal class StyleFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the STYLE() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | " + StringUtil.GetName(this) + "(style)]' desc='Adds style to the string represented by the attribute value.'><ns prefix=HTML             name=http://formatters.example/html /><input  name='style' desc='The style to apply to the string represented by the attribute value.' required='true' /><output desc='The string after the style was added.' /></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of STYLE() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for STYLE()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            // The style text is required; further parameters are ignored.
            if (parameters.Length < 1)
            {
                throw new CacheException(StringUtil.GetName(this), "You must set one parameter.");
            }
            // Both strings are inserted exactly as given. The value "Hi" with style "color:red"
            // becomes a span element with style set to "color:red" around "Hi".
            return "<span style=\"" + parameters[0] + "\">" + value + "</span>";
        }
    }
}
