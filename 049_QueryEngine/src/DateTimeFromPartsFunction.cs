/*
 * Builds a date and time from seven integer arguments, year through millisecond, and passes them
 * straight to the DateTimeValue constructor. Each argument is converted in its own try block, so a
 * failure is rethrown with a message naming the part that failed.
 */
using System;

namespace QueryEngine
{
	internal class DateTimeFromPartsFunction : FunctionBase
	{
		public DateTimeFromPartsFunction() : base("DATETIMEFROMPARTS", 6, 7, 7)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			// Unlike DATETIME2FROMPARTS, milliseconds arrive directly as the seventh argument,
			// with no fraction or precision to reshape.
			int year, month, day, hour, minute, second, millisecond;
			try
			{
				// Conversions run in argument order, so when several arguments are bad only the
				// first is reported.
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
				millisecond = ValueCast.ToInt(args[6], 0);
			}
			catch (Exception)
			{
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Milliseconds are not a valid value.", new object[0]), new object[0]);
			}
			// No range check happens here; values such as month 13 go to the DateTimeValue
			// constructor as they are.
			return new DateTimeValue(year, month, day, hour, minute, second, millisecond);
		}
	}
}
