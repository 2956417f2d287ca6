/*
 * Truncates a number toward zero at a given count of decimal places, or at tens, hundreds and so
 * on when the count is negative. The value is first turned into a decimal from a decimal, string,
 * double, float, long, int or short; any other type raises an error.
 */
using System;

namespace QueryEngine
{
	internal class TruncFunction : FunctionBase
	{
		public TruncFunction() : base("TRUNC", 7, 1, 2)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (this.g(d[0]))
			{
				return null;
			}
			int num = 0;
			if (d.Length > 1)
			{
				num = FunctionBase.ValueCast.lP(d[1], 0);
			}
			decimal num2;
			if (d[0] is decimal)
			{
				num2 = (decimal)d[0];
			}
			else if (d[0] is string)
			{
				// An unparseable string leaves num2 at zero, which the zero check then returns.
				decimal.TryParse((string)d[0], out num2);
			}
			else if (d[0] is double)
			{
				num2 = new decimal((double)d[0]);
			}
			else if (d[0] is float)
			{
				num2 = new decimal((double)(float)d[0]);
			}
			else if (d[0] is long)
			{
				num2 = new decimal((double)(long)d[0]);
			}
			else if (d[0] is int)
			{
				num2 = new decimal((double)(int)d[0]);
			}
			else
			{
				if (!(d[0] is short))
				{
					throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
				}
				num2 = new decimal((double)(short)d[0]);
			}
			if (num2 == new decimal(0))
			{
				return num2;
			}
			if (num == 0)
			{
				return decimal.Truncate(num2);
			}
			decimal d2 = decimal.Truncate(num2);
			decimal d3 = num2 - d2;
			// Positive places cut the fraction: 3.14159 at 2 gives 0.14 added to 3, so 3.14.
			// Negative places clear the fraction and cut the integer: 1234.5 at -2 gives 1200.
			if (num > 0)
			{
				int num3 = (int)System.Math.Pow(10.0, (double)num);
				d3 = decimal.Truncate(d3 * num3) / num3;
			}
			else if (num < 0)
			{
				d3 = new decimal(0);
				int num3 = (int)System.Math.Pow(10.0, (double)(-(double)num));
				d2 = decimal.Truncate(d2 / num3) * num3;
			}
			return d2 + d3;
		}
	}
}
