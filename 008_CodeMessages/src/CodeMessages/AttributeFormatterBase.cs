/*
 * Supplies the array-based Format entry point shared by most formatters. It checks that exactly
 * one non-null value was given and hands that value to the subclass's string overload. Every
 * failure is wrapped in a CacheException named after the concrete formatter.
 */
using System;

namespace CodeMessages
{
    /// <summary>
    /// Formatter class for formatting attributes.
    /// </summary>
    internal abstract class AttributeFormatterBase
    {
        /// <summary>
        /// This method is called when a formatter is used by or expression.
        /// </summary>
        /// <param name="value">The value before the formatter is used</param>
        /// <param name="parameters">The parameters for the specified formatter</param>
        /// <returns>The value of the expression that should be returned by the system</returns>

        public abstract string Format(string value, string[] parameters);

        /// <summary>
        /// Bridges the array call to the single-value override. Zero values, a null first value and
        /// more than one value all fail here.
        /// </summary>
        public string Format(string[] values, string[] parameters)
        {
            string result;
            try
            {
                if (values.Length > 1)
                {
                    throw new CacheException(StringUtil.GetName(this), "This formatter accepts only single valued attributes.");
                }
                if (values.Length < 1 || values[0] == null)
                {
                    throw new CacheException(StringUtil.GetName(this), "The attribute does not exist. This formatter cannot be called with nonexistent attributes.");
                }
                result = this.Format(values[0], parameters);
            }
            catch (Exception e)
            {
                // Catches the CacheExceptions thrown above as well as anything thrown by the
                // subclass. Each is rebuilt with this formatter's name and the original message,
                // so callers always see one exception type.
                throw new CacheException(StringUtil.GetName(this), StringUtil.GetMessage(e));
            }
            return result;
        }
    }
}
