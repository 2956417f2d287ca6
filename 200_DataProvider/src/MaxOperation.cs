using System;

namespace DataProvider
{
	/// <summary>
	/// Keeps the value for which the state compares above the incoming one, or the first value when
	/// empty.
	/// </summary>
	internal class MaxOperation : AggregateFunction4
	{
		public MaxOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
		}

		/// <summary>
		/// Process the arguments, keeps the selected extreme value.
		/// </summary>
		/// <param name="aState">max state</param>
		/// <param name="aObj">value to be used</param>
		/// <returns>state after</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			// The state is replaced only when it compares above the incoming value.
			IElement
			aMax = aState.IsEmpty() ? aObj : aState.CompareTo(aObj, this.GetContext()) > 0 ? aObj : aState;
			aState.SetValue(aMax.GetValue());

			return aState;
		}

		public override bool RequiresSorting()
		{
			bool retVal = true;
			return retVal;
		}
	}
}
