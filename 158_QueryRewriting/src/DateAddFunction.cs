/*
 * Adds a signed amount of a named date part to a date or time argument and returns the shifted
 * value. Invoke first checks the amount and date arguments, then lowercases the date-part text and
 * resolves it through the static alias table. It then branches on the runtime type of the third
 * argument: a TimeValue takes the time-only path, and anything else is converted by
 * GetOrConvertNode into a DateTimeParameterValue. Each path switches on the resolved DatePart and
 * calls one method per unit, and any part a path cannot handle throws. GetArgumentTypes and
 * GetArgumentCount return static data and an argument-dependent number to callers of this function
 * object.
 */
using System;
namespace QueryRewriting
{
    ///<remarks>
    ///https://docs.microsoft.com/pt-br/sql/t-sql/functions/dateadd-transact-sql?view=sql-server-ver15
    /// </remarks>
	internal class DateAddFunction : ScalarFunctionBase
	{
		/// <summary>
		/// This array is shared by every instance and filled once in the static constructor.
		/// GetArgumentTypes returns this same array rather than a copy, so writing into it changes
		/// it for all callers.
		/// </summary>
		private static int[] argumentTypes;

		/// <summary>
		/// Maps lowercased alias strings to DatePart values. It is filled only in the static
		/// constructor and read by Invoke through ContainsKey and t.
		/// </summary>
		private static LookupTable<string, DatePart> dateParts;

		public DateAddFunction() : base("DATEADD", 6, 3, 3)
		{
		}

		public override int[] GetArgumentTypes()
		{
			int[] types = DateAddFunction.argumentTypes;
			return types;
		}

		/// <summary>
		/// Returns 17 only when there are at least three arguments and the third is a TimeValue. A
		/// null array, fewer than three arguments, or any other third argument give 6.
		/// </summary>
		public override int GetArgumentCount(object[] args)
		{
			bool flag = args == null || args.Length < 3 || !(args[2] is TimeValue);
			int result;
			if (flag)
			{
				result = 6;
			}
			else
			{
				result = 17;
			}
			return result;
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			ValidateArgumentCount(args);
			object dateArg = args[2];
			// When IsValidArgument is true for the amount or the date, the result is null and the
			// date-part argument is never examined, so date-part errors cannot be raised in that
			// case.
			bool flag = this.IsValidArgument(args[1]) || this.IsValidArgument(dateArg);
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// The date part is treated differently from the other two arguments: the same
				// IsValidArgument result that makes them return null makes this argument throw.
				bool flag2 = this.IsValidArgument(args[0]);
				if (flag2)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': The first parameter is invalid, please make sure the first parameter is quoted.", new object[]
					{
						this.GetName()
					});
				}
				// The amount is kept as a long. The (int) casts below keep only its low 32 bits
				// unless overflow checking is enabled, while Second and Millisecond on the date
				// path receive the full long.
				long amount = ScalarFunctionBase.ValueConverter.pg(args[1], 0L);
				string text = ScalarFunctionBase.ValueConverter.pn(args[0], "").ToLower();
				// Starting from DatePart.None means that an alias missing from the table reaches
				// the default branch of either switch, which throws with the lowercased text.
				DatePart part = DatePart.None;
				bool flag3 = DateAddFunction.dateParts.ContainsKey(text);
				if (flag3)
				{
					part = DateAddFunction.dateParts.t(text);
				}
				// The test uses the argument exactly as received, so only an actual TimeValue
				// instance takes this path; strings and every other value go to GetOrConvertNode.
				bool flag4 = dateArg is TimeValue;
				if (flag4)
				{
					TimeValue time = ((TimeValue)dateArg).KI();
					// For a TimeValue only Hour, Minute, Second and Millisecond are handled. Year,
					// Quarter, Month, the day parts and Week reach the default branch and throw
					// the invalid date part error, even though their aliases are in the table.
					switch (part)
					{
					case DatePart.Hour:
						time.nJ((int)amount);
						break;
					case DatePart.Minute:
						time.nf((int)amount);
						break;
					case DatePart.Second:
						time.nS((int)amount);
						break;
					case DatePart.Millisecond:
						time.nm((int)amount);
						break;
					case DatePart.Microsecond:
						throw FunctionErrors.CreateException("Function", "Function '{0}': Microsecond is not yet supported.", new object[]
						{
							this.GetName()
						});
					case DatePart.Nanosecond:
						throw FunctionErrors.CreateException("Function", "Function '{0}': Nanosecond is not yet supported.", new object[]
						{
							this.GetName()
						});
					default:
						throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid date part string [{1}],", new object[]
						{
							this.GetName(),
							text
						});
					}
					result = time;
				}
				else
				{
					// A new DateTimeParameterValue is created and passed as the last argument of
					// GetOrConvertNode on every call.
					DateTimeParameterValue date = this.GetOrConvertNode(context, dateArg, new DateTimeParameterValue());
					switch (part)
					{
					case DatePart.Year:
						date.NN((int)amount);
						break;
					case DatePart.Quarter:
						// A quarter goes through the same W call as Month, multiplied by three;
						// for example, an amount of 2 becomes W(6).
						date.W((int)amount * 3);
						break;
					case DatePart.Month:
						date.W((int)amount);
						break;
					case DatePart.DayOfYear:
					case DatePart.Day:
					case DatePart.Weekday:
						// DayOfYear, Day and Weekday all shift by whole days through L, so "dy",
						// "d" and "dw" behave the same here.
						date.L((int)amount);
						break;
					case DatePart.Week:
						// Weeks are converted to days before calling L; for example, an amount of
						// -3 becomes L(-21).
						date.L(7 * (int)amount);
						break;
					case DatePart.Hour:
						date.u((int)amount);
						break;
					case DatePart.Minute:
						date.E((int)amount);
						break;
					case DatePart.Second:
						date.x(amount);
						break;
					case DatePart.Millisecond:
						date.s(amount);
						break;
					case DatePart.Microsecond:
						throw FunctionErrors.CreateException("Function", "Function '{0}': Microsecond is not yet supported.", new object[]
						{
							this.GetName()
						});
					case DatePart.Nanosecond:
						throw FunctionErrors.CreateException("Function", "Function '{0}': Nanosecond is not yet supported.", new object[]
						{
							this.GetName()
						});
					default:
						throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid date part string [{1}],", new object[]
						{
							this.GetName(),
							text
						});
					}
					result = date;
				}
			}
			return result;
		}

		/// <summary>
		/// Runs once, before the class is first used. Every key is lowercase because Invoke
		/// lowercases the date-part text before calling ContainsKey.
		/// </summary>
		static DateAddFunction()
		{
			DateAddFunction.argumentTypes = new int[]{
				-99,
				-99,
				6
			};
			DateAddFunction.dateParts = new LookupTable<string, DatePart>();
			DateAddFunction.dateParts.j("year", DatePart.Year);
			DateAddFunction.dateParts.j("yy", DatePart.Year);
			DateAddFunction.dateParts.j("yyyy", DatePart.Year);
			DateAddFunction.dateParts.j("quarter", DatePart.Quarter);
			DateAddFunction.dateParts.j("qq", DatePart.Quarter);
			DateAddFunction.dateParts.j("q", DatePart.Quarter);
			DateAddFunction.dateParts.j("month", DatePart.Month);
			DateAddFunction.dateParts.j("mm", DatePart.Month);
			DateAddFunction.dateParts.j("m", DatePart.Month);
			DateAddFunction.dateParts.j("dayofyear", DatePart.DayOfYear);
			DateAddFunction.dateParts.j("dy", DatePart.DayOfYear);
			// "y" maps to DayOfYear, not Year; likewise "m" maps to Month and "n" to Minute.
			// Changing these entries changes which unit the short aliases select.
			DateAddFunction.dateParts.j("y", DatePart.DayOfYear);
			DateAddFunction.dateParts.j("day", DatePart.Day);
			DateAddFunction.dateParts.j("dd", DatePart.Day);
			DateAddFunction.dateParts.j("d", DatePart.Day);
			DateAddFunction.dateParts.j("week", DatePart.Week);
			DateAddFunction.dateParts.j("wk", DatePart.Week);
			DateAddFunction.dateParts.j("ww", DatePart.Week);
			DateAddFunction.dateParts.j("weekday", DatePart.Weekday);
			DateAddFunction.dateParts.j("dw", DatePart.Weekday);
			DateAddFunction.dateParts.j("hour", DatePart.Hour);
			DateAddFunction.dateParts.j("hh", DatePart.Hour);
			DateAddFunction.dateParts.j("minute", DatePart.Minute);
			DateAddFunction.dateParts.j("mi", DatePart.Minute);
			DateAddFunction.dateParts.j("n", DatePart.Minute);
			DateAddFunction.dateParts.j("second", DatePart.Second);
			DateAddFunction.dateParts.j("ss", DatePart.Second);
			DateAddFunction.dateParts.j("s", DatePart.Second);
			DateAddFunction.dateParts.j("millisecond", DatePart.Millisecond);
			DateAddFunction.dateParts.j("ms", DatePart.Millisecond);
			DateAddFunction.dateParts.j("microsecond", DatePart.Microsecond);
			DateAddFunction.dateParts.j("mcs", DatePart.Microsecond);
			DateAddFunction.dateParts.j("nanosecond", DatePart.Nanosecond);
			DateAddFunction.dateParts.j("ns", DatePart.Nanosecond);
		}
	}
}
