/*
 * COUNT aggregate with a fixed type code of 11, so no inference runs. Invoke returns 1 for any
 * input.
 */
using System.Resources;

namespace QueryRewriting
{
	internal sealed class CountFunction : AggregateFunctionBase
	{
		public CountFunction(bool distinct) : base("COUNT", 11, distinct)
		{
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			return 1;
		}
	}
}
