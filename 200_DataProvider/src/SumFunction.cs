/*
 * SUM aggregate whose type the base widens from its argument; per-row Evaluate passes the first
 * value through, or null when there are no values.
 */
namespace DataProvider
{
	
	
	internal sealed class SumFunction:AggregateFunction2
	{
		
		public SumFunction(bool aggregate):base("SUM", - 99, aggregate)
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
