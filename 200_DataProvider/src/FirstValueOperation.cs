using System;

namespace DataProvider
{
	/// <summary>
	/// Collects values of supported types; the type check is done once on the first non-empty
	/// value.
	/// </summary>
	internal class FirstValueOperation : OffsetOperation
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public FirstValueOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
		}

		/// <summary>
		/// Creates intermediate state.
		/// </summary>
		///<param name="aFirstArg">argument to use</param>
		///<param name="nArgCount">number of arguments provided</param>
		///<param name="bWindow">window function requirement</param>
		/// <returns>new state of the function</returns>
		protected override Accumulator GetAccumulatorAt(IChildCollection aFirstArg, int nArgCount, bool bWindow)
		{
			Accumulator retVal = aFirstArg.Count <= nArgCount ? new ListAccumulator() : (Accumulator) aFirstArg.GetAt(nArgCount);
			return retVal;
		}

		/// <summary>
		/// Collects the value if its type is supported.
		/// </summary>
		/// <param name="aState">list state</param>
		/// <param name="aObj">value to be used</param>
		/// <returns>state after</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			// Once set by the first non-empty value, the flag applies to every later value.
			if (this.isFirst && !aObj.IsEmpty())
			{
				int type = aObj.GetHash();
				this.isSupportedType = type == BoundFactory.DefaultSettings.M.s() || type == BoundFactory.DefaultSettings.w.s() || type == BoundFactory.DefaultSettings.G.s() || BoundFactory.DefaultSettings.A(type);
				this.isFirst = false;
			}

			if (this.isSupportedType)
			{
				aState.SetValue(aObj);
			}

			return aState;
		}

		protected override IElement GetResult(Accumulator aState)
		{
			ListAccumulator aCrs;

			if (aState == null || aState.IsEmpty())
			{
				return aState;
			}

			aCrs = (ListAccumulator) aState;
			// Empty states are returned unchanged; otherwise the list is finished with the result
			// type.
			aCrs.Finish(this.GetColumnPrecision(), this.GetContext());

			return aState;
		}

		private bool isSupportedType = false;
		private bool isFirst = true;
	}
}
