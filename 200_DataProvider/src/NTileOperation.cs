using System;

namespace DataProvider
{
	/// <summary>
	/// Splits ordered rows into the requested number of buckets; the state starts at 1.
	/// </summary>
	internal class NTileOperation : AggregateFunction4
	{
		public NTileOperation(AggregateCallExpression aFunToDo, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aFunToDo, aColMeta, ctx)
		{
		}

		/// <summary>
		/// Creates intermediate state.
		/// </summary>
		protected override Accumulator GetAccumulatorAt(IChildCollection aFirstArg, int nArgCount, bool bWindow)
		{
			Accumulator retVal = aFirstArg.Count <= nArgCount ? new RangeAccumulator(1L) : (Accumulator) aFirstArg.GetAt(nArgCount);
			return retVal;
		}

		/// <summary>
		/// Sets the input variables for NTILE() statistical distribution function.
		/// </summary>
		/// <param name="sName">function name</param>
		/// <param name="aObjColumn">query column identifier</param>
		/// <param name="aParamList">function parameter constraints (must be empty)</param>
		/// <param name="aWindowList">window ordering specification groups</param>
		public override void OnBound(string sName, IExpression aObjColumn, IExpression aParamList, IExpression aWindowList)
		{
			if (aWindowList == null)
			{
				AggregateFunction4.RequireOrderBy(sName);
			}

			// The argument must be a literal AliasedOperator.
			if (!(aObjColumn is AliasedOperator && aObjColumn.IsLiteral()))
			{
				throw new Exception("Only an outer scope or standalone expressions and sub-queries are allowed in the function 'NTILE'");
			}
		}

		/// <summary>
		/// Accumulates the bucket count for the current row.
		/// </summary>
		/// <param name="aState">current function state</param>
		/// <param name="aObj">argument value</param>
		/// <returns>processing state</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			// Only type 11 (unboxed as int) or 12 (unboxed as long) is accepted, and only values
			// above zero; e.g. 0 or -2 throws.
			int nArgType = aObj.GetDepth();

			if (nArgType != 11 && nArgType != 12)
			{
				throw new Exception("Only constant integer value is allowed in the 'NTILE' argument.");
			}

			long nArgValue = (nArgType == 11) ? ((int) aObj.GetValue()) : ((long) aObj.GetValue());

			if (nArgValue <= 0)
			{
				throw new Exception("Function 'NTILE' takes only positive integer values");
			}

			JoinTreeNode aDesc = (JoinTreeNode) this.GetOwner();

			((RangeAccumulator) aState).Accumulate(nArgValue, aDesc.GetGroupEnd(), aDesc.IsLastGroup());

			return aState;
		}
	}
}
