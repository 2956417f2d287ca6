/*
 * Gives every single-argument aggregate its result column. Evaluate accepts exactly one argument
 * and asks CreateResult for a column descriptor built from that argument's column. When
 * CreateResult returns null, Evaluate binds to the argument's mapping instead, or to
 * ColumnMapping.J() if there is no mapping. Subclasses set the result type in one of two ways:
 * they pass a fixed kind to the constructor, or they override CreateResult. Invoke returns null,
 * and the three capability flags all return true.
 */
namespace DataProviderSettings
{
    using System;

    internal abstract class AggregateFunction : FunctionDefinition
    {
        /// <summary>
        /// Both constructors pass 1 and 1 to the base. This one stores a fixed kind that
        /// CreateResult then uses in place of the argument's type.
        /// </summary>
        protected AggregateFunction(string name, int kind) : base(name, kind, 1, 1)
        {
            fixedKind = kind;
        }

        /// <summary>
        /// -99 means no fixed kind is set. The name-only constructor leaves this value in place, so
        /// the result keeps the argument column's b() type.
        /// </summary>
        private readonly int fixedKind = -99;

        protected AggregateFunction(string name) : base(name, -99, 1, 1)
        {
        }

        protected virtual IMemberLookup CreateResult(IMemberLookup[] arguments)
        {
            ColumnInfo column = arguments[0].GetColumn();
            // Returns null when the argument has no column, so Evaluate falls back to a mapping
            // binding. A fixed kind, when given, replaces the argument's type.
            return ((column == null) ? null : new ColumnBinding(new ColumnDescriptor2(-1, "", "", "", "", this.YF(), this.YF(), (fixedKind != -99) ? fixedKind : column.b(), 0, column.L(), 0, 0, false, false, false, true, true, false, false, null, null, null), null));
        }

        public override bool IsAggregate()
        {
            bool result = true;
            return result;
        }

        public override object Invoke(FunctionContext context, object[] arguments)
        {
            object result = null;
            return result;
        }

        public override bool SupportsNulls()
        {
            bool result = true;
            return result;
        }

        public override bool SupportsPartialRows()
        {
            bool result = true;
            return result;
        }

        public override IMemberLookup Evaluate(IMemberLookup[] arguments)
        {
            // An empty array or more than one argument throws. The message includes the function's
            // YF() text.
            if (arguments.Length != 1)
            {
                throw new Exception("Wrong list of parameters in the aggregate function " + this.YF());
            }
            IMemberLookup result = this.CreateResult(arguments);
            if (result != null)
            {
                return result;
            }
            ColumnMapping mapping = arguments[0].GetMapping();
            return new ColumnBinding(null, (mapping == null) ? ColumnMapping.J() : mapping);
        }

        /// <summary>
        /// The subclasses' constructors read these names. They are static fields rather than
        /// constants, so code can reassign them.
        /// </summary>
        public static string AverageFunctionName = "AVG";
        public static string StdDevFunctionName = "STDEV";
        public static string StdDevPopFunctionName = "STDEVP";
        public static string VarianceFunctionName = "VAR";
        public static string VariancePopFunctionName = "VARP";
        public static string MedianFunctionName = "MEDIAN";
        public static string SumFunctionName = "SUM";
        public static string MaxFunctionName = "MAX";
        public static string MinFunctionName = "MIN";
        public static string CountFunctionName = "COUNT";
        public static string CountBigFunctionName = "COUNT_BIG";
    }
}
