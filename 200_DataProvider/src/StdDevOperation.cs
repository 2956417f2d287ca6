using System;

namespace DataProvider
{
	/// <summary>
	/// Updates a running mean and sums products of deviations; OffsetOperation then divides the sum
	/// by the count.
	/// </summary>
	internal class StdDevOperation : OffsetOperation
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public StdDevOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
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
			Accumulator retVal = aFirstArg.Count <= nArgCount ? new StateAccumulator() : (Accumulator) aFirstArg.GetAt(nArgCount);
			return retVal;
		}

		/// <summary>
		/// Accumulates the running mean and the sum of squared deviations.
		/// </summary>
		/// <param name="aState">deviation state</param>
		/// <param name="aObj">value to be used</param>
		/// <returns>state after</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			StateAccumulator
			stdState = (StateAccumulator) aState;
			long count = stdState.GetCount();
			++count;
			IElement
			avgState = stdState.GetInner();
			// Each value's deviation from the old mean is multiplied by its deviation from the new
			// mean; the sum divided by n is the variance. E.g. values 2 and 4: 0 then
			// (4-2)*(4-3)=2, 2/2=1.
			IElement sub = BoundFactory.T(aObj, avgState, this.GetContext());
			avgState = BoundFactory.H(avgState, BoundFactory.o(sub, count), this.GetContext());
			stdState.SetInner(avgState);
			IElement
			newSub = BoundFactory.T(aObj, avgState, this.GetContext());
			object
			v1 = sub.GetValue();
			object
			v2 = newSub.GetValue();
			IElement push;

			// Decimal math is kept only when both deviations are decimal; otherwise both go to
			// double.
			if (v1 is decimal && v2 is decimal)
			{
				push = new ValueHolder2((object) (((decimal) v1) * ((decimal) v2)));
			}
			else
			{
				double
				dblV1 = (v1 is decimal) ? decimal.ToDouble((decimal) v1) : ((double) v1);
				double
				dblV2 = (v2 is decimal) ? decimal.ToDouble((decimal) v2) : ((double) v2);
				push = new ValueHolder2((object) (dblV1 * dblV2));
			}

			aState.SetValue(aState.IsEmpty() ? push.GetValue() : BoundFactory.H(aState, push, this.GetContext()).GetValue());
			aState.Increment();

			return aState;
		}

		/// <summary>
		/// Determines the result value.
		/// </summary>
		/// <param name="aObj">computed value</param>
		/// <returns>result value</returns>
		protected override object GetValueObject(IElement aObj)
		{
			object retVal = aObj.GetValue();
			return retVal;
		}

		protected object ComputeRoot(IElement aObj)
		{
			object retVal;

			// An empty result yields null; decimal values are rooted through double and converted
			// back.
			if (aObj.IsEmpty())
			{
				retVal = null;
			}
			else
			{
				object val = aObj.GetValue();

				if (val is decimal)
				{
					retVal = ((decimal) ((double) System.Math.Sqrt(decimal.ToDouble((decimal) val))));
				}
				else
				{
					retVal = System.Math.Sqrt((double) val);
				}
			}

			return retVal;
		}
	}
}
