using System;

namespace DataProvider
{
	/// <summary>
	/// Appends non-empty values to a concatenated state; empty values are skipped. Result type is
	/// 16.
	/// </summary>
	internal class NthValueOperation : AggregateFunction4
	{
		public NthValueOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
		}

		/// <summary>
		/// Creates intermediate state.
		/// </summary>
		/// <param name="nArgCount">number of arguments provided</param>
		/// <param name="bWindow">window function requirement</param>
		/// <returns>new state of the function</returns>
		protected override Accumulator GetAccumulatorAt(IChildCollection aFirstArg, int nArgCount, bool bWindow)
		{
			Accumulator retVal = aFirstArg.Count <= nArgCount ? new ConcatAccumulator() : (Accumulator) aFirstArg.GetAt(nArgCount);
			return retVal;
		}

		/// <summary>
		/// Appends a non-empty value to the state.
		/// </summary>
		/// <param name="aState">the state</param>
		/// <param name="aObj">value to process</param>
		/// <returns>processing state</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			IElement retVal;

			if (aObj.IsEmpty())
			{
				retVal = aState;
				return retVal;
			}

			((ConcatAccumulator) aState).AppendValue(aObj, this.GetOwner().GetValues(), this.GetContext());
			retVal = aState;

			return retVal;
		}

		/// <summary>
		/// Determines the data type of function result.
		/// </summary>
		/// <returns>data type</returns>
		public override int GetColumnPrecision()
		{
			int retVal = 16;
			return retVal;
		}
	}
}
