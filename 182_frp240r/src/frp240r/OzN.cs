/*
 * Rewrites function calls from parsed SQL expressions into SQL text that uses PostgreSQL-style
 * "::" casts. The static constructor of OzN fills lookup tables keyed by upper-case function name.
 * Some tables hold translator objects that write a whole expression, some hold plain renames, and
 * one holds suffixes; ordinary and escape-style functions have separate tables, and Olc.K chooses
 * between two variants for a few entries. OzW is attached to every builder made by I. For each
 * function call it tries the translator tables, then the rename tables, then the base rendering
 * plus any suffix. Each translator checks how many arguments it got, renders them through the
 * builder and appends text to the OKc it is given; it returns null to make the caller fall back.
 */
namespace frp240r {
	using System;
	using System.Data.Common;
	using System.Security;

	/// <summary>
	/// Holds the static name tables and the shared helpers that the nested translator classes use
	/// to build date-difference arithmetic.
	/// </summary>
	internal class OzN {
		public static Jbc K;
		public static Jbc r;
		public static Jbc G;

		/// <summary>
		/// Upper-case function name to the translator that writes its full replacement; t and h
		/// search this table before escapeFunctions.
		/// </summary>
		private static TNV<string, OzP> functions;
		/// <summary>
		/// Upper-case name to a replacement name; d keeps the argument list and changes only the
		/// name.
		/// </summary>
		private static TNV<string, string> functionNames;
		/// <summary>
		/// Upper-case name to text that the two-argument d appends after the parenthesised base
		/// rendering.
		/// </summary>
		private static TNV<string, string> functionSuffixes;
		/// <summary>
		/// Escape-style names to translators; searched only when functions has no entry.
		/// </summary>
		private static TNV<string, OzP> escapeFunctions;
		private static TNV<string, string> escapeFunctionNames;

		static OzN() {
			K = new Jbc("\"{0}\"", "@{0}", true, false, true, false, false);
			r = new Jbc("\"{0}\"", "${0}", true, false, true, false, false);
			G = new Jbc("{0}", "${0}", true, false, true, false, true);
			functions = new TNV<string, OzP>();
			functionNames = new TNV<string, string>();
			functionSuffixes = new TNV<string, string>();
			escapeFunctions = new TNV<string, OzP>();
			escapeFunctionNames = new TNV<string, string>();

			functions.u("CAST", new CastFunction());
			functions.u("CONTAINS", new ContainsFunction());
			functions.u("STARTSWITH", new StartsWithFunction());
			functions.u("ENDSWITH", new EndsWithFunction());
			functions.u("LOCATE", new LocateFunction());
			functions.u("SPLIT", new SplitFunction());
			functions.u("STRTODATE", new StrToDateFunction());
			functions.u("SPACE", new SpaceFunction());
			functions.u("LEN", new LenFunction());
			functions.u("CURRENT_DATE", new CurrentDateFunction());
			functions.u("CURRENT_TIMESTAMP", new CurrentTimestampFunction());
			functions.u("DATEPART", new ExtractFunction());
			functions.u("DATE_TRUNC2", new DateTruncFunction());
			functions.u("MODULUS", new ModulusFunction());
			functions.u("ROUND", new RoundFunction());
			functions.u("CONCAT", new ConcatFunction());
			functions.u("DATEADD", new DateAddFunction());
			// The same three names are registered in both branches, so the Olc.K flag changes only
			// which translator is used, not which names are known.
			if (Olc.K) {
				functions.u("SYSUTCDATETIME", new UtcTimestampFunction());
				functions.u("GETUTCDATE", new UtcTimestampFunction());
				functions.u("DATEDIFF", new NativeDateDiffFunction());
			} else {
				functions.u("SYSUTCDATETIME", new UtcNowFunction());
				functions.u("GETUTCDATE", new UtcNowFunction());
				functions.u("DATEDIFF", new DateDiffFunction());
			}

			functionNames.u("STDEV", "STDDEV_SAMP");
			functionNames.u("STDEVP", "STDDEV_POP");
			functionNames.u("VAR", "VAR_SAMP");
			functionNames.u("VARP", "VAR_POP");
			// d does a single lookup, so these two entries never chain: LOG10 becomes LOG, and
			// only a call already named LOG becomes LN.
			functionNames.u("LOG10", "LOG");
			functionNames.u("LOG", "LN");
			// SQUARE needs its own translator rather than a rename, because it becomes POWER(x,2)
			// with an extra argument.
			functions.u("SQUARE", new SquareFunction());
			functionNames.u("COUNT_BIG", "COUNT");
			// SUBSTRING is renamed only outside Olc.K. Under Olc.K the name passes through
			// unchanged.
			if (!Olc.K) {
				functionNames.u("SUBSTRING", "SUBSTR");
			}

			if (Olc.K) {
				escapeFunctions.u("INSERT", new SubstringInsertFunction());
				escapeFunctions.u("CURTIME", new CurTimeFunction());
				escapeFunctions.u("NOW", new CurrentTimestampFunction());
				escapeFunctions.u("TIMESTAMPDIFF", new NativeDateDiffFunction());
			} else {
				escapeFunctions.u("INSERT", new InsertFunction());
				escapeFunctions.u("CURTIME", new CastCurTimeFunction());
				escapeFunctions.u("TIMESTAMPDIFF", new DateDiffFunction());
			}
			escapeFunctions.u("CURDATE", new CurrentDateFunction());
			escapeFunctions.u("USER", new CurrentUserFunction());
			escapeFunctions.u("EXTRACT", new ExtractFunction());
			escapeFunctions.u("DAYNAME", new DayNameFunction());
			escapeFunctions.u("MONTHNAME", new MonthNameFunction());
			escapeFunctions.u("DAYOFMONTH", new DayOfMonthFunction());
			escapeFunctions.u("DAYOFWEEK", new DayOfWeekFunction());
			escapeFunctions.u("DAYOFYEAR", new DayOfYearFunction());
			escapeFunctions.u("MONTH", new MonthFunction());
			escapeFunctions.u("YEAR", new YearFunction());
			escapeFunctions.u("QUARTER", new QuarterFunction());
			escapeFunctions.u("WEEK", new WeekFunction());
			escapeFunctions.u("HOUR", new HourFunction());
			escapeFunctions.u("MINUTE", new MinuteFunction());
			escapeFunctions.u("SECOND", new SecondFunction());
			escapeFunctions.u("TIMESTAMPADD", new DateAddFunction());
			escapeFunctions.u("DEGREES", new DegreesFunction());
			escapeFunctions.u("RADIANS", new RadiansFunction());

			escapeFunctionNames.u("CHAR", "CHR");
			escapeFunctionNames.u("LCASE", "LOWER");
			escapeFunctionNames.u("UCASE", "UPPER");
			escapeFunctionNames.u("RAND", "RANDOM");
			escapeFunctionNames.u("TRUNCATE", "TRUNC");
			escapeFunctionNames.u("DATABASE", "CURRENT_DATABASE");
			escapeFunctionNames.u("IFNULL", "COALESCE");
		}

		/// <summary>
		/// Always builds a non-raw builder, so arguments rendered with it get another OzW and
		/// nested calls such as LEN(CONCAT(a,b)) are also translated.
		/// </summary>
		static JbS CreateBuilder() {
			JbS builder = OzN.I(false);
			return builder;
		}

		/// <summary>
		/// With raw false, an OzW is attached before use, so the builder's function rendering goes
		/// through the tables in this file; raw true returns a builder without that hook.
		/// </summary>
		public static JbS I(bool raw) {
			JbS builder = JbS.B(new YdK());
			if (!raw) {
				builder.a(new OzW(builder));
			}

			builder.c(OzN.r.h());
			return builder;
		}

		/// <summary>
		/// Returns null when there are no arguments or no translator matches, and also when the
		/// translator rejects the argument count. OzW.bi then tries d. The lookup is upper-cased,
		/// but the original spelling is passed on as name.
		/// </summary>
		public static string t(Jbb function) {
			JFY<Jbl> args = function.I();
			if (args == null) {
				return null;
			}

			OzP translator = functions.t(((JbG)function).I().ToUpper());
			if (translator == null) {
				translator = escapeFunctions.t(((JbG)function).I().ToUpper());
			}

			if (translator == null) {
				return null;
			}

			OKc sql = translator.lr(new OKc(), CreateBuilder(), args, ((JbG)function).I());
			return sql == null ? null : sql.ToString();
		}

		/// <summary>
		/// Unlike t, this does not upper-case the name taken from expression.a(), so the text must
		/// match a table key exactly. The two parts of the expression become a two-item argument
		/// list for the translator.
		/// </summary>
		public static string h(JzY expression) {
			if (expression == null) {
				return null;
			}

			string name = expression.a().ToString();
			OzP translator = functions.t(name);
			if (translator == null) {
				translator = escapeFunctions.t(name);
			}

			if (translator == null) {
				return null;
			}

			JFY<Jbl> args = new JFY<Jbl>();
			args.Add(expression.I());
			args.Add(expression.x());
			OKc sql = translator.lr(new OKc(), CreateBuilder(), args, name);
			return sql == null ? null : sql.ToString();
		}

		/// <summary>
		/// Renames a call while keeping its arguments, for example VAR(x) becomes VAR_SAMP(x) and
		/// LCASE(a) becomes LOWER(a). Arguments are rendered with a fresh builder and joined by
		/// commas.
		/// </summary>
		public static string d(Jbb function) {
			string mapped = functionNames.t(((JbG)function).I().ToUpper());
			if (mapped == null) {
				mapped = escapeFunctionNames.t(((JbG)function).I().ToUpper());
			}

			if (mapped == null) {
				return null;
			}

			// The builder is created only when there are arguments. With none, the loop below
			// never runs and the null builder is never used, which gives, for example, RAND().
			JbS builder = function.I().q() > 0 ? CreateBuilder() : null;
			OKc sql = new OKc(mapped).NH('(');
			bool separate = false;
			JFV<Jbl> items = function.I().P();
			try {
				while (items.MoveNext()) {
					Jbl arg = items.Current;
					if (separate) {
						sql.NH(',');
					}

					sql.NH(builder.x(arg));
					separate = true;
				}
			} finally {
				if (items != null) {
					((IDisposable)items).Dispose();
				}
			}

			sql.NH(')');
			return sql.ToString();
		}

		/// <summary>
		/// When a suffix is registered, returns "(translated)suffix"; otherwise returns the base
		/// rendering unchanged.
		/// </summary>
		public static string d(Jbb function, string translated) {
			string suffix = functionSuffixes.t(((JbG)function).I().ToUpper());
			if (suffix == null) {
				return translated;
			}

			OKc sql = new OKc("(").NH(translated).NH(")").NH(suffix);
			return sql.ToString();
		}

		/*
		 * Extract Timestamp Functions
		 */
		static OKc Extract(OKc sql, string part, string value) {
			// Produces EXTRACT('part' FROM value::timestamp). Every helper below builds on this
			// form.
			OKc result = sql.NH("EXTRACT('").NH(part).NH("' FROM ").NH(value).NH("::timestamp)");
			return result;
		}

		/// <summary>
		/// Extracts the day field from to-from. For a difference of 1 day 03:00 this gives 1, so
		/// whole days are counted and the remaining hours are dropped.
		/// </summary>
		static OKc DayDiff(OKc sql, string from, string to) {
			OKc result = OzN.Extract(sql, "day", new OKc(to).NH("-").NH(from).ToString());
			return result;
		}

		static OKc YearDiff(OKc sql, string from, string to) {
			// Subtracts the calendar years only, so 2020-12-31 to 2021-01-01 yields 1 even though
			// a single day passed.
			OKc result = OzN.Extract(sql.NH("("), "year", to).NH("-").NH(OzN.Extract(new OKc(), "year", from)).NH(")");
			return result;
		}

		static OKc HourDiff(OKc sql, string from, string to) {
			// Each step appends to sql in turn, so the call order fixes the text order:
			// (days*24+hours). A difference of 1 day 03:00 gives 1*24+3 = 27.
			OzN.DayDiff(sql.NH("("), from, to).NH("*24+");
			sql.NH(OzN.Extract(new OKc(), "hour", new OKc(to).NH("-").NH(from).ToString()));
			OKc result = sql.NH(")");
			return result;
		}

		static OKc MinuteDiff(OKc sql, string from, string to) {
			// Nests HourDiff as (hours*60+minutes). 27 hours and 15 minutes gives 27*60+15 = 1635.
			OzN.HourDiff(sql.NH("("), from, to).NH("*60+");
			sql.NH(OzN.Extract(new OKc(), "minute", new OKc(to).NH("-").NH(from).ToString()));
			OKc result = sql.NH(")");
			return result;
		}

		static OKc SecondDiff(OKc sql, string from, string to) {
			// Nests MinuteDiff again as (minutes*60+seconds). 1635 minutes and 20 seconds gives
			// 98120.
			OzN.MinuteDiff(sql.NH("("), from, to).NH("*60+");
			sql.NH(OzN.Extract(new OKc(), "second", new OKc(to).NH("-").NH(from).ToString()));
			OKc result = sql.NH(")");
			return result;
		}

		static OKc MillisecondDiff(OKc sql, string from, string to) {
			// Multiplies the minute total by 60000 and adds the extracted millisecond field
			// directly, instead of building on SecondDiff.
			OzN.MinuteDiff(sql.NH("("), from, to).NH("*60000+");
			sql.NH(OzN.Extract(new OKc(), "millisecond", new OKc(to).NH("-").NH(from).ToString()));
			OKc result = sql.NH(")");
			return result;
		}
		sealed class CastFunction : OzP {
			/// <summary>
			/// Maps upper-cased type names to target types. Each value starts with a space because
			/// " AS" is written without a trailing one.
			/// </summary>
			static TNV<string, string> typeMap;

			static CastFunction() {
				typeMap = new TNV<string, string>();
				typeMap.u("DOUBLE", " DOUBLE PRECISION");
				typeMap.u("TINYINT", " BIT");
				typeMap.u("FLOAT", " REAL");
				typeMap.u("DATETIME", " TIMESTAMP");
				typeMap.u("STRING", " VARCHAR");
			}

			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name)  {
				// Needs at least a value and a type. An argument at position 2 or later is treated
				// as a size only if it is a Tdc.
				if (args.q() < 2) {
					return null;
				}

				sql.NH("CAST(");
				sql.NH(builder.x(args.O(0)));
				sql.NH(" AS");
				// The type is written only when the second argument is a Tdc, and its text is
				// upper-cased before lookup. A type that is not in the map is written as is.
				if (args.O(1) is Tdc) {
					string type = args.O(1).Cw().bQ("").ToUpper();
					if (CastFunction.typeMap.ContainsKey(type)) {
						sql.NH(CastFunction.typeMap.t(type));
					} else {
						sql.NH(" " + type);
					}
				}

				// Writes size arguments as a parenthesised list. For example (col, 'string', 10)
				// gives CAST(col AS VARCHAR(10)), and a fourth Tdc argument adds ",n" inside the
				// same parentheses.
				if ((args.q() > 2) && (args.O(2) is Tdc)) {
					sql.NH("(");
					string size = args.O(2).Cw().bQ("").ToUpper();
					sql.NH(size);
					for (int i = 3; i < args.q(); i++) {
						if (args.O(i) is Tdc) {
							size = args.O(i).Cw().bQ("").ToUpper();
							sql.NH(",").NH(size);
						}
					}

					sql.NH(")");
				}

				sql.NH(")");
				return sql;
			}
		}

		/// <summary>
		/// Argument 0 is the text searched and argument 1 is the text sought; any position above 0
		/// becomes TRUE.
		/// </summary>
		sealed class ContainsFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 2) {
					return null;
				}

				string search = builder.x(args.O(1));
				string value = builder.x(args.O(0));
				sql.NH("CASE WHEN POSITION((");
				sql.NH(search);
				sql.NH(") IN (");
				sql.NH(value);
				sql.NH(")) > 0 THEN TRUE ELSE FALSE END");
				return sql;
			}
		}

		sealed class StartsWithFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 2) {
					return null;
				}

				string search = builder.x(args.O(1));
				string value = builder.x(args.O(0));
				// Compares the first LENGTH(search) characters of the value with the search text.
				// The search text is rendered into the SQL twice.
				sql.NH("(LEFT((");
				sql.NH(value);
				sql.NH("), LENGTH(");
				sql.NH(search).NH("))=(").NH(search);
				sql.NH("))");
				return sql;
			}
		}

		sealed class EndsWithFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 2) {
					return null;
				}

				string search = builder.x(args.O(1));
				string value = builder.x(args.O(0));
				sql.NH("(RIGHT((");
				sql.NH(value);
				sql.NH("), LENGTH(");
				sql.NH(search).NH("))=(").NH(search);
				sql.NH("))");
				return sql;
			}
		}

		sealed class LocateFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				// Argument 0 is the text sought and argument 1 is the text searched; an optional
				// argument 2 gives the start position.
				if ((args.q() != 2) && (args.q() != 3)) {
					return null;
				}

				string search = builder.x(args.O(0));
				string value = builder.x(args.O(1));
				if (args.q() == 2) {
					sql.NH("POSITION((");
					sql.NH(search);
					sql.NH(") IN (");
					sql.NH(value);
					sql.NH("))");
				} else {
					string start = builder.x(args.O(2));
					OKc startSql = new OKc();
					// Raises a start of 0 or below to 1, and the result is reused in both the
					// substring and the offset.
					startSql.NH("CASE WHEN (").NH(start).NH(")<=0 THEN 1 ELSE (").NH(start).NH(") END");
					OKc position = new OKc();
					position.NH("POSITION(");
					position.NH(search);
					position.NH(" IN ");
					position.NH(Olc.K ? "SUBSTRING((" : "SUBSTR((").NH(value).NH("),").NH(startSql).NH(")");
					position.NH(")");
					// Searches from the start position, then shifts a match back to whole-string
					// numbering. LOCATE('b','abcb',3) finds 'b' at 2 in 'cb', and 2+3-1 gives 4. A
					// result of 0 (no match) stays 0.
					sql.NH("(CASE ");
					sql.NH(position).NH(" WHEN 0 THEN 0 ELSE ").NH(position);
					sql.NH("+").NH(startSql).NH("-1").NH(" END)");
				}

				return sql.NH("::int4");
			}
		}

		sealed class SplitFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 3) {
					return null;
				}

				string value = builder.x(args.O(0));
				string delimiter = builder.x(args.O(1));
				string index = builder.x(args.O(2));
				sql.NH("CASE ");
				// Index 0 yields NULL, and a positive index is passed to SPLIT_PART as is.
				sql.NH("WHEN (").NH(index).NH(") = 0 THEN NULL ");
				sql.NH("WHEN (").NH(index).NH(") > 0 THEN SPLIT_PART(").NH(value).NH(",").NH(delimiter).NH(",").NH(index).NH(") ");
				// A negative index counts from the end by reversing the value and the delimiter.
				// For 'a,b,c' split on ',' at -1, part 1 of 'c,b,a' is 'c', which is reversed back
				// to 'c'.
				sql.NH("ELSE REVERSE(SPLIT_PART(REVERSE(").NH(value).NH("),REVERSE(").NH(delimiter).NH(")")
					.NH(",-(").NH(index).NH("))) ");
				sql.NH("END");
				return sql;
			}
		}

		sealed class ConcatFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				// Needs at least one argument. (a, b, c) becomes (a || b || c), and a single
				// argument is just wrapped in parentheses.
				if (args.q() < 1) {
					return null;
				}

				sql.NH("(").NH(builder.x(args.O(0)));
				for (int i = 1; i < args.q(); i++) {
					sql.NH(" || ");
					sql.NH(builder.x(args.O(i)));
				}

				return sql.NH(")");
			}
		}

		sealed class StrToDateFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				string value = builder.x(args.O(0));
				// Takes exactly one argument and only casts it, so no format pattern is used.
				return sql.NH(value).NH("::timestamp");
			}
		}

		sealed class SpaceFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				string count = builder.x(args.O(0));
				sql.NH("REPEAT(' ',").NH(count).NH(")");
				return sql;
			}
		}

		sealed class LenFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				string value = builder.x(args.O(0));
				// The ::int4 cast gives the length a fixed 4-byte integer type.
				return sql.NH("LENGTH(").NH(value).NH(")::int4");
			}
		}

		/*
		 * Time and Date Functions
		 */
		sealed class CurrentDateFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				// All the parameterless translators reject any argument, which makes the caller
				// fall back.
				if (args.q() > 0) {
					return null;
				}

				sql.NH("(CURRENT_DATE::date)");
				return sql;
			}
		}

		sealed class CastCurTimeFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() > 0) {
					return null;
				}

				sql.NH("(CURRENT_TIME::time)");
				return sql;
			}
		}

		sealed class CurTimeFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() > 0) {
					return null;
				}

				sql.NH("CURRENT_TIME");
				return sql;
			}
		}

		sealed class CurrentTimestampFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() > 0) {
					return null;
				}

				sql.NH("CURRENT_TIMESTAMP");
				return sql;
			}
		}

		/// <summary>
		/// UTC time from NOW(), used when Olc.K is false. UtcTimestampFunction does the same from
		/// CURRENT_TIMESTAMP.
		/// </summary>
		sealed class UtcNowFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() > 0) {
					return null;
				}

				sql.NH("(NOW() at time zone 'utc')");
				return sql;
			}
		}

		sealed class UtcTimestampFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() > 0) {
					return null;
				}

				sql.NH("(CURRENT_TIMESTAMP at time zone 'utc')");
				return sql;
			}
		}

		sealed class DateAddFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 3) {
					return null;
				}

				string timeInterval = builder.x(args.O(0));
				// The parsed interval gives a unit text through P() and an integer factor through
				// q(). The factor multiplies an INTERVAL literal that holds the rendered amount
				// and the unit.
				Ozl.ef interval = Ozl.O(timeInterval);
				timeInterval = interval.P();
				int add = interval.q();
				string amount = builder.x(args.O(1));
				string date = builder.x(args.O(2));
				// For unit day, factor 1, amount 5 and date d, this writes
				// (d::timestamp+(1*INTERVAL'5 day')).
				sql.NH("(").NH(date).NH("::timestamp+(");
				sql.NH(add).NH("*INTERVAL'");
				sql.NH(amount).NH(" ");
				sql.NH(timeInterval).NH("')");
				sql.NH(")");
				return sql;
			}
		}

		sealed class CurrentUserFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() > 0) {
					return null;
				}

				sql.NH("CURRENT_USER");
				return sql;
			}
		}

		sealed class DayNameFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				string date = builder.x(args.O(0));
				// TRIM removes the padding that TO_CHAR adds to day names. MonthNameFunction does
				// the same with 'month'.
				sql.NH("TRIM(TO_CHAR((").NH(date).NH(")::timestamp,'day'))");
				return sql;
			}
		}

		sealed class MonthNameFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				string date = builder.x(args.O(0));
				sql.NH("TRIM(TO_CHAR((").NH(date).NH(")::timestamp,'month'))");
				return sql;
			}
		}

		class DatePartFunction : OzP {
			/// <summary>
			/// The field name passed to Extract. Each subclass fixes it through its constructor.
			/// </summary>
			string part;
			public DatePartFunction(string part) {
				this.part = part;
			}

			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				string date = builder.x(args.O(0));
				// Writes (EXTRACT('part' FROM date::timestamp))::int into sql and returns that
				// same sql.
				OzN.Extract(sql.NH("("), part, date).NH(")::int");
				return sql;
			}
		}
		sealed class DayOfMonthFunction : DatePartFunction {
			public DayOfMonthFunction() : base("day") {
			}
		}

		sealed class DayOfWeekFunction : DatePartFunction {
			public DayOfWeekFunction() : base("dow") {
			}

			/// <summary>
			/// Repeats the argument check so that the extra "(" is not written before base.lr
			/// rejects the call.
			/// </summary>
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				// Wraps the base output and adds 1, which moves the 0–6 dow range to 1–7.
				base.lr(sql.NH("("), builder, args, name).NH("+1)");
				return sql;
			}
		}

		sealed class DayOfYearFunction : DatePartFunction {
			public DayOfYearFunction() : base("doy") {
			}
		}

		sealed class MonthFunction : DatePartFunction {
			public MonthFunction() : base("month") {
			}
		}

		sealed class QuarterFunction : DatePartFunction {
			public QuarterFunction() : base("quarter") {
			}
		}

		sealed class YearFunction : DatePartFunction {
			public YearFunction() : base("year") {
			}
		}

		sealed class WeekFunction : DatePartFunction {
			public WeekFunction() : base("week") {
			}
		}

		sealed class HourFunction : DatePartFunction {
			public HourFunction() : base("hour") {
			}
		}

		sealed class MinuteFunction : DatePartFunction {
			public MinuteFunction() : base("minute") {
			}
		}

		sealed class SecondFunction : DatePartFunction {
			public SecondFunction() : base("second") {
			}
		}

		sealed class DateDiffFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 3) {
					return null;
				}

				string timeInterval = builder.x(args.O(0));
				Ozl.ef interval = Ozl.O(timeInterval);
				timeInterval = interval.P();
				// Both ends are cast to timestamp before any arithmetic. A unit that is not listed
				// below writes only the cast.
				string from = builder.x(args.O(1)) + "::timestamp";
				string to = builder.x(args.O(2)) + "::timestamp";
				string castType = "::int4";
				if (timeInterval.Equals("year")) {
					OzN.YearDiff(sql, from, to);
				} else {
					if (timeInterval.Equals("month")) {
						// Month difference is years*12 plus the month difference. From 2020-11 to
						// 2021-02 this gives 1*12+(2-11) = 3.
						sql.NH("((");
						OzN.YearDiff(sql, from, to).NH("*12+(");
						OzN.Extract(sql, "month", to).NH("-").NH(OzN.Extract(new OKc(), "month", from)).NH(")");
						int factor = interval.q();
						// A factor above 1 divides the month count, so with 3, a count of 7
						// becomes 7/3. The extra "((" opened above is closed in either branch.
						if (factor > 1) {
							sql.NH(")/").NH(factor).NH(")");
						} else {
							sql.NH("))");
						}
					} else {
						if (timeInterval.Equals("day")) {
							OzN.DayDiff(sql, from, to);
						} else if (timeInterval.Equals("week")) {
							// Whole weeks are the day difference divided by 7 and truncated, so 13
							// days gives 1.
							sql.NH("TRUNC(").NH(OzN.DayDiff(new OKc(), from, to)).NH("/7)");
						} else if (timeInterval.Equals("hour")) {
							OzN.HourDiff(sql, from, to);
						} else if (timeInterval.Equals("minute")) {
							OzN.MinuteDiff(sql, from, to);
						} else if (timeInterval.Equals("second")) {
							OzN.SecondDiff(sql, from, to);
						} else if (timeInterval.Equals("millisecond")) {
							OzN.MillisecondDiff(sql, from, to);
							// Millisecond totals get an 8-byte cast. All other units end in
							// ::int4.
							castType = "::int8";
						}
					}
				}

				return sql.NH(castType);
			}
		}

		sealed class NativeDateDiffFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 3) {
					return null;
				}

				string timeInterval = builder.x(args.O(0));
				Ozl.ef interval = Ozl.O(timeInterval);
				timeInterval = interval.P();
				int factor = interval.q();
				string from = builder.x(args.O(1));
				string to = builder.x(args.O(2));
				// The opening parenthesis is written only when a divisor follows, so the DATEDIFF
				// call and its cast are divided as one unit.
				if (factor > 1) {
					sql.NH("(");
				}

				// Millisecond and microsecond counts are cast to int8. Every other unit is cast to
				// int4.
				sql.NH("DATEDIFF('").NH(timeInterval).NH("',").NH(from).NH(",").NH(to).NH(timeInterval.Equals("millisecond") || timeInterval.Equals("microsecond") ? ")::int8" : ")::int4");
				if (factor > 1) {
					sql.NH("/").NH(factor).NH(")");
				}

				return sql;
			}
		}

		sealed class ExtractFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 2) {
					return null;
				}

				string timeInterval = builder.x(args.O(0));
				Ozl.ef interval = Ozl.O(timeInterval);
				// n() gives the form used after EXTRACT. It is compared below with the quoted
				// 'dow', so that form carries quotes.
				timeInterval = interval.n();
				string date = builder.x(args.O(1));
				sql.NH("(EXTRACT(").NH(timeInterval).NH(" FROM ").NH(date).NH("::timestamp)::int4");
				// For dow, adds 1 inside the outer parentheses, matching DayOfWeekFunction's 1–7
				// range.
				if (timeInterval.Equals("'dow'")) {
					sql.NH("+1");
				}

				return sql.NH(")");
			}
		}

		sealed class DateTruncFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 2) {
					return null;
				}

				string timeInterval = builder.x(args.O(0));
				Ozl.ef interval = Ozl.O(timeInterval);
				// DATE_TRUNC takes the B() form of the parsed interval, not the P() or n() forms
				// used elsewhere.
				string part = interval.B();
				string date = builder.x(args.O(1));
				sql.NH("DATE_TRUNC(").NH(part).NH(",").NH(date).NH("::timestamp)");
				return sql;
			}
		}

		sealed class ModulusFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 2) {
					return null;
				}

				string dividend = builder.x(args.O(0));
				string divisor = builder.x(args.O(1));
				// ABS makes the result non-negative whatever the signs of the operands, so -7 and
				// 3 gives 1.
				sql.NH("ABS(").NH(dividend).NH(" % ").NH(divisor).NH(")");
				return sql;
			}
		}

		sealed class RoundFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 3) {
					return null;
				}

				string value = builder.x(args.O(0));
				string digits = builder.x(args.O(1));
				string mode = builder.x(args.O(2));
				// Emits ROUND when cJ.Dh holds for the rendered mode and "0", and TRUNC for any
				// other mode. The digits argument is passed on in both cases.
				sql = cJ.Dh(mode, "0") ? sql.NH("ROUND(") : sql.NH("TRUNC(");
				sql.NH(value).NH(",").NH(digits).NH(")");
				return sql;
			}
		}

		sealed class DegreesFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				string value = builder.x(args.O(0));
				// The float8 cast turns integer inputs into floating point before conversion.
				// RadiansFunction does the same.
				sql.NH("DEGREES((").NH(value).NH(")::float8").NH(")");
				return sql;
			}
		}

		sealed class SquareFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				string value = builder.x(args.O(0));
				sql.NH("POWER(").NH(value).NH(",2)");
				return sql;
			}
		}

		sealed class RadiansFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 1) {
					return null;
				}

				string value = builder.x(args.O(0));
				sql.NH("RADIANS(").NH(value).NH("::float8").NH(")");
				return sql;
			}
		}

		sealed class InsertFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 4) {
					return null;
				}

				string value = builder.x(args.O(0));
				string start = builder.x(args.O(1));
				string length = builder.x(args.O(2));
				string insert = builder.x(args.O(3));
				// Keeps the first start-1 characters, adds the insert text, then resumes after the
				// replaced span. INSERT('abcdef',2,3,'XY') gives 'a' + 'XY' + 'ef' = 'aXYef'.
				sql.NH("CONCAT(SUBSTR(").NH(value).NH(",1,").NH(start).NH("-1),").NH(insert).NH(",SUBSTR(").NH(value).NH(",").NH(start).NH("+").NH(length).NH("))");
				return sql;
			}
		}

		sealed class SubstringInsertFunction : OzP {
			public override OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name) {
				if (args.q() != 4) {
					return null;
				}

				string value = builder.x(args.O(0));
				string start = builder.x(args.O(1));
				string length = builder.x(args.O(2));
				string insert = builder.x(args.O(3));
				// Same result as InsertFunction, using SUBSTRING and two nested two-argument
				// CONCAT calls instead of one three-argument call.
				sql.NH("CONCAT(CONCAT(SUBSTRING(").NH(value).NH(",1,").NH(start).NH("-1),").NH(insert).NH("),SUBSTRING(").NH(value).NH(",").NH(start).NH("+").NH(length).NH("))");
				return sql;
			}
		}
	}

	/// <summary>
	/// Base of every translator. lr appends to the given sql and returns it, or returns null when
	/// it does not handle the argument count. name is the function name as looked up.
	/// </summary>
	internal abstract class OzP {
		public abstract OKc lr(OKc sql, JbS builder, JFY<Jbl> args, string name);
		protected OzP() {
		}
	}

	/// <summary>
	/// Hooks the translation tables into a builder, and passes the hook on to every builder that a
	/// bQ override derives.
	/// </summary>
	internal sealed class OzW : Tdz {
		public OzW(JbS builder) : base(builder) {
		}

		/// <summary>
		/// Attaches a new OzW to the builder that the base returns, so translation continues in
		/// derived builders.
		/// </summary>
		public override JbS bQ(string value) {
			JbS builder = base.bQ(value);
			builder.a(new OzW(builder));
			return builder;
		}

		public override JbS bQ(EV value) {
			JbS builder = base.bQ(value);
			builder.a(new OzW(builder));
			return builder;
		}

		/// <summary>
		/// Tries a full translation first, then a rename. Only when both yield null does it fall
		/// back to the base rendering, to which a registered suffix is then applied.
		/// </summary>
		public override string bi(Jbb function) {
			string sql = OzN.t(function);
			if (sql != null) {
				return sql;
			}

			sql = OzN.d(function);
			if (sql != null) {
				return sql;
			}

			sql = base.bi(function);
			return OzN.d(function, sql);
		}

		/// <summary>
		/// Tries a translator on the inner JzY obtained from expression.CA(), and falls back to the
		/// base rendering when there is none or when expression is null.
		/// </summary>
		public override string by(JzO expression) {
			String sql;
			if (expression != null) {
				sql = OzN.h((JzY)(object)expression.CA());
				if (sql != null) {
					return sql;
				}
			}

			return base.by(expression);
		}

		/// <summary>
		/// A null expression or a name with no translator falls through to the base rendering.
		/// </summary>
		public override string bX(JzY expression) {
			String sql;
			if (expression != null) {
				sql = OzN.h(expression);
				if (sql != null) {
					return sql;
				}
			}

			return base.bX(expression);
		}
	}
}
