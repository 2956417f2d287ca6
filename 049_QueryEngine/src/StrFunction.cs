/*
 * Formats a number as text with an optional total length, 10 by default, and an optional decimal
 * count capped at 16. A minus sign uses one position of the length. When the integer digits don't
 * fit, the result is asterisks. Decimals are added only while the point and at least one digit
 * still fit, no padding is applied, and a length of 0 yields null.
 */
using System;

namespace QueryEngine
{
	internal class StrFunction : FunctionBase
	{
		public StrFunction() : base("STR", 16, 1, 3)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			double num = 0.0;
			L(d);
			try
			{
				num = FunctionBase.ValueCast.lm(d[0], 0d);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("You must provide a number to convert.", new object[0]), new object[0]);
			}
			int num2 = 10;
			if (d.Length > 1)
			{
				num2 = FunctionBase.ValueCast.lP(d[1], 0);
				if (num2 < 0)
				{
					throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("You must specify a positive number for the length.", new object[0]), new object[0]);
				}
			}
			object result;
			if (num2 == 0)
			{
				result = null;
			}
			else
			{
				// -1 marks that no decimal count was given, which prints the integer part only.
				int num3 = -1;
				if (d.Length > 2)
				{
					num3 = FunctionBase.ValueCast.lP(d[2], 0);
					if (num3 < 0)
					{
						throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("You must provide a positive number for the decimal parameter.", new object[0]), new object[0]);
					}
					if (num3 > 16)
					{
						num3 = 16;
					}
				}
				string text = "";
				if (num < 0.0)
				{
					text = "-";
					num = System.Math.Abs(num);
					num2--;
				}
				// A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
				// the length leaves less room) carries into the integer part; with no or zero decimals, a
				// fraction of .5 or more does. Only the fraction is rounded: Math.Round on the whole
				// number misrounds values such as 123.45 at one place.
				int num7 = System.Math.Min(num3, num2 - ToText(ToLong(System.Math.Floor(num))).Length - 1);
				if (num3 <= 0 ? num % 1.0 >= 0.5 : num7 > 0 && RoundTo(System.Math.Min(num7, 15), num % 1.0) >= 1.0)
				{
					num = System.Math.Floor(num) + 1.0;
				}
				long num4 = ToLong(System.Math.Floor(num));
				string text2 = "";
				// The asterisk count is the length left after the sign, so -1234 at length 4
				// becomes three asterisks.
				if (ToText(num4).Length > num2)
				{
					while (num2-- > 0)
					{
						text2 += "*";
					}
					result = text2;
				}
				else
				{
					text2 = ToText(num4);
					num2 -= text2.Length;
					if (num3 <= 0)
					{
						result = text + text2;
					}
					else if (num2 <= 1)
					{
						result = text + text2;
					}
					else
					{
						num2--;
						text2 += ".";
						double num5 = num % 1.0;
						int num6 = System.Math.Min(num2, num3);
						num5 = RoundTo(num6, num5);
						// Adding 1 before scaling keeps leading zeros: a fraction of .05 at two
						// places gives 105, and dropping the first character leaves 05.
						result = text + text2 + ToText(ToLong(System.Math.Round((num5 + 1.0) * System.Math.Pow(10.0, (double)num6)))).Substring(1, num6);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Casting truncates toward zero; every caller passes a non-negative floor, so this matches
		/// the floor.
		/// </summary>
		private static long ToLong(double value)
		{
			long result = (long)value;
			return result;
		}

		private static string ToText(long value)
		{
			string result = string.Concat(value);
			return result;
		}

		/// <summary>
		/// Math.Round with a digit count rounds midpoints to even.
		/// </summary>
		private static double RoundTo(int digits, double value)
		{
			double result = System.Math.Round(value, digits);
			return result;
		}
	}
}
