namespace DataProvider
{
	/// <summary>
	/// Rank function; the flag chooses between a running and a simple counter as new state.
	/// </summary>
	internal class RankOperation : AggregateFunction4
	{
		public RankOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx, bool bPop) : base(aOperator, aColMeta, ctx)
		{
			this.pop = bPop;
		}

		/// <summary>
		/// Checks the window specification of the ranking function.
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
		/// Creates intermediate state.
		/// </summary>
		protected override Accumulator GetAccumulatorAt(IChildCollection aFirstArg, int nArgCount, bool bWindow)
		{
			Accumulator retVal;

			// A state stored at the argument position is reused before a new counter is made.
			if (aFirstArg.Count > nArgCount)
			{
				retVal = (Accumulator) aFirstArg.GetAt(nArgCount);
			}
			else if (!this.pop)
			{
				retVal = new RunningCounter();
			}
			else
			{
				retVal = new SimpleCounter();
			}

			return retVal;
		}

		/// <summary>
		/// Advances the rank counter for the current row.
		/// </summary>
		/// <param name="aState">current function state</param>
		/// <param name="aObj">argument value</param>
		/// <returns>processing state</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			JoinTreeNode aCall = (JoinTreeNode) this.GetOwner();

			((RunningCounter) aState).Advance(aCall.GetValues(), aCall.IsLastGroup(), this.GetContext());

			return aState;
		}

		/// <summary>
		/// Determines the data type of function result.
		/// </summary>
		/// <returns>data type</returns>
		public override int GetColumnPrecision()
		{
			int retVal = 12;
			return retVal;
		}

		private bool pop;
	}
}
