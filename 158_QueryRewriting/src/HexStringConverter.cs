/*
 * Turns a byte array into a string made of "0x" followed by what parser.FormatDateValue returns
 * for it, and turns null into DBNull.Value. Parser failures are rethrown through
 * ExceptionFactory.G with PASS_THROUGH, and any other value type throws an error that names its
 * type.
 */
using System;

namespace QueryRewriting
{
	internal sealed class HexStringConverter : IValueConverter
	{
		private readonly ValueParser2 parser;
		public HexStringConverter(ValueParser2 parser)
		{
			this.parser = parser;
		}
		public object Convert(object value, BulkOptions options)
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
					result = "0x" + this.parser.FormatDateValue(value);
				}
				catch (System.Exception ex)
				{
					throw ExceptionFactory.G(ex, ErrorCode.PASS_THROUGH);
				}
			}
			else
			{
				throw CacheErrorFactory.W(ErrorCode.PASS_THROUGH, "Could not cast the value to string with \"" + value.GetType().Name + "\".", new object[0]);
			}
			return result;
		}
	}
}
