/*
 * AVG aggregate with a type inferred at bind time: Invoke converts its first argument through
 * ValueConverter.pR with a 0.0 default and returns 0 when there are no arguments.
 */
using System.Resources;

namespace QueryRewriting
{
	internal sealed class AverageFunction : AggregateFunctionBase
	{
		public AverageFunction(bool distinct) : base("AVG", -99, distinct)
		{
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			if (args != null && args.Length > 0)
			{
				return ScalarFunctionBase.ValueConverter.pR(args[0], 0.0);
			}
			return 0;
		}
	}
}
