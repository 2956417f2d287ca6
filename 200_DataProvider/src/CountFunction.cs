/*
 * COUNT aggregate with result code 11; per-row Evaluate ignores its input and yields 1 for every
 * row.
 */
namespace DataProvider
{
	
	
	internal sealed class CountFunction:AggregateFunction2
	{
		
		public CountFunction(bool aggregate):base("COUNT", 11, aggregate)
		{
		}
		
		public override System.Object Evaluate(FormulaContext context, System.Object[] values)
		{
			System.Object result = 1;
			
			return result;
		}
	}
}
