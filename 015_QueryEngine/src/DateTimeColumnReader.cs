/*
 * Creates and runs readers for column definitions whose G() is 5, 6 or 17, setting fixed date or
 * time patterns on formatters obtained from the context. Empty text converts to emptyValue, which
 * is the year-1 MinimumValue when the MinimumDateTime option is on, or when the definition's M()
 * is false; otherwise it is null.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal class DateTimeColumnReader : ColumnReader
	{
		private static DateTimeValue MinimumValue = new DateTimeValue(1, 1, 1, 0, 0, 0, 0);

		private DateTimeValue emptyValue;

		public static DateTimeColumnReader Create(IProviderContext context, ColumnDefinition definition)
		{
			ValueFormatter primary = ColumnReader.GetRawReaderFactory(context);
			ValueFormatter secondary = ColumnReader.GetConverterFactory(context);
			bool flag = context != null && context.HasOption("MinimumDateTime", false);
			int num = definition.G();
			DateTimeColumnReader reader = null;
			switch (num)
			{
			case 5:
				reader = new DateTimeColumnReader();
				primary = primary.L();
				primary.e("yyyy-MM-dd");
				primary.M("yyyy-MM-dd");
				break;
			case 6:
				reader = new DateTimeColumnReader();
				// The useIndependentTime attribute, false by default, calls B(false) on the
				// secondary formatter's L() result.
				if (StringHelper.mg(definition.vh("useIndependentTime"), false))
				{
					secondary = secondary.L();
					secondary.B(false);
				}
				break;
			case 17:
				reader = new TimeColumnReader();
				primary = primary.L();
				primary.e("HH:mm:ss.fff");
				primary.y("HH:mm:ss.fff");
				break;
			}
			// Any other G() leaves reader null at this point; CreateReaders calls this only for 5,
			// 6 and 17.
			reader.Initialize(definition, primary, secondary);
			bool flag2 = flag;
			if (flag2)
			{
				reader.emptyValue = DateTimeColumnReader.MinimumValue;
			}
			else
			{
				bool flag3 = definition != null;
				if (flag3)
				{
					reader.emptyValue = (definition.M() ? null : DateTimeColumnReader.MinimumValue);
				}
			}
			return reader;
		}

		/// <summary>
		/// Type 16 parses the text as the column's own G() type and passes the result through
		/// converter.z. Other types return emptyValue for empty text and otherwise parse straight
		/// into the requested type.
		/// </summary>
		public override object ConvertValue(string text, int type, int scale)
		{
			int num = this.metadata.G();
			bool flag = type == 16;
			object result;
			if (flag)
			{
				object value = this.rawReader.e(text, num, scale);
				result = this.converter.z(value);
			}
			else
			{
				bool flag2 = StringHelper.Ev(text);
				if (flag2)
				{
					result = this.emptyValue;
				}
				else
				{
					result = this.rawReader.e(text, type, scale);
				}
			}
			return result;
		}
	}
}
