/*
 * Rewrites parsed SQL trees in two ways: function calls named with an "fn " prefix are renamed to
 * native functions, with ODBC SQL_TSI_ interval names turned into unit keywords, and comparisons
 * against routine calls whose names carry an "L_" prefix are replaced by comparisons against
 * computed timestamp bounds. DateFunctionRewriter drives both through overrides of
 * SqlTreeRewriter, handling each node before passing it on to the base rewrite. The bound values
 * come from DateRangeRegistry, which builds one shared list of DateRange subclasses the first time
 * it is used. Each subclass pairs a keyword with a start getter and an end getter that compute
 * timestamps from a fresh DateTimeValue on every call. SetContext must run before the rewriter is
 * used, because the column override reads Context without a null check and the same Context is
 * handed to the registry on its first build.
 */
using System;

namespace QueryEngine {
	internal class DateFunctionRewriter : SqlTreeRewriter {
		/// <summary>
		/// Read by both overrides and passed on to DateRangeRegistry; it stays null until
		/// SetContext runs, including on copies made by CreateCopy.
		/// </summary>
		protected internal IConnectionSettings Context;
		public void SetContext(IConnectionSettings context) { Context = context; }
		/// <summary>
		/// Only a RoutineReference with IsFunction true and a name beginning "fn " is renamed;
		/// every other node passes to base.Rewrite unchanged. For example, "fn UCASE" becomes
		/// UPPER, and "fn TIMESTAMPADD" becomes DATEADD with its first argument remapped. Any other
		/// "fn X" keeps X as its new name.
		/// </summary>
		protected override ColumnBase Rewrite(ColumnBase column) {
			// The whole rename step is gated on the MapEscapeFunctions setting; Context is
			// dereferenced here without a guard, so SetContext must have run first.
			if (Context.Gy(SettingKey.MapEscapeFunctions, true))
				if (column is RoutineReference && ((RoutineReference) column).IsFunction()) {
					string name = column.h();
					string nativeName = "";
					// This same list object goes into the replacement node, so the in-place edit
					// that MapIntervalUnit makes is what the new node carries.
					ColumnList<ExpressionBase> arguments = ((RoutineReference) column).GetArguments();
					if (name.StartsWith("fn ")) {
						// StringUtil2.C is given the span from the prefix length, 3, to the end of
						// name; that span is both matched below and reused as the new name.
						nativeName = StringUtil2.C(name, "fn ".Length, name.Length);
						if (StringUtil.Qn("UCASE", nativeName))
							nativeName = "UPPER";
						else if (StringUtil.Qn("LCASE", nativeName))
							nativeName = "LOWER";
						else if (StringUtil.Qn("TIMESTAMPADD", nativeName)) {
							nativeName = "DATEADD";
							// Only the two timestamp functions get their interval argument
							// rewritten; UCASE and LCASE keep their arguments as they are.
							MapIntervalUnit(arguments);
						}
						else if (StringUtil.Qn("TIMESTAMPDIFF", nativeName)) {
							nativeName = "DATEDIFF";
							MapIntervalUnit(arguments);
						}
					}
					// Names without the "fn " prefix leave nativeName at its initial value. Only a
					// nativeName that this yv check accepts produces a replacement node, and that
					// node keeps n() and the options of the original.
					if (!StringUtil.yv(nativeName))
						column = new RoutineReference(nativeName, column.n(), arguments, ((RoutineReference) column).GetOptions());
				}
			// The replacement node, not the original, is what base.Rewrite receives.
			ColumnBase result = base.Rewrite(column);
			return result;
		}
		/// <summary>
		/// For a LeafExpression the time-criteria conversion runs first and the date-literal
		/// rewrite second, so the second sees the output of the first. Other expression kinds go
		/// straight to the base.
		/// </summary>
		protected override Expression Rewrite(Expression expression) {
			if (expression is LeafExpression) {
				// Unlike the column override, this step guards against a null Context; the
				// conversion is gated on the criteria-modifier switch named here.
				if (Context != null && Context.Vz("EnablePowerBICriteriaModifier", false))
					expression = ConvertTimeCriteria((LeafExpression) expression);
				expression = RewriteDateComparison((LeafExpression) expression);
			}
			Expression result = base.Rewrite(expression);
			return result;
		}
		/// <summary>
		/// Replaces one side of a &lt;, &gt; or = comparison when that side is a routine the
		/// registry recognises, using the range's start or end timestamp. A comparison with no
		/// recognised side, or with any other operator, is returned as given. The u() and h()
		/// values of the original are carried into every node built here.
		/// </summary>
		protected internal virtual Expression RewriteDateComparison(LeafExpression comparison) {
			AtomKind op = comparison.g();
			ExpressionBase left = comparison.L();
			ExpressionBase right = comparison.M();
			ExpressionBase leftValue = null;
			ExpressionBase rightValue = null;
			bool leftIsRange = false;
			bool rightIsRange = false;
			Expression result = null;
			// For <, a range on the left is replaced by its end and the operator becomes <=. A
			// range on the right is replaced by its start and < is kept. With ranges on both sides
			// the result is leftEnd <= rightStart.
			if (op == AtomKind.LessThan) {
				if (left is RoutineReference) {
					// FindRange returns null for a routine it does not recognise, which leaves
					// that side as it was.
					DateRange range = DateRangeRegistry.FindRange((RoutineReference) left, Context);
					if (range != null) {
						leftValue = range.GetEndValue();
						leftIsRange = true;
					}
				}
				if (right is RoutineReference) {
					DateRange range = DateRangeRegistry.FindRange((RoutineReference) right, Context);
					if (range != null) {
						rightValue = range.GetStartValue();
						rightIsRange = true;
					}
				}
				if (leftIsRange && !rightIsRange)
					result = new LeafExpression(leftValue, AtomKind.LessThanOrEqual, comparison.u(), right, comparison.h());
				else if (!leftIsRange && rightIsRange)
					result = new LeafExpression(left, op, comparison.u(), rightValue, comparison.h());
				else if (leftIsRange && rightIsRange)
					result = new LeafExpression(leftValue, AtomKind.LessThanOrEqual, comparison.u(), rightValue, comparison.h());
			}
			else if (op == AtomKind.GreaterThan) {
				// For >, a range on the left is replaced by its start and > is kept. A range on
				// the right is replaced by its end and the operator becomes >=. With ranges on
				// both sides the result is leftStart >= rightEnd.
				if (left is RoutineReference) {
					DateRange range = DateRangeRegistry.FindRange((RoutineReference) left, Context);
					if (range != null) {
						leftValue = range.GetStartValue();
						leftIsRange = true;
					}
				}
				if (right is RoutineReference) {
					DateRange range = DateRangeRegistry.FindRange((RoutineReference) right, Context);
					if (range != null) {
						rightValue = range.GetEndValue();
						rightIsRange = true;
					}
				}
				if (leftIsRange && !rightIsRange)
					result = new LeafExpression(leftValue, op, comparison.u(), right, comparison.h());
				else if (!leftIsRange && rightIsRange)
					result = new LeafExpression(left, AtomKind.GreaterThanOrEqual, comparison.u(), rightValue, comparison.h());
				else if (leftIsRange && rightIsRange)
					result = new LeafExpression(leftValue, AtomKind.GreaterThanOrEqual, comparison.u(), rightValue, comparison.h());
			}
			else if (op == AtomKind.Equal) {
				// For =, the start and end of the recognised side go into leftValue and rightValue
				// as the lower and upper bound, whichever side the range was on. A range on the
				// right overwrites any values set from the left.
				if (left is RoutineReference) {
					DateRange range = DateRangeRegistry.FindRange((RoutineReference) left, Context);
					if (range != null) {
						leftValue = range.GetStartValue();
						rightValue = range.GetEndValue();
						leftIsRange = true;
					}
				}
				if (right is RoutineReference) {
					DateRange range = DateRangeRegistry.FindRange((RoutineReference) right, Context);
					if (range != null) {
						leftValue = range.GetStartValue();
						rightValue = range.GetEndValue();
						rightIsRange = true;
					}
				}
				// Both x = RANGE and RANGE = x become x >= start AND x < end, so the end value
				// acts as an exclusive bound. Two ranges cannot be expanded this way, so that case
				// throws instead.
				if (leftIsRange && !rightIsRange) {
					LeafExpression lower = new LeafExpression(right, AtomKind.GreaterThanOrEqual, comparison.u(), leftValue, comparison.h());
					LeafExpression upper = new LeafExpression(right, AtomKind.LessThan, comparison.u(), rightValue, comparison.h());
					result = new BinaryExpression(lower, Connective.And, upper);
				}
				else if (!leftIsRange && rightIsRange) {
					LeafExpression lower = new LeafExpression(left, AtomKind.GreaterThanOrEqual, comparison.u(), leftValue, comparison.h());
					LeafExpression upper = new LeafExpression(left, AtomKind.LessThan, comparison.u(), rightValue, comparison.h());
					result = new BinaryExpression(lower, Connective.And, upper);
				}
				else if (leftIsRange && rightIsRange)
					throw new Exception(ErrorFactory2.h("Equals is not supported in date literals.", new object[0]));
			}
			if (result != null)
				return result;
			return comparison;
		}
		/// <summary>
		/// Builds a fresh instance of the runtime type through its parameterless constructor and
		/// returns null for a null source. Context is not carried over, so the copy needs its own
		/// SetContext call. A subclass without a public parameterless constructor makes
		/// CreateInstance throw.
		/// </summary>
		public static DateFunctionRewriter CreateCopy(DateFunctionRewriter source) {
			return source == null ? null : (DateFunctionRewriter) System.Activator.CreateInstance(source.GetType());
		}
		/// <summary>
		/// Converts a comparison whose left side is a CAST and whose right side holds literals
		/// starting with "1899-12-30 ". The CAST needs at least two arguments and a type-info code
		/// of 6. The CAST is dropped from the left, and each right literal becomes a CAST of its
		/// remaining text with TIME. Any other shape returns the original comparison untouched.
		/// </summary>
		static LeafExpression ConvertTimeCriteria(LeafExpression comparison) {
			ExpressionBase left = comparison.L();
			ExpressionBase right = comparison.M();
			if (left is RoutineReference && StringUtil.Qn("CAST", ((RoutineReference) left).h()) && (right is ColumnRef || right is ExpressionList)) {
				RoutineReference cast = (RoutineReference) left;
				// The == 6 test reads the first entry of CastFunction2.GetTypeInfo; a CAST with
				// fewer than two arguments is skipped before that lookup runs.
				if (cast.GetArguments().C() >= 2 && CastFunction2.GetTypeInfo(cast)[0] == 6) {
					// Only the local variable left changes here. The early returns below still
					// hand back the original comparison, so nothing takes effect unless the whole
					// right side converts.
					left = cast.GetArguments().t(0);
					if (right is ColumnRef && ((ColumnRef) right).C().StartsWith("1899-12-30 ")) {
						ColumnList<ExpressionBase> castArguments = new ColumnList<ExpressionBase>();
						// Substring(11) drops exactly the 11 characters of "1899-12-30 "; for
						// example, "1899-12-30 13:45:00" becomes the keyword text "13:45:00".
						castArguments.Add(new ColumnRef(ValueKind.Keyword, ((ColumnRef) right).C().Substring(11)));
						castArguments.Add(new ColumnRef(ValueKind.Keyword, "TIME"));
						right = new RoutineReference("CAST", castArguments);
					}
					else if (right is ExpressionList) {
						ExpressionList list = (ExpressionList) right;
						// A new array is filled so the original ExpressionList is never modified,
						// even when a later item aborts the conversion.
						ExpressionBase[] items = new ExpressionBase[list.GetItems().Length];
						for (int index = 0; index < list.GetItems().Length; index++) {
							ExpressionBase item = list.GetItems()[index];
							// A single item that is not such a literal aborts the conversion for
							// the whole list.
							if (item is ColumnRef && ((ColumnRef) item).C().StartsWith("1899-12-30 ")) {
								ColumnList<ExpressionBase> castArguments = new ColumnList<ExpressionBase>();
								castArguments.Add(new ColumnRef(ValueKind.Keyword, ((ColumnRef) item).C().Substring(11)));
								castArguments.Add(new ColumnRef(ValueKind.Keyword, "TIME"));
								items[index] = new RoutineReference("CAST", castArguments);
							} else
								return comparison;
						}
						right = new ExpressionList(items);
					} else {
						return comparison;
					}
					// The rebuilt leaf keeps the original operator from g(), plus u() and h().
					comparison = new LeafExpression(left, comparison.g(), comparison.u(), right, comparison.h());
				}
			}
			return comparison;
		}
		/// <summary>
		/// Replaces the first argument when it is a DatePartExpression holding one of nine SQL_TSI_
		/// interval names, each paired with a lowercase unit keyword; for example,
		/// SQL_TSI_FRAC_SECOND becomes millisecond. The list is edited in place, which is how the
		/// caller's replacement node picks up the change.
		/// </summary>
		void MapIntervalUnit(ColumnList<ExpressionBase> arguments) {
			if (arguments != null && arguments.C() > 0 && arguments.t(0) is DatePartExpression) {
				string interval = ((DatePartExpression) arguments.t(0)).R();
				string unit = "";
				if (StringUtil.Qn(interval, "SQL_TSI_FRAC_SECOND"))
					unit = "millisecond";
				else if (StringUtil.Qn(interval, "SQL_TSI_SECOND"))
					unit = "second";
				else if (StringUtil.Qn(interval, "SQL_TSI_MINUTE"))
					unit = "minute";
				else if (StringUtil.Qn(interval, "SQL_TSI_HOUR"))
					unit = "hour";
				else if (StringUtil.Qn(interval, "SQL_TSI_DAY"))
					unit = "day";
				else if (StringUtil.Qn(interval, "SQL_TSI_WEEK"))
					unit = "week";
				else if (StringUtil.Qn(interval, "SQL_TSI_MONTH"))
					unit = "month";
				else if (StringUtil.Qn(interval, "SQL_TSI_QUARTER"))
					unit = "quarter";
				else if (StringUtil.Qn(interval, "SQL_TSI_YEAR"))
					unit = "year";
				if (!StringUtil.yv(unit))
					arguments.J(0, new ColumnRef(ValueKind.Keyword, unit));
			}
		}
	}
	/// <summary>
	/// A process-wide registry: Ranges is static, so once built it is shared by every rewriter and
	/// every context.
	/// </summary>
	internal sealed class DateRangeRegistry {
		/// <summary>
		/// Null until EnsureInitialized builds it. It stays null when the DateLiterals switch is
		/// not All, and then every FindRange call returns null.
		/// </summary>
		protected internal static TypedList<DateRange> Ranges;
		private static readonly object SyncRoot = new object();
		/// <summary>
		/// Uses double-checked initialisation. The unlocked null test is the fast path, and the
		/// second test under SyncRoot stops two threads from both building the list. Volatile.Write
		/// publishes only the finished list, so a reader never sees a partly filled one. All 27
		/// shared instances capture the context of the first call, and later calls with another
		/// context do not change them.
		/// </summary>
		protected internal static void EnsureInitialized(IConnectionSettings context) {
			if (Ranges != null)
				return;
			// The switch is read from FeatureSwitches, not from the context passed in.
			string setting = FeatureSwitches.Current2.E(SettingKey.DateLiterals, "All");
			if (StringUtil.yv(setting))
				return;
			lock (SyncRoot) {
				if (Ranges == null) {
					// Only the value All, as matched by Qn, fills the list; any other value leaves
					// Ranges null.
					if (StringUtil.Qn("All", setting)) {
						TypedList<DateRange> ranges = new TypedList<DateRange>();
						ranges.Add(new YesterdayRange(context));
						ranges.Add(new TodayRange(context));
						ranges.Add(new TomorrowRange(context));
						ranges.Add(new LastWeekRange(context));
						ranges.Add(new ThisWeekRange(context));
						ranges.Add(new NextWeekRange(context));
						ranges.Add(new LastMonthRange(context));
						ranges.Add(new ThisMonthRange(context));
						ranges.Add(new NextMonthRange(context));
						ranges.Add(new LastQuarterRange(context));
						ranges.Add(new ThisQuarterRange(context));
						ranges.Add(new NextQuarterRange(context));
						ranges.Add(new LastYearRange(context));
						ranges.Add(new ThisYearRange(context));
						ranges.Add(new NextYearRange(context));
						ranges.Add(new Last90DaysRange(context));
						ranges.Add(new Next90DaysRange(context));
						ranges.Add(new LastNDaysRange(context));
						ranges.Add(new NextNDaysRange(context));
						ranges.Add(new LastNWeeksRange(context));
						ranges.Add(new NextNWeeksRange(context));
						ranges.Add(new LastNMonthsRange(context));
						ranges.Add(new NextNMonthsRange(context));
						ranges.Add(new LastNQuartersRange(context));
						ranges.Add(new NextNQuartersRange(context));
						ranges.Add(new LastNYearsRange(context));
						ranges.Add(new NextNYearsRange(context));
						System.Threading.Volatile.Write(ref Ranges, ranges);
					}
				}
			}
		}
		/// <summary>
		/// The routine name must pass the Qw check against "L_". StringUtil2.C is then given the
		/// span from 2, the length of that prefix, to the end, and that span is matched by Qn
		/// against each keyword in list order, with the first match winning. A name that fails the
		/// prefix check, an unmatched keyword or an unbuilt registry all give null.
		/// </summary>
		protected internal static DateRange FindRange(RoutineReference routine, IConnectionSettings context) {
			if (routine != null && routine.h() != null) {
				string keyword = routine.h();
				if (StringUtil.Qw(keyword, "L_"))
					keyword = StringUtil2.C(keyword, 2, keyword.Length);
				else
					return null;
				EnsureInitialized(context);
				if (Ranges != null) {
					for (int index = 0; index < Ranges.CountItems(); index++) {
						DateRange range = Ranges.GetAt(index);
						if (StringUtil.Qn(keyword, range.GetKeyword())) {
							ColumnList<ExpressionBase> arguments = routine.GetArguments();
							// If arguments are given, there must be exactly one, with an X() of 11
							// and a positive a(0), or the call throws naming the literal. A
							// zero-argument call returns the shared instance, so an N-style
							// keyword then computes with Amount 0.
							if (arguments.C() > 0) {
								ColumnMeta meta = arguments.t(0).EvaluateNull();
								if (arguments.C() == 1 && meta.X() == 11 && meta.a(0) > 0) {
									// The new instance is made through the constructor that takes
									// IConnectionSettings, which each subclass here declares, so
									// SetAmount never touches the shared list entry. Fixed
									// keywords such as TODAY also take this path when given an
									// argument, though their getters ignore Amount.
									range = (DateRange)Activator.CreateInstance(range.GetType(), range.Context);
									range.SetAmount(meta.a(1));
								} else
									throw new Exception(string.Format(ErrorFactory2.h("Invalid parameter in literal '{0}'", new object[0]), routine.h()));
							}
							// With an argument, a new instance carries the Amount set by this call;
							// without one, the shared instance from Ranges is returned.
							return range;
						}
					}
				}
			}
			return null;
		}
	}
	/// <summary>
	/// Base class for one named window. GetKeyword is the name matched after the "L_" prefix, and
	/// the equality rewrite uses the start getter as an inclusive lower bound and the end getter as
	/// an exclusive upper bound. Each getter builds from new DateTimeValue() on every call, so
	/// values are computed when the rewrite runs, not when the instance is constructed.
	/// </summary>
	internal abstract class DateRange {
		protected internal IConnectionSettings Context;
		/// <summary>
		/// Read only by the N-style getters, where it scales the offset; the other subclasses
		/// ignore it.
		/// </summary>
		protected internal int Amount;
		protected internal DateRange(IConnectionSettings context) { this.Context = context; }
		public abstract string GetKeyword();
		public abstract ColumnRef GetStartValue();
		public abstract ColumnRef GetEndValue();
		/// <summary>
		/// Set once, on the new instance FindRange makes for a keyword called with an argument;
		/// the shared instances in Ranges keep 0.
		/// </summary>
		protected internal void SetAmount(int amount) { this.Amount = amount; }
	}
	/// <summary>
	/// Each getter shifts a new DateTimeValue with t(n) and rebuilds it from p(), B() and M() with
	/// the last three arguments zero. It then passes the result through Context.Ky().wN. The
	/// day-style ranges differ only in the shift, which here is 0 for the start and 1 for the end.
	/// </summary>
	internal sealed class TodayRange: DateRange {
		public TodayRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "TODAY"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(1);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// The shifts are -1 and 0, so the end is built the same way as TodayRange's start.
	/// </summary>
	internal sealed class YesterdayRange: DateRange {
		public YesterdayRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "YESTERDAY"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(-1);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// The shifts are 1 and 2; the start expression matches TodayRange's end.
	/// </summary>
	internal sealed class TomorrowRange: DateRange {
		public TomorrowRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "TOMORROW"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(1);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(2);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// Week ranges take their offset from Z(). If Z() returns 3, the start here shifts by -(3+7) =
	/// -10 and the end by -3. The end expression is the one ThisWeekRange uses for its start, so
	/// the two windows meet.
	/// </summary>
	internal sealed class LastWeekRange: DateRange {
		public LastWeekRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_WEEK"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(-1 * (date.Z() + 7));
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(-1 * date.Z());
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With Z() at 3 the shifts are -3 and 7-3 = 4, a span of 7 whose end equals NextWeekRange's
	/// start.
	/// </summary>
	internal sealed class ThisWeekRange: DateRange {
		public ThisWeekRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "THIS_WEEK"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(-1 * date.Z());
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(7 - date.Z());
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With Z() at 3 the shifts are 4 and 4+7 = 11.
	/// </summary>
	internal sealed class NextWeekRange: DateRange {
		public NextWeekRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_WEEK"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(7 - date.Z());
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(7 - date.Z() + 7);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// Month-style ranges shift with Y(n) and rebuild with the third argument fixed at 1 instead of
	/// M(). The shifts here are -1 for the start and none for the end, and the end is the same
	/// expression as ThisMonthRange's start.
	/// </summary>
	internal sealed class LastMonthRange: DateRange {
		public LastMonthRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_MONTH"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(-1);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// The shifts are 0 and 1; the end matches NextMonthRange's start.
	/// </summary>
	internal sealed class ThisMonthRange: DateRange {
		public ThisMonthRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "THIS_MONTH"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(1);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// The shifts are 1 and 2.
	/// </summary>
	internal sealed class NextMonthRange: DateRange {
		public NextMonthRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_MONTH"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(1);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(2);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// Year-style ranges shift with QQ(n) and rebuild with the second and third arguments both 1;
	/// the shifts here are -1 and 0.
	/// </summary>
	internal sealed class LastYearRange: DateRange {
		public LastYearRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_YEAR"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.QQ(-1);
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// The shifts are 0 and 1; the end matches NextYearRange's start.
	/// </summary>
	internal sealed class ThisYearRange: DateRange {
		public ThisYearRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "THIS_YEAR"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.QQ(1);
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// The shifts are 1 and 2.
	/// </summary>
	internal sealed class NextYearRange: DateRange {
		public NextYearRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_YEAR"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.QQ(1);
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.QQ(2);
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// Quarter offsets use (B()-1) % 3. If B() returns 5, that is 1, so the start here shifts Y by
	/// -(1+3) = -4 and the end by -1, which equals ThisQuarterRange's start.
	/// </summary>
	internal sealed class LastQuarterRange: DateRange {
		public LastQuarterRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_QUARTER"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(-1 * ((date.B() - 1) % 3 + 3));
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(-1 * ((date.B() - 1) % 3));
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With B() at 5 the start shift is -1 and the end shift is 3-1 = 2, a span of 3 that ends
	/// where NextQuarterRange starts.
	/// </summary>
	internal sealed class ThisQuarterRange: DateRange {
		public ThisQuarterRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "THIS_QUARTER"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(-1 * ((date.B() - 1) % 3));
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(3 - (date.B() - 1) % 3);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With B() at 5 the shifts are 2 and 6-1 = 5.
	/// </summary>
	internal sealed class NextQuarterRange: DateRange {
		public NextQuarterRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_QUARTER"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(3 - (date.B() - 1) % 3);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(6 - (date.B() - 1) % 3);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// A fixed window of 90 by t: the start is shifted by -90 and the end is unshifted, so the end
	/// matches TodayRange's start.
	/// </summary>
	internal sealed class Last90DaysRange: DateRange {
		public Last90DaysRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_90_DAYS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(-90);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// The shifts are 0 and 90. The start getter needs Context to be a DataConnection, because its
	/// cast throws otherwise; the end getter does not cast.
	/// </summary>
	internal sealed class Next90DaysRange: DateRange {
		public Next90DaysRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_90_DAYS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, ((DataConnection) Context).Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(90);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// N-style: the start is unshifted and the end shifts t by Amount, so with Amount 5 the shifts
	/// are 0 and 5. Reached through the shared instance, Amount is 0 and both shifts are 0.
	/// </summary>
	internal sealed class NextNDaysRange: DateRange {
		public NextNDaysRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_N_DAYS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(Amount);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With Amount 5 the shifts are -5 and 0.
	/// </summary>
	internal sealed class LastNDaysRange: DateRange {
		public LastNDaysRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_N_DAYS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(-1 * Amount);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// Starts where NextWeekRange starts; with Z() at 3 and Amount 2 the shifts are 4 and 4+14 =
	/// 18.
	/// </summary>
	internal sealed class NextNWeeksRange: DateRange {
		public NextNWeeksRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_N_WEEKS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(7 - date.Z());
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(7 - date.Z() + 7 * Amount);
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// Ends where LastWeekRange ends; with Z() at 3 and Amount 2 the shifts are -(3+14) = -17 and
	/// -3.
	/// </summary>
	internal sealed class LastNWeeksRange: DateRange {
		public LastNWeeksRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_N_WEEKS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(-1 * (date.Z() + 7 * Amount));
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.t(-1 * date.Z());
			date = new DateTimeValue(date.p(), date.B(), date.M(), 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// Starts where NextMonthRange starts; with Amount 4 the Y shifts are 1 and 5.
	/// </summary>
	internal sealed class NextNMonthsRange: DateRange {
		public NextNMonthsRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_N_MONTHS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(1);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(1 + Amount);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With Amount 4 the Y shifts are -4 and 0; the end matches ThisMonthRange's start.
	/// </summary>
	internal sealed class LastNMonthsRange: DateRange {
		public LastNMonthsRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_N_MONTHS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(-1 * Amount);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With B() at 5 and Amount 2, the start shift is 2 and the end shift is 2+6 = 8.
	/// </summary>
	internal sealed class NextNQuartersRange: DateRange {
		public NextNQuartersRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_N_QUARTERS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(3 - (date.B() - 1) % 3);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(3 - (date.B() - 1) % 3 + 3 * Amount);
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With B() at 5 and Amount 2, the start shift is -(1+6) = -7 and the end shift is -1; the end
	/// matches ThisQuarterRange's start.
	/// </summary>
	internal sealed class LastNQuartersRange: DateRange {
		public LastNQuartersRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_N_QUARTERS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(-1 * ((date.B() - 1) % 3 + 3 * Amount));
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.Y(-1 * ((date.B() - 1) % 3));
			date = new DateTimeValue(date.p(), date.B(), 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With Amount 3 the QQ shifts are 1 and 4.
	/// </summary>
	internal sealed class NextNYearsRange: DateRange {
		public NextNYearsRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "NEXT_N_YEARS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.QQ(1);
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date.QQ(1 + Amount);
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
	/// <summary>
	/// With Amount 3 the QQ shifts are -3 and 0; the end matches ThisYearRange's start.
	/// </summary>
	internal sealed class LastNYearsRange: DateRange {
		public LastNYearsRange(IConnectionSettings context) : base(context) { }
		public override string GetKeyword() { string keyword = "LAST_N_YEARS"; return keyword; }
		public override ColumnRef GetStartValue() {
			DateTimeValue date = new DateTimeValue();
			date.QQ(-1 * Amount);
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
		public override ColumnRef GetEndValue() {
			DateTimeValue date = new DateTimeValue();
			date = new DateTimeValue(date.p(), 1, 1, 0, 0, 0);
			ColumnRef value = new ColumnRef(ValueKind.Timestamp, Context.Ky().wN(date));
			return value;
		}
	}
}
