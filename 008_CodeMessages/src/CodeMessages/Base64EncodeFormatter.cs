/*
 * Implements base64encode(). The attribute value is encoded to base 64 through
 * StringUtil.Base64Encode, and the encoded text is returned.
 */
using System;
namespace CodeMessages
{
    internal class Base64EncodeFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the BASE64ENCODE() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title = '[rss:attr | base64encode()]' desc='Converts the attribute value to a base 64 encoded string.'><ns prefix=String         name=http://formatters.example/string /><output desc='The result of base 64 encoding.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of BASE64ENCODE() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for BASE64ENCODE()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            // Null or empty input returns an empty string without calling the encoder. The base
            // class array entry already rejects null, so this guard serves an empty attribute or a
            // direct call.
            if (StringUtil.IsNullOrEmpty(value))
            {
                return "";
            }
            return StringUtil.Base64Encode(value);
        }
    }
}
