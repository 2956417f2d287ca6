/*
 * Builds a time string from hour, minute, second, fraction and precision arguments. Each argument
 * is converted in turn, and a conversion failure raises an error naming that part. Hour, minute,
 * second and precision are then range-checked, while the fraction is not. The result is
 * hour:minute:second without zero padding, followed by a point and the fraction's digits fitted to
 * the precision.
 */
using System;

namespace QueryEngine
{
	internal class TimeFromPartsFunction : FunctionBase
	{
		public TimeFromPartsFunction() : base("TIMEFROMPARTS", 16, 5, 5)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			int num;
			try
			{
				num = FunctionBase.ValueCast.lP(d[0], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
			}
			int num2;
			try
			{
				num2 = FunctionBase.ValueCast.lP(d[1], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
			}
			int num3;
			try
			{
				num3 = FunctionBase.ValueCast.lP(d[2], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Seconds is not a valid value.", new object[0]), new object[0]);
			}
			int num4;
			try
			{
				num4 = FunctionBase.ValueCast.lP(d[3], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Fraction is not valid.", new object[0]), new object[0]);
			}
			int num5;
			try
			{
				num5 = FunctionBase.ValueCast.lP(d[4], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Precision parameter is not valid.", new object[0]), new object[0]);
			}
			// The checks run only after all five conversions succeed, so a bad later argument is
			// reported before an out-of-range hour.
			if (num < 0 || num > 23)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Value of hour does not fall into the valid range.", new object[0]), new object[0]);
			}
			if (num2 < 0 || num2 > 59)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Value of minute does not fall into the valid range.", new object[0]), new object[0]);
			}
			if (num3 < 0 || num3 > 59)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Value of seconds does not fall into the valid range.", new object[0]), new object[0]);
			}
			if (num5 < 0 || num5 > 7)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Value of precision does not fall into the valid range.", new object[0]), new object[0]);
			}
			// Parts are written without leading zeros, so hour 9, minute 5 and second 3 give
			// 9:5:3.
			string text = string.Concat(new object[]
			{
				num,
				":",
				num2,
				":",
				num3
			});
			string text2 = string.Concat(num4);
			// The fraction's digits are fitted to the precision: 5 at precision 3 is padded to
			// 500, 12345 at precision 2 is cut to 12, and precision 0 leaves no decimal point.
			if (num5 > text2.Length)
			{
				int num6 = num5 - text2.Length;
				while (num6-- > 0)
				{
					text2 += "0";
				}
			}
			else if (num5 <= 0)
			{
				text2 = "";
			}
			else
			{
				text2 = text2.Substring(0, num5);
			}
			if (text2.Length > 0)
			{
				text = text + "." + text2;
			}
			return text;
		}
	}
}
