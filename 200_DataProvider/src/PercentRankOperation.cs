using System;

namespace DataProvider
{
	/// <summary>
	/// Tracks rank state per row; the state starts at 0.0 and the result type is 8.
	/// </summary>
	internal class PercentRankOperation : AggregateFunction4
	{
		public PercentRankOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
		}

		/// <summary>
		/// Creates intermediate state.
		/// </summary>
		protected override Accumulator GetAccumulatorAt(IChildCollection aFirstArg, int nArgCount, bool bWindow)
		{
			Accumulator retVal = aFirstArg.Count <= nArgCount ? new VarianceAccumulator(0.0) : (Accumulator) aFirstArg.GetAt(nArgCount);
			return retVal;
		}

		/// <summary>
		/// Sets the input variables for distribution functions.
		/// </summary>
		/// <param name="sName">function name</param>
		/// <param name="aObjColumn">query column identifier</param>
		/// <param name="aParamList">function parameter constraints</param>
		/// <param name="aWindowList">window ordering specification groups</param>
		public override void OnBound(string sName, IExpression aObjColumn, IExpression aParamList, IExpression aWindowList)
		{
			if (aWindowList == null)
			{
				AggregateFunction4.RequireOrderBy(sName);
			}
		}

		/// <summary>
		/// Accumulates the rank state for the current row.
		/// </summary>
		/// <param name="aState">current function state</param>
		/// <param name="aObj">argument value</param>
		/// <returns>processing state</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			JoinTreeNode aCall = (JoinTreeNode) this.GetOwner();

			((VarianceAccumulator) aState).AccumulateVariance(aCall.GetGroupEnd(), aCall.IsLastGroup(), aCall.GetValues() != 0);

			return aState;
		}

		public override bool RequiresSorting()
		{
			bool retVal = true;
			return retVal;
		}

		/// <summary>
		/// Determines the data type of function result.
		/// </summary>
		/// <returns>data type</returns>
		public override int GetColumnPrecision()
		{
			int retVal = 8;
			return retVal;
		}
	}
}
