/*
 * Converts byte arrays to text prefixed with "0x", maps null to DBNull.Value and rejects every
 * other type with a DetailedException keyed "NumberValueCast"; the options are ignored.
 */
using System;

namespace DataProvider
{
    internal sealed class HexStringConverter : ValueConverter
    {
        public object Convert(object value, QueryOptions options)
        {
            object result;
            if (value == null)
            {
                result = System.DBNull.Value;
            }
            else if (value is byte[])
            {
                try
                {
                    result = "0x" + ValueConverter3.Default.ToText(value);
                }
                catch (System.Exception ex)
                {
                    // Errors from the text conversion are rethrown under the same key, keeping
                    // only the original message.
                    throw new DetailedException("NumberValueCast", ex.Message);
                }
            }
            else
            {
                Type type = value.GetType();
                throw new DetailedException("NumberValueCast", "Could not cast the value to string with \"" + type.Name + "\".");
            }

            return result;
        }
    }
}
