/*
 * Defines the aggregate and window functions the query layer can call and works out the column
 * type each one yields. Evaluate checks the argument count, then asks BuildResultType for a result
 * column built from the first argument's column info. Subclasses change only the name, a fixed
 * result type, the argument limit, or the type mapping in an override. When the first argument has
 * no column info, the result carries that argument's data type or a default.
 */
namespace Ado.Email
{
	using System;

	using Ado.Email.db.query;

    /// <summary>
    /// Base for every function here. The base class receives the name, a data type and the argument
    /// bounds, while this class keeps its own copies of the fixed type and the upper bound for
    /// BuildResultType and Evaluate.
    /// </summary>
    internal abstract class AggregateFunction : AggregateBase
    {
        protected AggregateFunction(string name, int dataType) : base (name, dataType, 1, 1)
        { fixedDataType = dataType; }

        /// <summary>
        /// The value -99 means no fixed result type was given, so the result follows the argument's
        /// SQL type. Only the (name, dataType) constructor replaces it.
        /// </summary>
        private readonly int fixedDataType = -99;

        /// <summary>
        /// This is the upper bound that Evaluate enforces, and it stays 1 unless the (name,
        /// minArgs, maxArgs) constructor is used. The lower bound Evaluate checks is always 1,
        /// whatever minArgs is passed to the base.
        /// </summary>
        private readonly int maxArgCount = 1;

        protected AggregateFunction(string name) : base(name, -99, 1, 1)
        { }

        protected AggregateFunction(string name, int minArgs, int maxArgs) : base(name, -99, minArgs, maxArgs)
        { maxArgCount = maxArgs; }

        protected virtual QueryExpression BuildResultType(QueryExpression[] parameters)
        {
            ColumnInfo column = parameters[0].GetColumnInfo();
            // The result column takes the fixed type if one was given, else the argument's SQL type,
            // and copies the argument's size under the function's own name. It returns null when
            // the argument has no column info, which makes Evaluate fall back to the argument's data
            // type.
            return (column == null) ? null : new ScalarExpression(new ColumnDescriptor2(-1, "", "", "", "", GetFunctionName(), GetFunctionName(), (fixedDataType != -99) ? fixedDataType : column.GetSqlType(), 0, column.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }

        public override bool IsAggregate()
        {
            return true;
        }

        public override object ComputeValue(EvaluationContext context, object[] arguments)
        {
            object result = null;
            return result;
        }

        public override bool AllowsDistinct()
        {
            return true;
        }

        public override bool IsWindowable()
        {
            return true;
        }

        /// <summary>
        /// From one argument up to the declared maximum are accepted. LagFunction declares 1 to 3
        /// arguments.
        /// </summary>
        public override QueryExpression Evaluate(QueryExpression[] parameters)
        {
            if (parameters.Length < 1 || parameters.Length > maxArgCount)
            {
                throw new System.Exception("Wrong list of parameters in the aggregate function " + GetFunctionName());
            }

            QueryExpression result = BuildResultType(parameters);
            if (result != null)
            {
                return result;
            }
            else
            {
                // This is the fallback when there is no column info. A COUNT whose argument lacks
                // column info therefore gets the argument's data type, not its fixed type 11.
                DataTypeInfo dataType = parameters[0].GetDataTypeInfo();
                if (dataType == null)
                {
                    // The result still gets a typed expression when the argument reports no data
                    // type.
                    dataType = DataTypeInfo.CreateDefault();
                }
                return new ScalarExpression(null, dataType);
            }
        }

        /// <summary>
        /// Each subclass below passes one of these names to its base constructor.
        /// </summary>
        public static string AvgName = "AVG",
        StDevName = "STDEV",
        StDevPName = "STDEVP",
        VarName = "VAR",
        VarPName = "VARP",
        MedianName = "MEDIAN",
        SumName = "SUM",
        MaxName = "MAX",
        MinName = "MIN",
        CountName = "COUNT",
        CountBigName = "COUNT_BIG",
        StringAggName = "STRING_AGG",
        RankName = "RANK",
        DenseRankName = "DENSE_RANK",
        RowNumberName = "ROW_NUMBER",
        NTileName = "NTILE",
        PercentRankName = "PERCENT_RANK",
        LagName = "LAG";
    }

    internal sealed class CountFunction : AggregateFunction
    {
        /// <summary>
        /// COUNT fixes its result type at 11 whatever the argument's SQL type, provided the
        /// argument has column info.
        /// </summary>
        public CountFunction() : base(AggregateFunction.CountName, 11)
        { }
    }

    internal sealed class CountBigFunction : AggregateFunction
    {
        public CountBigFunction() : base(AggregateFunction.CountBigName, 12)
        { }
    }

    internal sealed class SumFunction : AggregateFunction
    {
        public SumFunction() : base(AggregateFunction.SumName)
        { }
        
        /// <summary>
        /// SUM has no fixed type, so this override replaces the base mapping. Type 14 becomes 11,
        /// types 10 and 11 both become 12, and every other type passes through. An argument of type
        /// 11 gives a result of type 12, while type 14 gives 11 and not 12, because the switch is
        /// applied only once.
        /// </summary>
        protected override QueryExpression BuildResultType(QueryExpression[] parameters)
        {
            ColumnInfo column = parameters[0].GetColumnInfo();
            if (column == null)
            {
                return null;
            }

            int sqlType = column.GetSqlType();
            switch (sqlType)
            {
                case 14:
                    sqlType = 11;
                    break;
                case 10:
                case 11:
                    sqlType = 12;
                    break;
            }

            return new ScalarExpression(new ColumnDescriptor2(-1, "", "", "", "", GetFunctionName(), GetFunctionName(), sqlType, 0, column.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }
    }

    internal class AverageFunction : AggregateFunction
    {
        public AverageFunction() : base(AggregateFunction.AvgName)
        { }

        protected AverageFunction(string name) : base(name) { }

        /// <summary>
        /// Type 7 is kept and every other SQL type becomes 8, so an argument of type 12 gives a
        /// result of type 8. MEDIAN, STDEV, STDEVP, VAR and VARP inherit this mapping through the
        /// protected constructor.
        /// </summary>
        protected override QueryExpression BuildResultType(QueryExpression[] parameters)
        {
            ColumnInfo column = parameters[0].GetColumnInfo();
            if (column == null)
            {
                return null;
            }

            int sqlType = column.GetSqlType();
            switch (sqlType)
            {
                case 7:
                    break;
                default:
                    sqlType = 8;
                    break;
            }

            return new ScalarExpression(new ColumnDescriptor2(-1, "", "", "", "", GetFunctionName(), GetFunctionName(), sqlType, 0, column.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }
    }

    internal sealed class MedianFunction : AverageFunction
    {
        public MedianFunction() : base(AggregateFunction.MedianName)
        { }
    }

    internal sealed class StDevFunction : AverageFunction
    {
        public StDevFunction() : base(AggregateFunction.StDevName)
        { }
    }

    internal sealed class StDevPFunction : AverageFunction
    {
        public StDevPFunction() : base(AggregateFunction.StDevPName)
        { }
    }

    internal sealed class VarFunction : AverageFunction
    {
        public VarFunction() : base(AggregateFunction.VarName)
        { }
    }

    internal sealed class VarPFunction : AverageFunction
    {
        public VarPFunction() : base(AggregateFunction.VarPName)
        { }
    }

    /// <summary>
    /// MIN and MAX fix no type, so their result copies the argument's SQL type and size.
    /// </summary>
    internal sealed class MinFunction : AggregateFunction
    {
        public MinFunction() : base(AggregateFunction.MinName)
        { }
    }

    internal sealed class MaxFunction : AggregateFunction
    {
        public MaxFunction() : base(AggregateFunction.MaxName)
        { }
    }

    internal sealed class StringAggFunction : AggregateFunction
    {
        public StringAggFunction() : base(AggregateFunction.StringAggName, 16)
        { }
    }

   /// <summary>
   /// The ranking functions share the fixed type 12 with COUNT_BIG. Each one still needs exactly
   /// one argument, since Evaluate rejects an empty list.
   /// </summary>
   internal sealed class RankFunction : AggregateFunction
	{
		public RankFunction() : base(AggregateFunction.RankName, 12)
		{}
	}

	internal sealed class DenseRankFunction : AggregateFunction
	{
		public DenseRankFunction() : base(AggregateFunction.DenseRankName, 12)
		{ }
	}

	internal sealed class RowNumberFunction : AggregateFunction
	{
		public RowNumberFunction() : base(AggregateFunction.RowNumberName, 12)
		{}
	}

    internal sealed class NTileFunction : AggregateFunction
	{
		public NTileFunction() : base(AggregateFunction.NTileName, 12)
		{}
	}

	internal sealed class PercentRankFunction : AggregateFunction
	{
		public PercentRankFunction() : base(AggregateFunction.PercentRankName, 8)
		{}
	}

	internal sealed class LagFunction : AggregateFunction
	{
		/// <summary>
		/// LAG is the only function that widens the upper bound. With no fixed type, its result
		/// follows the first argument's type.
		/// </summary>
		public LagFunction() : base(AggregateFunction.LagName, 1, 3)
		{}
	}
}
