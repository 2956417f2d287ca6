/*
 * Implements IEntityStore by returning the string UNICODE for rows whose DATA_TYPE value is 16 and
 * null for every other row. GetCall and GetDefinition return null.
 */
namespace QueryEngine
{
	internal sealed class UnicodeTypeMapper : IEntityStore
	{
		public object Evaluate(object row)
		{
			int num = MetadataHelper.s((string)SchemaHelper2.GetColumnValue(row, "DATA_TYPE", 16), -1);
			int num2 = num;
			object result;
			if (num2 != 16)
			{
				result = null;
			}
			else
			{
				result = "UNICODE";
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
