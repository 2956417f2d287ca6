/*
 * Turns date keywords such as TODAY or LAST_MONTH, written as function calls in a query, into
 * objects that give the start and end of the matching period as formatted DateTime constants.
 * DateLiteralResolver keeps one shared list of literal instances, built on first use, and matches
 * a call's name against each Keyword. Each subclass takes the value from the parameterless
 * DateTimeValue constructor as its reference and shifts it by days or months. It then truncates to
 * midnight or to the first of the month and formats the result through the host connection's
 * column culture.
 */
using System;
using System.Security.Permissions;
using System.Data.Common;
using System.Transactions;

namespace DataProvider
{
    internal sealed class DateLiteralResolver
    {
        /// <summary>
        /// Shared by all callers. It stays null until Register runs, and Resolve calls Register
        /// before every lookup.
        /// </summary>
        protected internal static ItemList<DateLiteral> literals;

        protected internal static void Register(MongoConnection connection)
        {
            // The list is built only once. Its literals keep the connection passed on that first
            // call, and later calls with a different connection reuse them.
            if (literals == null)
            {
                literals = new ItemList<DateLiteral>();
                literals.Add(new YesterdayLiteral(connection));
                literals.Add(new TodayLiteral(connection));
                literals.Add(new TomorrowLiteral(connection));
                literals.Add(new LastWeekLiteral(connection));
                literals.Add(new ThisWeekLiteral(connection));
                literals.Add(new NextWeekLiteral(connection));
                literals.Add(new LastMonthLiteral(connection));
                literals.Add(new ThisMonthLiteral(connection));
                literals.Add(new NextMonthLiteral(connection));
                literals.Add(new LastQuarterLiteral(connection));
                literals.Add(new ThisQuarterLiteral(connection));
                literals.Add(new NextQuarterLiteral(connection));
                literals.Add(new LastYearLiteral(connection));
                literals.Add(new ThisYearLiteral(connection));
                literals.Add(new NextYearLiteral(connection));
                literals.Add(new RelativeDateLiteral1(connection));
                literals.Add(new RelativeDateLiteral2(connection));
                literals.Add(new RelativeDateLiteral3(connection));
                literals.Add(new RelativeDateLiteral4(connection));
                literals.Add(new RelativeDateLiteral5(connection));
                literals.Add(new RelativeDateLiteral6(connection));
                literals.Add(new RelativeDateLiteral7(connection));
                literals.Add(new RelativeDateLiteral8(connection));
                literals.Add(new RelativeDateLiteral9(connection));
                literals.Add(new RelativeDateLiteral10(connection));
                literals.Add(new RelativeDateLiteral11(connection));
                literals.Add(new RelativeDateLiteral12(connection));
            }
        }

        protected internal static DateLiteral Resolve(ColumnExpression2 call, MongoConnection connection)
        {
            // Must be one of the registered date literals
            if (call != null && call.GetName() != null)
            {
                Register(connection);
                // Names are compared case-insensitively in registration order, so the first
                // literal whose keyword matches wins. A null call, a null name or no match gives
                // null.
                for (int t = 0; t < literals.Size(); t++)
                {
                    DateLiteral literal = literals.Get(t);
                    if (StringUtil.EqualsIgnoreCase(call.GetName(), literal.Keyword()))
                    {
                        ExpressionList<AliasName> arguments = call.GetArguments();
                        if (arguments.Count() > 0)
                        {
                            SqlValue value = arguments.Get(0).GetValue();
                            // Only one integer-typed argument is accepted, otherwise an error is
                            // thrown. The offset is stored on a new instance, not the shared one.
                            if (arguments.Count() == 1 && value.GetTypeCode() == 11 && value.GetInt(0) > 0)
                            {
                                // Activator builds a new object of the same subclass and passes
                                // the shared instance's host to its one-argument constructor.
                                literal = (DateLiteral)Activator.CreateInstance(literal.GetType(), literal.host);
                                literal.SetOffset(value.GetInt(1));
                                return literal;
                            }
                            else
                            {
                                // The message is localized without arguments and only then
                                // formatted with the call's name.
                                throw new System.Exception(
                                    String.Format(ErrorFactory2.Localize("Invalid parameter in literal '{0}'", new object[] { }), call.GetName())
                                    );
                            }
                        }
                        // With no arguments, the shared registered instance itself is returned.
                        return literal;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Start and End bound a period. TimestampFunctionRewriter treats Start as inclusive and End as
    /// exclusive, so a value matches TODAY when it is at or after today's midnight and before the
    /// next one.
    /// </summary>
    internal abstract class DateLiteral
    {
        protected internal IDataSource host;
        protected internal int offset;
        public abstract String Keyword();
        public abstract ConstantValue Start();
        public abstract ConstantValue End();
        protected internal DateLiteral(IDataSource source) { host = source; }
        protected internal void SetOffset(int value) { this.offset = value; }
    }

    /// <summary>
    /// Covers one calendar day: Start is midnight of the reference day and End is midnight of the
    /// following day.
    /// </summary>
    internal sealed class TodayLiteral : DateLiteral
    {
        public TodayLiteral(MongoConnection connection) : base(connection) { }
        public override String Keyword()
        {
            String result = "TODAY";
            return result;
        }

        public override ConstantValue Start()
        {
            DateTimeValue date = new DateTimeValue();

            // Rebuilding from year, month and day with zero hour, minute and second drops the time
            // of day, so every call within one day gives the same bound.
            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            // The cast requires host to be a MongoConnection, which the constructor guarantees.
            // The column culture decides the text form of the constant.
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }

        public override ConstantValue End()
        {
            DateTimeValue date = new DateTimeValue();
            // Moving one day forward before truncating makes End the next midnight, so there is no
            // gap between this period and TOMORROW's Start.
            date.AddDays(1);

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
    }

    /// <summary>
    /// YESTERDAY ends where TODAY starts: Start is the previous day's midnight and End is the
    /// reference day's midnight.
    /// </summary>
    internal sealed class YesterdayLiteral : DateLiteral
    {
        public YesterdayLiteral(MongoConnection connection) : base(connection) { }
        public override String Keyword()
        {
            String result = "YESTERDAY";
            return result;
        }
        public override ConstantValue Start()
        {
            DateTimeValue date = new DateTimeValue();
            date.AddDays(-1);

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
        public override ConstantValue End()
        {
            DateTimeValue date = new DateTimeValue();

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
    }

    /// <summary>
    /// TOMORROW runs from the next midnight to the midnight after it, one and two days ahead of the
    /// reference.
    /// </summary>
    internal sealed class TomorrowLiteral : DateLiteral
    {
        internal static int[] WeekdayOffsets;
        public TomorrowLiteral(MongoConnection connection) : base(connection) { }
        public override String Keyword()
        {
            String result = "TOMORROW";
            return result;
        }
        public override ConstantValue Start()
        {
            DateTimeValue date = new DateTimeValue();
            date.AddDays(1);

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
        public override ConstantValue End()
        {
            DateTimeValue date = new DateTimeValue();
            date.AddDays(2);

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
    }

    internal sealed class LastWeekLiteral : DateLiteral
    {
        public LastWeekLiteral(MongoConnection connection) : base(connection) { }
        public override String Keyword()
        {
            String result = "LAST_WEEK";
            return result;
        }
        public override ConstantValue Start()
        {
            DateTimeValue date = new DateTimeValue();
            // Weeks start on the day for which GetDayOfWeek returns 0. If the reference day gives
            // 3, Start goes back 10 days and End back 3 days, covering the seven days before the
            // current week.
            date.AddDays(-1 * (date.GetDayOfWeek() + 7));

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
        public override ConstantValue End()
        {
            DateTimeValue date = new DateTimeValue();
            date.AddDays(-1 * date.GetDayOfWeek());

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
    }

    internal sealed class ThisWeekLiteral : DateLiteral
    {
        public ThisWeekLiteral(MongoConnection connection) : base(connection) { }
        public override String Keyword()
        {
            String result = "THIS_WEEK";
            return result;
        }
        public override ConstantValue Start()
        {
            DateTimeValue date = new DateTimeValue();
            // Going back by the weekday number lands on the current week's first day. With a
            // weekday of 3, Start is 3 days back and End is 4 days ahead.
            date.AddDays(-1 * date.GetDayOfWeek());

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
        public override ConstantValue End()
        {
            DateTimeValue date = new DateTimeValue();
            date.AddDays(7 - date.GetDayOfWeek());

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
    }

    internal sealed class NextWeekLiteral : DateLiteral
    {
        public NextWeekLiteral(MongoConnection connection) : base(connection) { }
        public override String Keyword()
        {
            String result = "NEXT_WEEK";
            return result;
        }
        public override ConstantValue Start()
        {
            DateTimeValue date = new DateTimeValue();
            // NEXT_WEEK begins where THIS_WEEK ends. With a weekday of 3, Start is 4 days ahead
            // and End is 11 days ahead.
            date.AddDays(7 - date.GetDayOfWeek());

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
        public override ConstantValue End()
        {
            DateTimeValue date = new DateTimeValue();
            date.AddDays(7 - date.GetDayOfWeek() + 7);

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
    }

    internal sealed class LastMonthLiteral : DateLiteral
    {
        public LastMonthLiteral(MongoConnection connection) : base(connection) { }
        public override String Keyword()
        {
            String result = "LAST_MONTH";
            return result;
        }
        public override ConstantValue Start()
        {
            DateTimeValue date = new DateTimeValue();
            // The month is shifted first and the day is then forced to 1, so the reference day of
            // the month never matters. The period runs from the first of the previous month to the
            // first of the current one.
            date.AddMonths(-1);

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
        public override ConstantValue End()
        {
            DateTimeValue date = new DateTimeValue();

            // LAST_MONTH's End is the first of the current month, which is also THIS_MONTH's
            // Start.
            date = new DateTimeValue(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
    }

    internal sealed class ThisMonthLiteral : DateLiteral
    {
        public ThisMonthLiteral(MongoConnection connection) : base(connection) { }
        public override String Keyword()
        {
            String result = "THIS_MONTH";
            return result;
        }
        public override ConstantValue Start()
        {
            DateTimeValue date = new DateTimeValue();

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
        public override ConstantValue End()
        {
            DateTimeValue date = new DateTimeValue();
            // End is the first of the following month, so THIS_MONTH covers every day of the
            // current month whatever its length.
            date.AddMonths(1);

            date = new DateTimeValue(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
            ConstantValue value = new ConstantValue(ValueKind.DateTime, ((MongoConnection)host).GetColumnCulture().Format(date));
            return value;
        }
    }
}
