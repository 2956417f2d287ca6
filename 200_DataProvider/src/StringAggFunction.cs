/*
 * STRING_AGG aggregate with result code 16; per-row Evaluate ignores its input and returns null.
 */
namespace DataProvider
{
	
	
	internal sealed class StringAggFunction:AggregateFunction2
	{
		
		public StringAggFunction(bool aggregate):base("STRING_AGG", 16, aggregate)
		{
		}
		
		public override System.Object Evaluate(FormulaContext context, System.Object[] values)
		{
			System.Object result = null;
			
			return result;
		}
	}
}
