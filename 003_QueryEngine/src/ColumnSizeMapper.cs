/*
 * Implements IEntityStore for a schema row. Evaluate reads COLUMN_SIZE and DATA_TYPE through
 * SchemaHelper2 and MetadataHelper.s, and returns the size only when DATA_TYPE is 1 or 16,
 * otherwise null. GetCall and GetDefinition return null.
 */
namespace QueryEngine
{
	internal sealed class ColumnSizeMapper : IEntityStore
	{
		public object Evaluate(object row)
		{
			int num = MetadataHelper.s((string)SchemaHelper2.GetColumnValue(row, "COLUMN_SIZE", 16), -1);
			int num2 = MetadataHelper.s((string)SchemaHelper2.GetColumnValue(row, "DATA_TYPE", 16), -1);
			int num3 = num2;
			object result;
			if (num3 != 1 && num3 != 16)
			{
				result = null;
			}
			else
			{
				result = num;
			}
			return result;
		}

		public FunctionCall2 GetCall()
		{
			FunctionCall2 result = null;
			return result;
		}

		public IInvoker GetDefinition()
		{
			IInvoker result = null;
			return result;
		}
	}
}
