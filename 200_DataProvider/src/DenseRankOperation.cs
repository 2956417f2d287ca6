/*
 * Ranking operation that keeps RankOperation's window check, combining step and result type, but
 * starts from its own counter state.
 */
using System;

namespace DataProvider
{
	internal class DenseRankOperation : RankOperation
	{
		public DenseRankOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx, true)
		{
		}

		/// <summary>
		/// Creates intermediate state.
		/// </summary>
		protected override Accumulator GetAccumulatorAt(IChildCollection aFirstArg, int nArgCount, bool bWindow)
		{
			// An existing state at position nArgCount is reused; otherwise a new FinalCounter
			// replaces the counter the base pop flag would choose.
			Accumulator retVal = aFirstArg.Count <= nArgCount ? new FinalCounter() : (Accumulator) aFirstArg.GetAt(nArgCount);
			return retVal;
		}
	}
}
