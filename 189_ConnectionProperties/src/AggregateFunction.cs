using System;

namespace ConnectionProperties
{
	// generic aggregate operator container
	internal abstract class AggregateFunction: crL {

		// protected constructor 1/3
		protected AggregateFunction(string name, int code): base( name, code, 1, 1 ) { fixedCode = code; }

		private readonly int fixedCode = -99;

		// protected constructor 2/3
		protected AggregateFunction( string name ): base( name, -99, 1, 1 ) {}

		// protected constructor 3/3
		protected AggregateFunction( string name, int minArguments, int maxArguments ): base( name, -99, minArguments, maxArguments ) {}


		protected virtual IExpressionNode BuildColumnPlaceholder( IExpressionNode[] arguments ) {
			ColumnInfo column = arguments[0].GetValue();
			// A column argument gives a result column named after the function with the fixed type
			// if one was given, else the argument's type; without a column the caller falls back to
			// the argument's expression type.
			IExpressionNode result = ( column == null ) ? null : new crx( new ColumnDefinition(-1,"","","","",fW(),fW(),( fixedCode != -99 ) ? fixedCode : column.p(),0,column.t(),0,0,false,false,false,true,true,false,false,null,null,null), null );
			return result;
		}





		// base overrides
		public override bool SupportsDistinct() { bool result = true; return result; }
		public override bool AllowsNullInput() { bool result = true; return result; }
		public override bool ReturnsSingleValue() { bool result = true; return result; }

		/// <summary>
		/// Always null: aggregate values are not evaluated through this method.
		/// </summary>
		public override object EvaluateValue( ccw context, object[] values ) { object result = null;  return result; }


		// expression inference
		public override IExpressionNode Aggregate( IExpressionNode[] arguments ) {

			// Every aggregate handled here takes exactly one argument, even when the constructor
			// allows a wider range.
			if ( arguments.Length != 1 )
				throw new System.Exception( "Wrong list of parameters in the aggregate function " + fW() );

			IExpressionNode placeholder = BuildColumnPlaceholder( arguments ),
				result;

			if ( placeholder != null )
				result = placeholder;
			else {
				ProviderDefaults type = arguments[0].GetType();
				if ( type == null )
					type = ProviderDefaults.p();

				result = new crx( null, type );
			}

			return result;
		}


		// identifiers
		public static string AvgName = "AVG";
		public static string StdevName = "STDEV",
			StdevpName = "STDEVP",
			VarName = "VAR",
			VarpName = "VARP",
			MedianName = "MEDIAN";

		public static string SumName = "SUM";
		public static string MaxName = "MAX",
			MinName = "MIN";

		public static string CountName = "COUNT",
			CountBigName = "COUNT_BIG",
			StringAggName = "STRING_AGG";

		public static string RankName = "RANK",		// numbering functions
			DenseRankName = "DENSE_RANK",
			RowNumberName = "ROW_NUMBER",
			NtileName = "NTILE",
			PercentRankName = "PERCENT_RANK",
			LagName = "LAG";
	}
}
