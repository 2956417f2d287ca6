using System;

namespace DataProvider
{
	/// <summary>
	/// Counting function; in a window the state is left as is, otherwise each row raises the count.
	/// </summary>
	internal class ValueReaderOperation : AggregateFunction4
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ValueReaderOperation(AggregateCallExpression aOperator, ICompilationContext ctx) : base(aOperator, null, ctx)
		{
		}

		/// <summary>
		/// Gets the count value.
		/// </summary>
		/// <param name="aState">intermediate state</param>
		protected virtual object ReadValue(Accumulator aState)
		{
			// The count is narrowed to int, matching result type 11.
			object retVal = (int) aState.GetCount();
			return retVal;
		}

		/// <summary>
		/// Creates intermediate state.
		/// </summary>
		protected override Accumulator GetAccumulatorAt(IChildCollection aFirstArg, int nArgCount, bool bWindow)
		{
			this.isWindow = bWindow;
			// A new state starts at 0 when no state is stored at the argument position.
			Accumulator retVal = aFirstArg.Count <= nArgCount ? new ValueWrapper((object) 0) : (Accumulator) aFirstArg.GetAt(nArgCount);
			return retVal;
		}

		/// <summary>
		/// Called to process the arguments.
		/// </summary>
		/// <param name="aState">internal state to be used</param>
		/// <param name="aObj">value to be used</param>
		/// <returns>state after</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			IElement retVal;

			// In window mode nothing is counted here.
			if (this.isWindow)
			{
				retVal = aState;
				return retVal;
			}

			aState.Increment();
			aState.SetValue(this.ReadValue(aState));
			retVal = aState;

			return retVal;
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
			int retVal = 11;
			return retVal;
		}

		private bool isWindow;
	}
}
