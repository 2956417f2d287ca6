/*
 * Turns parsed function calls and operations into SQL text by consulting name-keyed tables that
 * the static constructor fills once. Each uppercased function name is looked up first in
 * `functions`, then in `escapeFunctions`, for a translator object. Failing that, it is looked up
 * in `functionNames`, then in `escapeFunctionNames`, for a plain rename. eQG, which G attaches to
 * each non-raw formatter, tries these steps in that order and only then falls back to the base
 * formatting plus an optional suffix. Every translator returns null when the argument count does
 * not fit, and callers treat that null as "not handled".
 */
using System;
using fpp295R;

namespace fpp230T
{
	internal class eQo
	{
		/// <summary>
		/// Each call builds a new formatter with translation enabled, so every translation gets its
		/// own formatter rather than a shared one.
		/// </summary>
		private static puW DefaultFormatter()
		{
			puW formatter = G(false);
			return formatter;
		}

		/// <summary>
		/// When raw is false, the eQG hook wraps this same formatter, so arguments formatted
		/// through it during translation are translated recursively as well; raw true gives plain
		/// formatting with only h's settings applied.
		/// </summary>
		public static puW G(bool raw)
		{
			puW formatter = puW.k(new eQh());
			if (!raw)
			{
				formatter.R(new eQG(formatter));
			}
			formatter.Gk(h.R());
			return formatter;
		}

		public static string X(pWz function)
		{
			// A null argument list gives null at once, before any table lookup.
			if (function.w() == null)
			{
				return null;
			}
			// `functions` is consulted before `escapeFunctions`, so a name registered in both,
			// such as CURDATE's CurrentDateFunction under CURRENT_DATE, resolves through
			// `functions` first.
			eQp translator = functions.A(((pWG)function).w().ToUpper());
			if (translator == null)
			{
				translator = escapeFunctions.A(((pWG)function).w().ToUpper());
			}
			if (translator == null)
			{
				return null;
			}
			// A translator that rejects the argument count returns null, and the `?.` turns that
			// into a null result, so the caller falls back to other formatting.
			eeD builder = translator.bK(new eeD(), DefaultFormatter(), function.w(), ((pWG)function).w());
			return builder?.ToString();
		}

		/// <summary>
		/// Used for binary operations: the operator's name becomes the lookup key and its two
		/// operands become the argument list, in the order E() then y().
		/// </summary>
		public static string R(pLz operation)
		{
			if (operation == null)
			{
				return null;
			}
			// Unlike X and c, this key is not uppercased, so it only matches a table entry spelled
			// exactly the same way.
			string name = operation.k().ToString();
			eQp translator = functions.A(name);
			if (translator == null)
			{
				translator = escapeFunctions.A(name);
			}
			if (translator == null)
			{
				return null;
			}
			puJ<pWp> arguments = new puJ<pWp>();
			arguments.Add(operation.E());
			arguments.Add(operation.y());
			eeD builder = translator.bK(new eeD(), DefaultFormatter(), arguments, name);
			return builder?.ToString();
		}

		public static string c(pWz function)
		{
			// Gives the renamed call with its arguments unchanged, e.g. STDEV(x) becomes
			// STDDEV_SAMP(x) and IFNULL(a,b) becomes COALESCE(a,b).
			string name = functionNames.A(((pWG)function).w().ToUpper());
			if (name == null)
			{
				name = escapeFunctionNames.A(((pWG)function).w().ToUpper());
			}
			if (name == null)
			{
				return null;
			}
			// With zero arguments the loop body never runs, so the null formatter is never used
			// and the result is just the new name with empty parentheses, e.g. RANDOM().
			puW formatter = ((function.w().B() > 0) ? DefaultFormatter() : null);
			eeD builder = new eeD(name).CS('(');
			bool separate = false;
			puz<pWp> arguments = function.w().s();
			try
			{
				while (arguments.MoveNext())
				{
					pWp argument = arguments.Current;
					if (separate)
					{
						builder.CS(',');
					}
					builder.CS(formatter.Gj(argument));
					separate = true;
				}
			}
			finally
			{
				// The enumerator is disposed even when formatting an argument throws.
				if (arguments != null)
				{
					((IDisposable)arguments).Dispose();
				}
			}
			builder.CS(')');
			return builder.ToString();
		}

		/// <summary>
		/// When a suffix is registered, the base-formatted call is wrapped in parentheses before
		/// the suffix is appended; otherwise the text is returned unchanged.
		/// </summary>
		public static string L(pWz function, string formatted)
		{
			string suffix = functionSuffixes.A(((pWG)function).w().ToUpper());
			if (suffix == null)
			{
				return formatted;
			}
			eeD builder = new eeD("(").CS(formatted).CS(")").CS(suffix);
			return builder.ToString();
		}

		/// <summary>
		/// Produces EXTRACT('part' FROM value::timestamp); the cast is appended directly after the
		/// value text, e.g. part "year" and value "d" give EXTRACT('year' FROM d::timestamp).
		/// </summary>
		private static eeD Extract(eeD builder, string part, string value)
		{
			return builder.CS("EXTRACT('").CS(part).CS("' FROM ")
				.CS(value)
				.CS("::timestamp)");
		}

		/// <summary>
		/// Takes the day field of the end-minus-start difference, so with start "s" and end "e"
		/// this appends EXTRACT('day' FROM e-s::timestamp).
		/// </summary>
		private static eeD DayDiff(eeD builder, string start, string end)
		{
			return Extract(builder, "day", new eeD(end).CS("-")
				.CS(start)
				.ToString());
		}

		/// <summary>
		/// Subtracts the calendar years, (EXTRACT('year' FROM e::timestamp)-EXTRACT('year' FROM
		/// s::timestamp)), so two dates one day apart across a new year count as 1.
		/// </summary>
		private static eeD YearDiff(eeD builder, string start, string end)
		{
			return Extract(builder.CS("("), "year", end).CS("-")
				.CS(Extract(new eeD(), "year", start))
				.CS(")");
		}

		/// <summary>
		/// Appends "(", the day difference, "*24+", then the hour field of the same difference,
		/// then ")"; MinuteDiff and SecondDiff nest this the same way with *60, so each unit is
		/// built from the one above it.
		/// </summary>
		private static eeD HourDiff(eeD builder, string start, string end)
		{
			DayDiff(builder.CS("("), start, end).CS("*24+");
			builder.CS(Extract(new eeD(), "hour", new eeD(end).CS("-").CS(start)
				.ToString()));
			return builder.CS(")");
		}

		private static eeD MinuteDiff(eeD builder, string start, string end)
		{
			HourDiff(builder.CS("("), start, end).CS("*60+");
			builder.CS(Extract(new eeD(), "minute", new eeD(end).CS("-").CS(start)
				.ToString()));
			return builder.CS(")");
		}

		private static eeD SecondDiff(eeD builder, string start, string end)
		{
			MinuteDiff(builder.CS("("), start, end).CS("*60+");
			builder.CS(Extract(new eeD(), "second", new eeD(end).CS("-").CS(start)
				.ToString()));
			return builder.CS(")");
		}

		/// <summary>
		/// The millisecond field of an interval includes the seconds as well, so it is added to
		/// the minutes times 60000. The caller casts the result to int8 because int4 can overflow.
		/// </summary>
		private static eeD MillisecondDiff(eeD builder, string start, string end)
		{
			MinuteDiff(builder.CS("("), start, end).CS("*60000+");
			builder.CS(Extract(new eeD(), "millisecond", new eeD(end).CS("-").CS(start)
				.ToString()));
			return builder.CS(")");
		}

		/// <summary>
		/// The three pun settings differ only in the quoting pattern of the first format string,
		/// the prefix of the second and the last flag.
		/// </summary>
		public static pun v = new pun("\"{0}\"", "@{0}", true, false, true, false, false);

		/// <summary>
		/// h is the one G applies to every formatter built here.
		/// </summary>
		public static pun h = new pun("\"{0}\"", "${0}", true, false, true, false, false);

		public static pun edo = new pun("{0}", "${0}", true, false, true, false, true);

		/// <summary>
		/// Uppercased source function name to the translator object that writes its SQL; checked
		/// before escapeFunctions.
		/// </summary>
		private static GKL<string, eQp> functions = new GKL<string, eQp>();

		/// <summary>
		/// Uppercased source function name to the SQL name used by c, which keeps the arguments as
		/// they are.
		/// </summary>
		private static GKL<string, string> functionNames = new GKL<string, string>();

		/// <summary>
		/// Read only by L, which appends the suffix after the parenthesised formatted call.
		/// </summary>
		private static GKL<string, string> functionSuffixes = new GKL<string, string>();

		private static GKL<string, eQp> escapeFunctions = new GKL<string, eQp>();

		private static GKL<string, string> escapeFunctionNames = new GKL<string, string>();

		/// <summary>
		/// Runs once, before any static member is used, so every lookup sees the complete tables.
		/// </summary>
		static eQo()
		{
			functions.ug("CAST", new CastFunction());
			functions.ug("CONTAINS", new ContainsFunction());
			functions.ug("STARTSWITH", new StartsWithFunction());
			functions.ug("ENDSWITH", new EndsWithFunction());
			functions.ug("LOCATE", new LocateFunction());
			functions.ug("SPLIT", new SplitFunction());
			functions.ug("STRTODATE", new StringToDateFunction());
			functions.ug("SPACE", new SpaceFunction());
			functions.ug("LEN", new LengthFunction());
			functions.ug("CURRENT_DATE", new CurrentDateFunction());
			functions.ug("CURRENT_TIMESTAMP", new CurrentTimestampFunction());
			functions.ug("DATEPART", new ExtractFunction());
			functions.ug("DATE_TRUNC2", new DateTruncFunction());
			functions.ug("MODULUS", new ModulusFunction());
			functions.ug("ROUND", new RoundFunction());
			functions.ug("CONCAT", new ConcatFunction());
			functions.ug("DATEADD", new DateAddFunction());
			// evb.v decides whether DATEDIFF becomes a direct DATEDIFF call or an expression built
			// from EXTRACT arithmetic; TIMESTAMPDIFF below follows the same flag.
			if (evb.v)
			{
				functions.ug("DATEDIFF", new NativeDateDiffFunction());
			}
			else
			{
				functions.ug("DATEDIFF", new DateDiffFunction());
			}
			functionNames.ug("STDEV", "STDDEV_SAMP");
			functionNames.ug("STDEVP", "STDDEV_POP");
			functionNames.ug("VAR", "VAR_SAMP");
			functionNames.ug("VARP", "VAR_POP");
			// Lookups are one step, so LOG10 maps to LOG and does not go on to LN; only a source
			// LOG becomes LN.
			functionNames.ug("LOG10", "LOG");
			functionNames.ug("LOG", "LN");
			functions.ug("SQUARE", new SquareFunction());
			functionNames.ug("COUNT_BIG", "COUNT");
			// Matches LocateFunction, which writes SUBSTR when evb.v is off and SUBSTRING when it
			// is on.
			if (!evb.v)
			{
				functionNames.ug("SUBSTRING", "SUBSTR");
			}
			if (evb.v)
			{
				escapeFunctions.ug("INSERT", new InsertSubstringFunction());
				escapeFunctions.ug("CURTIME", new CurrentTimeFunction());
				// NOW is registered only in this branch; otherwise it has neither a translator nor
				// a rename and is formatted by the base formatter.
				escapeFunctions.ug("NOW", new CurrentTimestampFunction());
				escapeFunctions.ug("TIMESTAMPDIFF", new NativeDateDiffFunction());
			}
			else
			{
				escapeFunctions.ug("INSERT", new InsertSubstrFunction());
				escapeFunctions.ug("CURTIME", new CurrentTimeCastFunction());
				escapeFunctions.ug("TIMESTAMPDIFF", new DateDiffFunction());
			}
			escapeFunctions.ug("CURDATE", new CurrentDateFunction());
			escapeFunctions.ug("USER", new CurrentUserFunction());
			escapeFunctions.ug("EXTRACT", new ExtractFunction());
			escapeFunctions.ug("DAYNAME", new DayNameFunction());
			escapeFunctions.ug("MONTHNAME", new MonthNameFunction());
			escapeFunctions.ug("DAYOFMONTH", new DayOfMonthFunction());
			escapeFunctions.ug("DAYOFWEEK", new DayOfWeekFunction());
			escapeFunctions.ug("DAYOFYEAR", new DayOfYearFunction());
			escapeFunctions.ug("MONTH", new MonthFunction());
			escapeFunctions.ug("YEAR", new YearFunction());
			escapeFunctions.ug("QUARTER", new QuarterFunction());
			escapeFunctions.ug("WEEK", new WeekFunction());
			escapeFunctions.ug("HOUR", new HourFunction());
			escapeFunctions.ug("MINUTE", new MinuteFunction());
			escapeFunctions.ug("SECOND", new SecondFunction());
			escapeFunctions.ug("TIMESTAMPADD", new DateAddFunction());
			escapeFunctions.ug("DEGREES", new DegreesFunction());
			escapeFunctions.ug("RADIANS", new RadiansFunction());
			escapeFunctionNames.ug("CHAR", "CHR");
			escapeFunctionNames.ug("LCASE", "LOWER");
			escapeFunctionNames.ug("UCASE", "UPPER");
			escapeFunctionNames.ug("RAND", "RANDOM");
			escapeFunctionNames.ug("TRUNCATE", "TRUNC");
			escapeFunctionNames.ug("DATABASE", "CURRENT_DATABASE");
			escapeFunctionNames.ug("IFNULL", "COALESCE");
		}

		private sealed class CastFunction : eQp
		{
			/// <summary>
			/// Target names carry a leading space because they are appended right after " AS".
			/// </summary>
			private static GKL<string, string> typeNames = new GKL<string, string>();

			static CastFunction()
			{
				typeNames.ug("DOUBLE", " DOUBLE PRECISION");
				typeNames.ug("TINYINT", " BIT");
				typeNames.ug("FLOAT", " REAL");
				typeNames.ug("DATETIME", " TIMESTAMP");
				typeNames.ug("STRING", " VARCHAR");
			}

			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				// The value and type are required; a third and later arguments form the type's
				// size list.
				if (arguments.B() < 2)
				{
					return null;
				}
				builder.CS("CAST(");
				builder.CS(formatter.Gj(arguments.B(0)));
				builder.CS(" AS");
				if (arguments.B(1) is pQR)
				{
					// Unmapped type names are uppercased and emitted as given, e.g. "int" becomes
					// " INT".
					string typeName = arguments.B(1).qW().m("").ToUpper();
					if (typeNames.ContainsKey(typeName))
					{
						builder.CS(typeNames.A(typeName));
					}
					else
					{
						builder.CS(" " + typeName);
					}
				}
				// Arguments from the third on become a parenthesised list, skipping any that are
				// not pQR, e.g. CAST(x, string, 10) gives CAST(x AS VARCHAR(10)).
				if (arguments.B() > 2 && arguments.B(2) is pQR)
				{
					builder.CS("(");
					builder.CS(arguments.B(2).qW().m("").ToUpper());
					for (int index = 3; index < arguments.B(); index++)
					{
						if (arguments.B(index) is pQR)
						{
							builder.CS(",").CS(arguments.B(index).qW().m("").ToUpper());
						}
					}
					builder.CS(")");
				}
				builder.CS(")");
				return builder;
			}
		}

		private sealed class ContainsFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 2)
				{
					return null;
				}
				// The text is the first argument and the search string the second, e.g.
				// CONTAINS(name,'ab') gives CASE WHEN POSITION(('ab') IN (name)) > 0 THEN TRUE
				// ELSE FALSE END.
				string search = formatter.Gj(arguments.B(1));
				string text = formatter.Gj(arguments.B(0));
				builder.CS("CASE WHEN POSITION((").CS(search).CS(") IN (").CS(text)
					.CS(")) > 0 THEN TRUE ELSE FALSE END");
				return builder;
			}
		}

		private sealed class StartsWithFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 2)
				{
					return null;
				}
				string prefix = formatter.Gj(arguments.B(1));
				string text = formatter.Gj(arguments.B(0));
				// Compares the leading characters of the text, as many as the prefix has, with the
				// prefix, e.g. (LEFT((name), LENGTH('ab'))=('ab')).
				builder.CS("(LEFT((").CS(text).CS("), LENGTH(").CS(prefix).CS("))=(").CS(prefix)
					.CS("))");
				return builder;
			}
		}

		private sealed class EndsWithFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 2)
				{
					return null;
				}
				string suffix = formatter.Gj(arguments.B(1));
				string text = formatter.Gj(arguments.B(0));
				builder.CS("(RIGHT((").CS(text).CS("), LENGTH(").CS(suffix).CS("))=(").CS(suffix)
					.CS("))");
				return builder;
			}
		}

		private sealed class LocateFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 2 && arguments.B() != 3)
				{
					return null;
				}
				// The order is the reverse of CONTAINS: the search string comes first and the text
				// second.
				string search = formatter.Gj(arguments.B(0));
				string text = formatter.Gj(arguments.B(1));
				if (arguments.B() == 2)
				{
					builder.CS("POSITION((").CS(search).CS(") IN (").CS(text).CS("))");
				}
				else
				{
					string start = formatter.Gj(arguments.B(2));
					eeD startExpression = new eeD();
					// A start of zero or less is clamped to 1, so the search covers the whole
					// text.
					startExpression.CS("CASE WHEN (").CS(start).CS(")<=0 THEN 1 ELSE (").CS(start).CS(") END");
					eeD position = new eeD();
					position.CS("POSITION(").CS(search).CS(" IN ");
					position.CS(evb.v ? "SUBSTRING((" : "SUBSTR((").CS(text).CS("),").CS(startExpression).CS(")");
					position.CS(")");
					// The position found in the substring is shifted back to the full text, and 0
					// (not found) is kept. For LOCATE('b','abcb',3), the substring from 3 is 'cb',
					// where 'b' is at 2, so the result is 2+3-1 = 4.
					builder.CS("(CASE ").CS(position).CS(" WHEN 0 THEN 0 ELSE ").CS(position);
					builder.CS("+").CS(startExpression).CS("-1 END)");
				}
				// The int4 cast applies to both forms.
				return builder.CS("::int4");
			}
		}

		private sealed class SplitFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 3)
				{
					return null;
				}
				string text = formatter.Gj(arguments.B(0));
				string delimiter = formatter.Gj(arguments.B(1));
				string index = formatter.Gj(arguments.B(2));
				builder.CS("CASE ");
				// An index of 0 gives NULL, a positive index counts parts from the front, and a
				// negative one counts from the end.
				builder.CS("WHEN (").CS(index).CS(") = 0 THEN NULL ");
				builder.CS("WHEN (").CS(index).CS(") > 0 THEN SPLIT_PART(").CS(text).CS(",").CS(delimiter)
					.CS(",").CS(index).CS(") ");
				// For a negative index, the text and delimiter are reversed and part -index is
				// taken, then reversed back. SPLIT('a,b,c', ',', -1) reverses to 'c,b,a', takes
				// part 1, 'c', and reversing restores 'c'.
				builder.CS("ELSE REVERSE(SPLIT_PART(REVERSE(").CS(text).CS("),REVERSE(").CS(delimiter)
					.CS("),-(").CS(index).CS("))) ");
				builder.CS("END");
				return builder;
			}
		}

		private sealed class ConcatFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() < 1)
				{
					return null;
				}
				// Arguments are joined with ||, and a single argument gives just (x).
				builder.CS("(").CS(formatter.Gj(arguments.B(0)));
				for (int index = 1; index < arguments.B(); index++)
				{
					builder.CS(" || ").CS(formatter.Gj(arguments.B(index)));
				}
				return builder.CS(")");
			}
		}

		private sealed class StringToDateFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 1)
				{
					return null;
				}
				// Only the one-argument form is accepted; the value is cast to timestamp without
				// any format pattern.
				builder.CS(formatter.Gj(arguments.B(0))).CS("::timestamp");
				return builder;
			}
		}

		private sealed class SpaceFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 1)
				{
					return null;
				}
				builder.CS("REPEAT(' ',").CS(formatter.Gj(arguments.B(0))).CS(")");
				return builder;
			}
		}

		private sealed class LengthFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 1)
				{
					return null;
				}
				builder.CS("LENGTH(").CS(formatter.Gj(arguments.B(0))).CS(")::int4");
				return builder;
			}
		}

		private sealed class CurrentDateFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				// Any argument makes this return null, so a call with arguments falls back to
				// other formatting; the other niladic translators below follow the same rule.
				if (arguments.B() > 0)
				{
					return null;
				}
				return builder.CS("(CURRENT_DATE::date)");
			}
		}

		private sealed class CurrentTimeCastFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() > 0)
				{
					return null;
				}
				return builder.CS("(CURRENT_TIME::time)");
			}
		}

		private sealed class CurrentTimeFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() > 0)
				{
					return null;
				}
				return builder.CS("CURRENT_TIME");
			}
		}

		private sealed class CurrentTimestampFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() > 0)
				{
					return null;
				}
				return builder.CS("CURRENT_TIMESTAMP");
			}
		}

		private sealed class DateAddFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 3)
				{
					return null;
				}
				// The first argument is parsed by eQe.R into a unit and a multiplier, the second
				// is the amount and the third is the date.
				eQe.yt interval = eQe.R(formatter.Gj(arguments.B(0)));
				string unit = interval.N();
				int multiplier = interval.G();
				string amount = formatter.Gj(arguments.B(1));
				string date = formatter.Gj(arguments.B(2));
				// Builds (date::timestamp+(m*INTERVAL'amount unit')); for multiplier 1, amount 5
				// and unit day this is (d::timestamp+(1*INTERVAL'5 day')).
				builder.CS("(").CS(date).CS("::timestamp+(");
				builder.CS((object)multiplier).CS("*INTERVAL'");
				builder.CS(amount).CS(" ");
				// When evb.v is set, a millisecond unit is written as that many seconds divided by
				// 1000.
				if (evb.v && unit.Equals("ms"))
				{
					builder.CS("second").CS("')/1000");
				}
				else
				{
					builder.CS(unit).CS("')");
				}
				builder.CS(")");
				return builder;
			}
		}

		private sealed class CurrentUserFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() > 0)
				{
					return null;
				}
				return builder.CS("CURRENT_USER");
			}
		}

		private sealed class DayNameFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 1)
				{
					return null;
				}
				// TRIM removes the padding that TO_CHAR's 'day' name format adds;
				// MonthNameFunction does the same with 'month'.
				builder.CS("TRIM(TO_CHAR((").CS(formatter.Gj(arguments.B(0))).CS(")::timestamp,'day'))");
				return builder;
			}
		}

		private sealed class MonthNameFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 1)
				{
					return null;
				}
				builder.CS("TRIM(TO_CHAR((").CS(formatter.Gj(arguments.B(0))).CS(")::timestamp,'month'))");
				return builder;
			}
		}

		/// <summary>
		/// Writes (EXTRACT('unit' FROM value::timestamp))::int; each subclass only chooses the
		/// unit.
		/// </summary>
		private class DatePartFunction : eQp
		{
			private string unit;

			public DatePartFunction(string unit)
			{
				this.unit = unit;
			}

			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 1)
				{
					return null;
				}
				string value = formatter.Gj(arguments.B(0));
				Extract(builder.CS("("), unit, value).CS(")::int");
				return builder;
			}
		}

		private sealed class DayOfMonthFunction : DatePartFunction
		{
			public DayOfMonthFunction() : base("day")
			{
			}
		}

		private sealed class DayOfWeekFunction : DatePartFunction
		{
			public DayOfWeekFunction() : base("dow")
			{
			}

			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				// The count is checked here as well because the base result is chained with .CS,
				// and the base returns null on a bad count.
				if (arguments.B() != 1)
				{
					return null;
				}
				// EXTRACT's dow counts Sunday as 0, so adding 1 gives 1 to 7, e.g. Sunday gives
				// (0+1) = 1.
				base.bK(builder.CS("("), formatter, arguments, name).CS("+1)");
				return builder;
			}
		}

		private sealed class DayOfYearFunction : DatePartFunction
		{
			public DayOfYearFunction() : base("doy")
			{
			}
		}

		private sealed class MonthFunction : DatePartFunction
		{
			public MonthFunction() : base("month")
			{
			}
		}

		private sealed class QuarterFunction : DatePartFunction
		{
			public QuarterFunction() : base("quarter")
			{
			}
		}

		private sealed class YearFunction : DatePartFunction
		{
			public YearFunction() : base("year")
			{
			}
		}

		private sealed class WeekFunction : DatePartFunction
		{
			public WeekFunction() : base("week")
			{
			}
		}

		private sealed class HourFunction : DatePartFunction
		{
			public HourFunction() : base("hour")
			{
			}
		}

		private sealed class MinuteFunction : DatePartFunction
		{
			public MinuteFunction() : base("minute")
			{
			}
		}

		private sealed class SecondFunction : DatePartFunction
		{
			public SecondFunction() : base("second")
			{
			}
		}

		private sealed class DateDiffFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 3)
				{
					return null;
				}
				eQe.yt interval = eQe.R(formatter.Gj(arguments.B(0)));
				string unit = interval.N();
				// The timestamp cast is appended to both dates once here, so every helper receives
				// already-cast text.
				string start = formatter.Gj(arguments.B(1)) + "::timestamp";
				string end = formatter.Gj(arguments.B(2)) + "::timestamp";
				string cast = "::int4";
				if (unit.Equals("year"))
				{
					YearDiff(builder, start, end);
				}
				else if (unit.Equals("month"))
				{
					// Appends "((", the year difference times 12, plus the month difference, and
					// then either "))" or a division by the multiplier. For 2023-11 to 2024-02
					// this is (2024-2023)*12+(2-11) = 3, and with multiplier 3 the output becomes
					// (((Ey-Sy)*12+(Em-Sm))/3).
					builder.CS("((");
					YearDiff(builder, start, end).CS("*12+(");
					Extract(builder, "month", end).CS("-").CS(Extract(new eeD(), "month", start)).CS(")");
					// Only this branch uses the multiplier; the other units ignore it.
					int multiplier = interval.G();
					if (multiplier > 1)
					{
						builder.CS(")/").CS((object)multiplier).CS(")");
					}
					else
					{
						builder.CS("))");
					}
				}
				else if (unit.Equals("day"))
				{
					DayDiff(builder, start, end);
				}
				else if (unit.Equals("week"))
				{
					// Whole weeks are days divided by 7 and truncated, so 13 days give 1.
					builder.CS("TRUNC(").CS(DayDiff(new eeD(), start, end)).CS("/7)");
				}
				else if (unit.Equals("hour"))
				{
					HourDiff(builder, start, end);
				}
				else if (unit.Equals("minute"))
				{
					MinuteDiff(builder, start, end);
				}
				else if (unit.Equals("second"))
				{
					SecondDiff(builder, start, end);
				}
				else if (unit.Equals("ms"))
				{
					MillisecondDiff(builder, start, end);
					// Millisecond totals are cast to int8; every other unit uses int4.
					cast = "::int8";
				}
				return builder.CS(cast);
			}
		}

		private sealed class NativeDateDiffFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 3)
				{
					return null;
				}
				eQe.yt interval = eQe.R(formatter.Gj(arguments.B(0)));
				string unit = interval.N();
				int multiplier = interval.G();
				string start = formatter.Gj(arguments.B(1));
				string end = formatter.Gj(arguments.B(2));
				// The parenthesis opened here is closed after the division, so the multiplier
				// divides the whole cast DATEDIFF result, e.g. (DATEDIFF('month',s,e)::int4/3).
				if (multiplier > 1)
				{
					builder.CS("(");
				}
				builder.CS("DATEDIFF('").CS(unit).CS("',").CS(start).CS(",").CS(end)
					.CS(unit.Equals("ms") ? ")::int8" : ")::int4");
				if (multiplier > 1)
				{
					builder.CS("/").CS((object)multiplier).CS(")");
				}
				return builder;
			}
		}

		private sealed class ExtractFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 2)
				{
					return null;
				}
				// The part name comes out of eQe.R already quoted, which is why the check below
				// compares against "'dow'" including its quotes.
				string part = eQe.R(formatter.Gj(arguments.B(0))).m();
				string date = formatter.Gj(arguments.B(1));
				builder.CS("(EXTRACT(").CS(part).CS(" FROM ").CS(date).CS("::timestamp)::int4");
				if (part.Equals("'dow'"))
				{
					// As in DayOfWeekFunction, the 0-based day of week is shifted to 1 to 7.
					builder.CS("+1");
				}
				builder.CS(")");
				return builder;
			}
		}

		private sealed class DateTruncFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 2)
				{
					return null;
				}
				// The truncation unit is taken from eQe.R's E(), a different accessor from the m()
				// used by ExtractFunction.
				string part = eQe.R(formatter.Gj(arguments.B(0))).E();
				string date = formatter.Gj(arguments.B(1));
				builder.CS("DATE_TRUNC(").CS(part).CS(",").CS(date).CS("::timestamp)");
				return builder;
			}
		}

		private sealed class ModulusFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 2)
				{
					return null;
				}
				string dividend = formatter.Gj(arguments.B(0));
				string divisor = formatter.Gj(arguments.B(1));
				// ABS makes the result non-negative whatever the signs: MODULUS(-7,3) gives ABS(-7
				// % 3) = ABS(-1) = 1.
				builder.CS("ABS(").CS(dividend).CS(" % ").CS(divisor).CS(")");
				return builder;
			}
		}

		private sealed class RoundFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 3)
				{
					return null;
				}
				string value = formatter.Gj(arguments.B(0));
				string precision = formatter.Gj(arguments.B(1));
				string mode = formatter.Gj(arguments.B(2));
				// A mode matching "0" under yW.MH rounds; any other mode truncates to the same
				// precision.
				if (yW.MH(mode, "0"))
				{
					builder.CS("ROUND(");
				}
				else
				{
					builder.CS("TRUNC(");
				}
				builder.CS(value).CS(",").CS(precision).CS(")");
				return builder;
			}
		}

		private sealed class DegreesFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 1)
				{
					return null;
				}
				// The value is cast to float8 before DEGREES is applied.
				builder.CS("DEGREES((").CS(formatter.Gj(arguments.B(0))).CS(")::float8").CS(")");
				return builder;
			}
		}

		private sealed class SquareFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 1)
				{
					return null;
				}
				builder.CS("POWER(").CS(formatter.Gj(arguments.B(0))).CS(",2)");
				return builder;
			}
		}

		private sealed class RadiansFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 1)
				{
					return null;
				}
				builder.CS("RADIANS(").CS(formatter.Gj(arguments.B(0))).CS("::float8").CS(")");
				return builder;
			}
		}

		private sealed class InsertSubstrFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 4)
				{
					return null;
				}
				string text = formatter.Gj(arguments.B(0));
				string start = formatter.Gj(arguments.B(1));
				string length = formatter.Gj(arguments.B(2));
				string insertion = formatter.Gj(arguments.B(3));
				// Keeps the text before start, inserts the new text, then resumes at start+length.
				// INSERT('abcdef',2,3,'XY') gives 'a' + 'XY' + 'ef' = 'aXYef'.
				builder.CS("CONCAT(SUBSTR(").CS(text).CS(",1,").CS(start).CS("-1),").CS(insertion)
					.CS(",SUBSTR(").CS(text).CS(",").CS(start).CS("+").CS(length).CS("))");
				return builder;
			}
		}

		private sealed class InsertSubstringFunction : eQp
		{
			public override eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name)
			{
				if (arguments.B() != 4)
				{
					return null;
				}
				string text = formatter.Gj(arguments.B(0));
				string start = formatter.Gj(arguments.B(1));
				string length = formatter.Gj(arguments.B(2));
				string insertion = formatter.Gj(arguments.B(3));
				// Same result as InsertSubstrFunction, but with SUBSTRING and two nested
				// two-argument CONCAT calls in place of one three-argument CONCAT.
				builder.CS("CONCAT(CONCAT(SUBSTRING(").CS(text).CS(",1,").CS(start).CS("-1),").CS(insertion)
					.CS("),SUBSTRING(").CS(text).CS(",").CS(start).CS("+").CS(length).CS("))");
				return builder;
			}
		}
	}

	internal abstract class eQp
	{
		/// <summary>
		/// Appends SQL for the call to builder and returns it, or returns null to mean the
		/// arguments do not fit and the caller should fall back; name is the function's source
		/// name.
		/// </summary>
		public abstract eeD bK(eeD builder, puW formatter, puJ<pWp> arguments, string name);
	}

	internal sealed class eQG : pQb
	{
		public eQG(puW formatter) : base(formatter)
		{
		}

		/// <summary>
		/// The translator wins first, then a rename, and only otherwise the base output with an
		/// optional suffix; so a function that has a translator never gets a rename or a suffix
		/// here.
		/// </summary>
		public override string Dn(pWz function)
		{
			string result = eQo.X(function);
			if (result != null)
			{
				return result;
			}
			string renamed = eQo.c(function);
			if (renamed != null)
			{
				return renamed;
			}
			string formatted = base.Dn(function);
			result = eQo.L(function, formatted);
			return result;
		}

		public override string DM(pLb node)
		{
			string result;
			if (node != null)
			{
				// The node's qM() result is treated as a binary operation and translated by its
				// operator name; a null from R falls through to the base handling.
				result = eQo.R((pLz)node.qM());
				if (result != null)
				{
					return result;
				}
			}
			result = base.DM(node);
			return result;
		}

		public override string DD(pLz operation)
		{
			string result;
			if (operation != null)
			{
				// Same as DM but for an operation passed in directly.
				result = eQo.R(operation);
				if (result != null)
				{
					return result;
				}
			}
			result = base.DD(operation);
			return result;
		}
	}
}
