/*
 * Turns a column value into a "0x"-prefixed string: null becomes DBNull, a byte array becomes "0x"
 * followed by the output of TypeMap.eee.CG, and any other value raises CdcException.
 */
namespace QueryEngine
{
	internal sealed class ByteArrayHexConverter : IValueConverter
	{
		public object ConvertValue(object value, SyncOptions options)
		{
			object result;
			if (value == null)
			{
				result = System.DBNull.Value;
			}
			else
			{
				if (value is byte[])
				{
					try
					{
						result = "0x" + TypeMap.eee.CG(value);
					}
					catch (System.Exception ex)
					{
						// Any failure inside the conversion is rethrown as CdcException under the
						// same "NumberValueCast" code, with only the inner message kept.
						throw new CdcException("NumberValueCast", ex.Message);
					}
				}
				else
				{
					throw new CdcException("NumberValueCast", "Could not cast the value to string with \"" + value.GetType().Name + "\".");
				}
			}
			return result;
		}
	}
}
