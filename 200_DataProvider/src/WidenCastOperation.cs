/*
 * Running aggregate that seeds its state from the first value, widening some narrow integer types.
 * Each later value goes to BoundFactory.H together with the state, and the returned value is
 * stored. GetColumnPrecision maps base code 14 to 11 and codes 10 or 11 to 12. The scale and
 * length overrides pass whether the type code is not 7 as their option flag.
 */
namespace DataProvider
{
	internal class WidenCastOperation : AggregateFunction4
	{
		public WidenCastOperation(AggregateCallExpression aFunToDo, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aFunToDo, aColMeta, ctx)
		{
		}

		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			bool bIsEmpty = aState.IsEmpty();
			object aResult;
			int nTypNum;

			// Only the first value is widened. Each cast unboxes, so the boxed value must be
			// exactly the source type of its cast, or InvalidCastException is thrown.
			if (bIsEmpty)
			{
				aResult = aObj.GetValue();
				nTypNum = aObj.GetHash();

				if (nTypNum == BoundFactory.DefaultSettings.k.s())
				{
					aResult = (long) ((int) aResult);
				}
				else if (nTypNum == BoundFactory.DefaultSettings.T.s())
				{
					aResult = (long) ((short) aResult);
				}
				else if (nTypNum == BoundFactory.DefaultSettings.U.s())
				{
					// Signedness is kept: signed types widen to signed and unsigned to unsigned,
					// with sbyte and byte stopping at 32 bits.
					aResult = (int) ((sbyte) aResult);
				}
				else if (nTypNum == BoundFactory.DefaultSettings.y.s())
				{
					aResult = (ulong) ((uint) aResult);
				}
				else if (nTypNum == BoundFactory.DefaultSettings.B.s())
				{
					aResult = (ulong) ((ushort) aResult);
				}
				else if (nTypNum == BoundFactory.DefaultSettings.o.s())
				{
					aResult = (uint) ((byte) aResult);
				}

				aState.SetValue(aResult);
			}
			else
			{
				aState.SetValue(BoundFactory.H(aState, aObj, this.GetContext()).GetValue());
			}

			// Increment runs on both branches, so the first value is counted too.
			aState.Increment();

			return aState;
		}

		public override int GetColumnPrecision()
		{
			int nTypNum = base.GetColumnPrecision();
			int retVal;

			switch (nTypNum)
			{
			case 14:
				retVal = 11;
				break;
			case 10:
			case 11:
				retVal = 12;
				break;
			default:
				retVal = nTypNum;
				break;
			}

			return retVal;
		}

		/// <summary>
		/// Determines the data type of function result.
		/// </summary>
		/// <param name="nArgType">type of argument</param>
		/// <param name="aOptions">function call options</param>
		/// <returns>data type</returns>
		public override int GetColumnScale(int nArgType, bool aOptions)
		{
			int retVal = base.GetColumnScale(nArgType, nArgType != 7);
			return retVal;
		}

		/// <summary>
		/// Determines the data type of function result.
		/// </summary>
		/// <param name="nArgTypeL">type of 1st argument</param>
		/// <param name="nArgTypeR">type of 2nd argument</param>
		/// <param name="aOptions">function call options</param>
		/// <returns>data type</returns>
		public override int GetColumnLength(int nArgTypeL, int nArgTypeR, bool aOptions)
		{
			int retVal = base.GetColumnLength(nArgTypeL, nArgTypeR, nArgTypeL != 7);
			return retVal;
		}

		public override bool RequiresSorting()
		{
			bool retVal = true;
			return retVal;
		}
	}
}
