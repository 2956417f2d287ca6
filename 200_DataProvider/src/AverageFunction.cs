/*
 * Averages one argument: per-row Evaluate returns the first value converted by Functions.VS with
 * 0d as fallback, or boxed integer 0 without values.
 */
namespace DataProvider
{
	
	
	internal sealed class AverageFunction:AggregateFunction2
	{
		
		public AverageFunction(bool aggregate):base("AVG", - 99, aggregate)
		{
		}
		
		public override System.Object Evaluate(FormulaContext context, System.Object[] values)
		{
			System.Object result;
			
			if (values != null && values.Length > 0)
			{
				result = Functions.VS(values[0], 0d);
			}
			else
			{
				result = 0;
			}
			
			return result;
		}
	}
}
