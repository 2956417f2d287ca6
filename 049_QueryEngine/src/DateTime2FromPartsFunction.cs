/*
 * Builds a date and time from eight arguments: year through second, then a fraction and its
 * precision. Each argument is converted on its own, so a conversion failure is rethrown with a
 * message naming that part. The fraction is then reshaped by the precision and added as
 * milliseconds to the whole-second value.
 */
using System;

namespace QueryEngine
{
	internal class DateTime2FromPartsFunction : FunctionBase
	{
		public DateTime2FromPartsFunction() : base("DATETIME2FROMPARTS", 6, 8, 8)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			int year, month, day, hour, minute, second, fraction, precision;
			try
			{
				// Conversions run in argument order, so only the first bad argument is reported.
				year = ValueCast.ToInt(args[0], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
			}
			try
			{
				month = ValueCast.ToInt(args[1], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
			}
			try
			{
				day = ValueCast.ToInt(args[2], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
			}
			try
			{
				hour = ValueCast.ToInt(args[3], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
			}
			try
			{
				minute = ValueCast.ToInt(args[4], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
			}
			try
			{
				second = ValueCast.ToInt(args[5], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Seconds is not a valid value.", new object[0]), new object[0]);
			}
			try
			{
				fraction = ValueCast.ToInt(args[6], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Fraction is not valid.", new object[0]), new object[0]);
			}
			try
			{
				precision = ValueCast.ToInt(args[7], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Precision parameter is not valid.", new object[0]), new object[0]);
			}
			DateTimeValue result = new DateTimeValue(year, month, day, hour, minute, second);
			// A precision larger than the digit count left-pads with zeros, a smaller positive
			// precision keeps the leading digits, and a precision of zero or below drops the
			// fraction.
			string fractionText = fraction.ToString();
			// Fraction 5 with precision 3 becomes "005", which is 5 ms; with precision 1 it stays
			// "5", is read as "500" and gives 500 ms; 1234567 with precision 7 gives 123 ms.
			if (precision > fractionText.Length)
			{
				fractionText = fractionText.PadLeft(precision, '0');
			}
			else if (precision > 0)
			{
				fractionText = StringUtil2.Substring(fractionText, 0, precision);
			}
			else
			{
				fractionText = "";
			}
			// Stays 0 if the three-character prefix fails to convert, so a bad fraction adds
			// nothing.
			long fractionValue = 0L;
			try
			{
				// The first three digits of the fraction are its milliseconds.
				fractionValue = ValueCast.ToInt((fractionText + "000").Substring(0, 3), 0);
			}
			catch (Exception)
			{
			}
			// Only millisecond resolution is added, so digits after the third never reach the
			// result.
			result.AddMilliseconds(fractionValue);
			return result;
		}
	}
}
