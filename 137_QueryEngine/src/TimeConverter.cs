/*
 * For requested type 16, returns the input string in raw mode. Otherwise it formats the parsed
 * time as HH:mm:ss, adding .fff when the fraction is nonzero, as in 10:15:30.250. Other types
 * defer to DateTimeConverter.
 */
namespace QueryEngine
{
	internal sealed class TimeConverter : DateTimeConverter
	{
		public override object ReadValue(string value, int columnType, int requiredColumnType)
		{
			if (columnType != 16)
			{
				return base.ReadValue(value, columnType, requiredColumnType);
			}
			if (RawStringMode)
			{
				return value;
			}
			object obj = ValueReader.V(value, Column.mm(), requiredColumnType);
			string pattern = "HH:mm:ss";
			if ((obj is TimeValueBox && ((TimeValueBox)obj).JW() > 0) || (obj is TimeValue && ((TimeValue)obj).Milliseconds() > 0))
			{
				pattern = "HH:mm:ss.fff";
			}
			return TypeMapper.g(obj, pattern);
		}
	}
}
