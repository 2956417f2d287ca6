/*
 * Base for per-column converters that turn a cell's text into a value of the requested type,
 * holding the column definition and two formatters. Subclasses get the formatters through the two
 * static helpers, which take them from the provider context or fall back to ValueFormatter.cow
 * when there is no context.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal abstract class ColumnReader
	{
		protected internal ValueFormatter rawReader;

		protected internal ValueFormatter converter;

		protected internal ColumnDefinition metadata;

		public abstract object ConvertValue(string text, int type, int scale);

		protected internal void Initialize(ColumnDefinition definition, ValueFormatter converter, ValueFormatter rawReader)
		{
			this.metadata = definition;
			this.converter = converter;
			this.rawReader = rawReader;
		}

		protected internal static ValueFormatter GetConverterFactory(IProviderContext context)
		{
			ValueFormatter result;
			bool flag = context != null;
			if (flag)
			{
				result = context.GetSecondaryCommand();
			}
			else
			{
				result = ValueFormatter.cow;
			}
			return result;
		}

		protected internal static ValueFormatter GetRawReaderFactory(IProviderContext context)
		{
			ValueFormatter result;
			bool flag = context != null;
			if (flag)
			{
				result = context.GetPrimaryCommand();
			}
			else
			{
				result = ValueFormatter.cow;
			}
			return result;
		}
	}
}
