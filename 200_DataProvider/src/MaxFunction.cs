/*
 * MAX aggregate whose result type is derived from its argument; per-row Evaluate passes the first
 * value through, or null when there is none.
 */
namespace DataProvider
{
	
	
	internal sealed class MaxFunction:AggregateFunction2
	{
		
		public MaxFunction(bool aggregate):base("MAX", - 99, aggregate)
		{
		}
		
		public override System.Object Evaluate(FormulaContext context, System.Object[] values)
		{
			System.Object result;
			
			if (values != null && values.Length > 0)
			{
				result = values[0];
			}
			else
			{
				result = null;
			}
			
			return result;
		}
	}
}
