namespace DataProvider
{
	/// <summary>
	/// Aggregate whose state never changes with the values it receives.
	/// </summary>
	internal class PassThroughOperation : AggregateFunction4
	{
		public PassThroughOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
		}

		/// <summary>
		/// Returns the state unchanged.
		/// </summary>
		/// <param name="aState">the state</param>
		/// <param name="aObj">value to process</param>
		/// <returns>position processing state</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			/* Nothing is changed. */
			IElement retVal = aState;
			return retVal;
		}
	}
}
