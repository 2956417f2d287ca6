/*
 * Replaces part of the first argument's text with the fourth argument. The second argument is a
 * 1-based start and the third is how many characters to remove.
 */
using System;

namespace QueryEngine
{
	internal class StuffFunction : FunctionBase
	{
		public StuffFunction() : base("STUFF", 16, 4, 4)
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
				string text2 = FunctionBase.ValueCast.ll(d[3], null);
				int num;
				try
				{
					num = FunctionBase.ValueCast.lP(d[1], 0) - 1;
				}
				catch (Exception)
				{
					throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("You must specify an integer for the start position.", new object[0]), new object[0]);
				}
				int num2;
				try
				{
					num2 = FunctionBase.ValueCast.lP(d[2], 0);
				}
				catch (Exception)
				{
					throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("You must specify an integer for the length.", new object[0]), new object[0]);
				}
				// The start must fall inside the text and the length must not be negative;
				// otherwise the result is null, so a start past the end does not append.
				if (num < 0 || num >= text.Length || num2 < 0)
				{
					result = null;
				}
				else
				{
					// A length running past the end is clamped, so start 2 and length 10 on
					// "abcdef" with "X" gives "aX".
					result = text.Substring(0, num) + text2 + text.Substring(System.Math.Min(text.Length, num + num2));
				}
			}
			return result;
		}
	}
}
