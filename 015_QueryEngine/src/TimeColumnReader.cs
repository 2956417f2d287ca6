/*
 * Time-column reader that, for type 16, formats with milliseconds only when the parsed value's
 * VX() is above 0 and otherwise as HH:mm:ss; every other type uses the base date conversion.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal sealed class TimeColumnReader : DateTimeColumnReader
	{
		internal static byte[] sharedBuffer;

		public override object ConvertValue(string text, int type, int scale)
		{
			bool flag = type == 16;
			object result;
			if (flag)
			{
				DateTimeValue dateTime = (DateTimeValue)this.rawReader.e(text, this.metadata.G(), scale);
				string format = (dateTime != null && dateTime.VX() > 0) ? "HH:mm:ss.fff" : "HH:mm:ss";
				result = this.converter.p(dateTime, format);
			}
			else
			{
				result = base.ConvertValue(text, type, scale);
			}
			return result;
		}
	}
}
