namespace DataProvider
{
	/// <summary>
	/// Same counting, but the count is returned as long, matching type 12.
	/// </summary>
	internal class RawValueOperation : ValueReaderOperation
	{
		public RawValueOperation(AggregateCallExpression aOperator, ICompilationContext ctx) : base(aOperator, ctx)
		{
		}

		/// <summary>
		/// Gets the count value.
		/// </summary>
		/// <param name="aState">intermediate state</param>
		protected override object ReadValue(Accumulator aState)
		{
			object retVal = aState.GetCount();
			return retVal;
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
	}
}
