/*
 * Parses the first argument with DateTimeValue.t, passing the second argument's text as well. A
 * flagged first argument and any exception from t both raise the same conversion error.
 */
using System;

namespace QueryEngine
{
	internal class StrToDateFunction : FunctionBase
	{
		public StrToDateFunction() : base("STRTODATE", 6, 2, 2)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (this.g(d[0]))
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Convert String to Date fail.", new object[0]), new object[0]);
			}
			string text = FunctionBase.ValueCast.ll(d[0], "");
			string text2 = FunctionBase.ValueCast.ll(d[1], "");
			try
			{
				DateTimeValue value = DateTimeValue.t(text, text2);
				return value;
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Convert String to Date fail.", new object[0]), new object[0]);
			}
		}
	}
}
