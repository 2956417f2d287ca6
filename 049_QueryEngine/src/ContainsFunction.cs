/*
 * Returns 1 when the second argument's text occurs in the first and 0 otherwise; a null first
 * argument gives 0, not null.
 */
using System;

namespace QueryEngine
{
	internal class ContainsFunction : FunctionBase
	{
		public ContainsFunction() : base("CONTAINS", 11, 1, 3)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			if (IsNull(args[0]))
			{
				return 0;
			}
			// A missing or null search text throws, while an empty search text is found at index 0
			// and gives 1.
			if (args.Length < 2 || IsNull(args[1]))
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			string text = ValueCast.ToStringValue(args[0], null);
			string search = ValueCast.ToStringValue(args[1], null);
			return text.IndexOf(search) < 0 ? 0 : 1;
		}
	}
}
