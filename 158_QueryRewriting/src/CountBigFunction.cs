/*
 * COUNT_BIG aggregate with a fixed type code of 12, so no inference runs. Invoke returns 1 for any
 * input.
 */
using System.Resources;

namespace QueryRewriting
{
	internal sealed class CountBigFunction : AggregateFunctionBase
	{
		public CountBigFunction(bool distinct) : base("COUNT_BIG", 12, distinct)
		{
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			return 1;
		}
	}
}
