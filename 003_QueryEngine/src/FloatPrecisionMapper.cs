/*
 * Reads NUMERICPRECISION and DATA_TYPE from a row and returns a precision only for DATA_TYPE 5, 6
 * or 17, otherwise null. GetCall and GetDefinition return null.
 */
namespace QueryEngine
{
	internal sealed class FloatPrecisionMapper : IEntityStore
	{
		public object Evaluate(object row)
		{
			int num = MetadataHelper.s((string)SchemaHelper2.GetColumnValue(row, "NUMERICPRECISION", 16), -1);
			int num2 = MetadataHelper.s((string)SchemaHelper2.GetColumnValue(row, "DATA_TYPE", 16), -1);
			int num3 = num2;
			object result;
			// A value of -1 or below becomes 6 for DATA_TYPE 5 or 6 and 0 for 17; for example, -1
			// with DATA_TYPE 5 yields 6.
			if (num3 != 5 && num3 != 6)
			{
				if (num3 != 17)
				{
					result = null;
				}
				else
				{
					result = ((num <= -1) ? 0 : num);
				}
			}
			else
			{
				result = ((num <= -1) ? 6 : num);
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
