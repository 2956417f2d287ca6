/*
 * Joins all arguments as strings in order; a null argument anywhere makes the whole result null
 * and discards any text already appended.
 */
namespace QueryEngine
{
	internal class ConcatFunction2 : FunctionBase
	{
		public ConcatFunction2() : base("CONCAT", 16, 1, -1)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			TextBuilder builder = new TextBuilder();
			foreach (object arg in args)
			{
				if (IsNull(arg))
				{
					return null;
				}
				builder.Append(ValueCast.ToStringValue(arg, ""));
			}
			return builder.ToString();
		}
	}
}
