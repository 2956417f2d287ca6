using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// STRING_AGG aggregate with a fixed type code of 16, so no inference runs. Invoke returns null
	/// for any input.
	/// </summary>
	internal sealed class StringAggFunction : AggregateFunctionBase
	{
		public StringAggFunction(bool distinct) : base("STRING_AGG", 16, distinct)
		{
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			return null;
		}
	}
}
