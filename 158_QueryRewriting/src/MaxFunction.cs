using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// MAX aggregate with a type inferred at bind time: Invoke returns the first argument as it is,
	/// or null when none is given.
	/// </summary>
	internal sealed class MaxFunction : AggregateFunctionBase
	{
		public MaxFunction(bool distinct) : base("MAX", -99, distinct)
		{
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			if (args != null && args.Length > 0)
			{
				return args[0];
			}
			return null;
		}
	}
}
