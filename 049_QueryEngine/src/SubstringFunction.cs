/*
 * Returns a slice of the first argument from a 1-based start, taking the third argument's count of
 * characters or, without it, the rest of the text.
 */
using System;

namespace QueryEngine
{
	internal class SubstringFunction : FunctionBase
	{
		public SubstringFunction() : base("SUBSTRING", 16, 2, 3)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			object result;
			if (this.g(d[0]))
			{
				result = null;
			}
			else
			{
				string text = FunctionBase.ValueCast.ll(d[0], null);
				int num = FunctionBase.ValueCast.lP(d[1], 0) - 1;
				// A start below 1 moves to the first character without shortening the length, and
				// a start past the end gives an empty string.
				if (num < 0)
				{
					num = 0;
				}
				if (num >= text.Length)
				{
					result = "";
				}
				else
				{
					int num2 = text.Length - num;
					if (d.Length > 2)
					{
						num2 = FunctionBase.ValueCast.lP(d[2], 0);
					}
					if (num2 < 0)
					{
						throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("You must specify a positive number for the length.", new object[0]), new object[0]);
					}
					// The end index is clamped to the text length before StringUtil2.C is called.
					result = StringUtil2.C(text, num, System.Math.Min(text.Length, num + num2));
				}
			}
			return result;
		}
	}
}
