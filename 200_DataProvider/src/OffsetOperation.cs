namespace DataProvider
{
	/// <summary>
	/// Divides the accumulated value by a position taken from the state; subclasses change the
	/// divisor and the result value.
	/// </summary>
	internal class OffsetOperation : WidenCastOperation
	{
		public OffsetOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
		}

		/// <summary>
		/// Gets the count used for the result.
		/// </summary>
		/// <param name="aState">state to read</param>
		protected virtual long GetPosition(Accumulator aState)
		{
			long retVal = aState.GetCount();
			return retVal;
		}

		/// <summary>
		/// Determines the result value.
		/// </summary>
		/// <param name="aObj">computed value</param>
		protected virtual object GetValueObject(IElement aObj)
		{
			object retVal = aObj.GetValue();
			return retVal;
		}

		/// <summary>
		/// Computes the final result.
		/// </summary>
		/// <param name="aState">internal state to be used</param>
		/// <returns>state after</returns>
		protected override IElement GetResult(Accumulator aState)
		{
			IElement aCalc;

			// Null or empty states are returned unchanged, so no division by a zero count happens.
			if (aState == null || aState.IsEmpty())
			{
				return aState;
			}

			aCalc = BoundFactory.o(aState, this.GetPosition(aState));
			aState.SetValue(this.GetValueObject(aCalc));

			return aState;
		}

		/// <summary>
		/// Determines the data type of function result.
		/// </summary>
		/// <returns>data type</returns>
		public override int GetColumnPrecision()
		{
			// -99 marks the precision as not yet computed; it is then cached.
			if (columnPrecision != -99)
			{
				return columnPrecision;
			}

			int nSumType = base.GetColumnPrecision();
			// Type 7 is kept; every other type yields 8.
			columnPrecision = ((nSumType == 7) ? 7 : 8);

			return columnPrecision;
		}

		private int columnPrecision = -99;
	}
}
