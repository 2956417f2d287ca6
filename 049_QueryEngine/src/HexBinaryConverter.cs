/*
 * Turns byte arrays into strings with a 0x prefix, maps null to DBNull and rejects any other type
 * with a SinkException.
 */
using System;

namespace QueryEngine
{
	internal sealed class HexBinaryConverter : ValueCaster
	{
		public object Convert(object value, AlterOptions options)
		{
			object result;
			if (value == null)
			{
				result = DBNull.Value;
			}
			else if (value is byte[])
			{
				try
				{
					// The text after the prefix comes from DataValueConverter.Default.FormatValue;
					// any exception from it is rethrown as a SinkException carrying its message.
					result = "0x" + DataValueConverter.Default.FormatValue(value);
				}
				catch (Exception ex)
				{
					throw new SinkException("NumberValueCast", ex.Message);
				}
			}
			else
			{
				throw new SinkException("NumberValueCast", "Could not cast the value to string with \"" + value.GetType().Name + "\".");
			}
			return result;
		}
	}
}
