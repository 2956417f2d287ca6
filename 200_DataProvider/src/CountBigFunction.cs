/*
 * COUNT_BIG aggregate with result code 12; per-row Evaluate ignores its input and yields 1 for
 * every row.
 */
namespace DataProvider
{
	
	
	internal sealed class CountBigFunction:AggregateFunction2
	{
		
		public CountBigFunction(bool aggregate):base("COUNT_BIG", 12, aggregate)
		{
		}
		
		public override System.Object Evaluate(FormulaContext context, System.Object[] values)
		{
			System.Object result = 1;
			
			return result;
		}
	}
}
