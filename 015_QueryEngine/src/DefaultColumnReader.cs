/*
 * Reader for every column type not given to the date readers. A request for type 16 returns the
 * text unchanged when the column's G() is 1 or 16, and otherwise parses it as the column's own
 * type and passes the result through converter.z. Any other requested type is parsed straight into
 * that type.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal sealed class DefaultColumnReader : ColumnReader
	{
		public static DefaultColumnReader Create(IProviderContext context, ColumnDefinition definition)
		{
			ValueFormatter primary = ColumnReader.GetRawReaderFactory(context);
			ValueFormatter secondary = ColumnReader.GetConverterFactory(context);
			DefaultColumnReader reader = new DefaultColumnReader();
			reader.Initialize(definition, primary, secondary);
			return reader;
		}

		public override object ConvertValue(string text, int type, int scale)
		{
			bool flag = type != 16;
			object result;
			if (flag)
			{
				result = this.rawReader.e(text, type, scale);
			}
			else
			{
				int num = this.metadata.G();
				bool flag2 = num == 1;
				if (flag2)
				{
					result = text;
				}
				else
				{
					bool flag3 = num == 16;
					if (flag3)
					{
						result = text;
					}
					else
					{
						object value = this.rawReader.e(text, num, scale);
						result = this.converter.z(value);
					}
				}
			}
			return result;
		}
	}
}
