/*
 * Evaluates CHARINDEX by passing the second argument as the target text and the first argument
 * (plus the third, when given) to one ArgumentCombiner shared by every instance, then reading the
 * combined string back as an integer.
 */
namespace QueryEngine
{
	internal class CharIndexFunction2 : FunctionBase
	{
		public CharIndexFunction2() : base("CHARINDEX", 11, 2, 3)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			// A null in either of the first two arguments gives null before any conversion runs.
			if (IsNull(args[0]) || IsNull(args[1]))
			{
				return null;
			}
			string target = ValueCast.ToStringValue(args[1], null);
			string[] combinerArgs;
			if (args.Length == 2)
			{
				combinerArgs = new string[] { ValueCast.ToStringValue(args[0], null) };
			}
			else
			{
				combinerArgs = new string[]
				{
					ValueCast.ToStringValue(args[0], null),
					ValueCast.ToStringValue(args[2], null)
				};
			}
			// ToInt is given -1 as its fallback value for the combiner's string.
			string result = combiner.Combine(target, combinerArgs);
			return ValueCast.ToInt(result, -1);
		}

		private static ArgumentCombiner combiner = new ArgumentCombiner();
	}
}
