/*
 * Base for the aggregate functions, whose subclasses supply a name from the strings below plus
 * either a fixed result type code, no type code, or an argument range. ComputeAggregate checks the
 * argument count, then asks the overridable BuildTypedResult for a result typed from the first
 * argument's ow() column info. If that gives null, it wraps the first argument's oJ() operand, or
 * ExpressionOperand.r() when that is null, in an ExpressionRecord.
 */
using System;

namespace Aggregates
{
	internal abstract class AggregateFunction : FunctionBase
	{
		/// <summary>
		/// A returnType of -99 counts as no fixed type, so passing it here behaves like the
		/// name-only constructor.
		/// </summary>
		protected AggregateFunction(string name, int returnType) : base(name, returnType, 1, 1)
		{
			fixedReturnType = returnType;
		}

		/// <summary>
		/// Field initializers run before any constructor body, so the assignment in the first
		/// constructor overrides this -99 default.
		/// </summary>
		private readonly int fixedReturnType = -99;

		private readonly int maxArgumentCount = 1;

		protected AggregateFunction(string name) : base(name, -99, 1, 1)
		{
		}

		/// <summary>
		/// ComputeAggregate still requires at least one argument whatever minArguments is; with a
		/// range of 1 to 3, four arguments throw and two pass.
		/// </summary>
		protected AggregateFunction(string name, int minArguments, int maxArguments) : base(name, -99, minArguments, maxArguments)
		{
			maxArgumentCount = maxArguments;
		}

		/// <summary>
		/// A null return is what sends ComputeAggregate to its operand fallback.
		/// </summary>
		protected virtual IExpression BuildTypedResult(IExpression[] arguments)
		{
			ColumnInfo columnInfo = arguments[0].ow();
			bool flag = columnInfo == null;
			IExpression result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// Takes the fixed type code if one was given, else the argument's, and the value from
				// L(), naming the column after the function.
				int typeCode = (fixedReturnType != -99) ? fixedReturnType : columnInfo.x();
				result = new ExpressionRecord(new ColumnDefinition(-1, "", "", "", "", this.on(), this.on(), typeCode, 0, columnInfo.L(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}
			return result;
		}

		public override bool AllowsNullArguments()
		{
			return true;
		}

		public override object Evaluate(HHI context, object[] values)
		{
			object result = null;
			return result;
		}

		public override bool IsAggregate()
		{
			return true;
		}

		public override bool IsDeterministic()
		{
			return true;
		}

		public override IExpression ComputeAggregate(IExpression[] arguments)
		{
			// Throws for no argument or for more than the declared maximum.
			bool flag = arguments.Length < 1 || arguments.Length > maxArgumentCount;
			if (flag)
			{
				throw new System.Exception("Wrong list of parameters in the aggregate function " + this.on());
			}
			IExpression typedResult = this.BuildTypedResult(arguments);
			bool flag2 = typedResult != null;
			IExpression result;
			if (flag2)
			{
				result = typedResult;
			}
			else
			{
				ExpressionOperand operand = arguments[0].oJ();
				bool flag3 = operand == null;
				if (flag3)
				{
					operand = ExpressionOperand.r();
				}
				result = new ExpressionRecord(null, operand);
			}
			return result;
		}

		/// <summary>
		/// Subclass constructors pass these strings as their function names.
		/// </summary>
		public static string Average = "AVG";

		public static string StandardDeviation = "STDEV";

		public static string StandardDeviationP = "STDEVP";

		public static string Variance = "VAR";

		public static string VarianceP = "VARP";

		public static string Median = "MEDIAN";

		public static string Sum = "SUM";

		public static string Max = "MAX";

		public static string Min = "MIN";

		public static string Count = "COUNT";

		public static string CountBig = "COUNT_BIG";

		public static string StringAgg = "STRING_AGG";

		public static string Rank = "RANK";

		public static string DenseRank = "DENSE_RANK";

		public static string RowNumber = "ROW_NUMBER";

		public static string Ntile = "NTILE";

		public static string PercentRank = "PERCENT_RANK";

		public static string Lag = "LAG";
	}
}
