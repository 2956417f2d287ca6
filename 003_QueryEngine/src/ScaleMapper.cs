/*
 * Reads SCALE and DATA_TYPE from a row. Evaluate returns the scale only when it is above -1 and
 * DATA_TYPE is 2, 7, 10, 11 or 12, and null otherwise. GetCall and GetDefinition return null.
 */
namespace QueryEngine
{
	internal sealed class ScaleMapper : IEntityStore
	{
		public object Evaluate(object row)
		{
			int num = MetadataHelper.s((string)SchemaHelper2.GetColumnValue(row, "SCALE", 16), -1);
			int num2 = MetadataHelper.s((string)SchemaHelper2.GetColumnValue(row, "DATA_TYPE", 16), -1);
			object result;
			if (num > -1)
			{
				int num3 = num2;
				if (num3 != 2 && num3 != 7 && num3 != 10 && num3 != 11 && num3 != 12)
				{
					result = null;
				}
				else
				{
					result = num;
				}
			}
			else
			{
				result = null;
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
