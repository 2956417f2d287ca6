using System;

namespace DataProvider
{
	/// <summary>
	/// Shifts values by an offset; the owner's IsSatisfied flag chooses between lag and lead order.
	/// </summary>
	internal class LagOperation : AggregateFunction4
	{
		public LagOperation(AggregateCallExpression aOperator, ConnectionSettings5 aColMeta, ICompilationContext ctx) : base(aOperator, aColMeta, ctx)
		{
			// ignore_nulls applies only when the call has options.
			this.ignoreNulls = ((JoinTreeNode) aOperator).GetOptions() != null && ((bool) ((JoinTreeNode) aOperator).GetOptions().j("ignore_nulls"));
		}

		/// <summary>
		/// Initialize function call.
		/// </summary>
		///<param name="aParams">list of query parameters</param>
		private void Initialize(RecordList2<IElement> aParams)
		{
			// Initialise re-runs while IsSatisfied is true, because initialized stays false then.
			if (this.initialized)
			{
				return;
			}

			// Offset defaults to 1 when no parameter is given; a negative offset is rejected.
			this.offset = aParams == null || aParams.Length() < 1 ? 1 : this.GetContext().GetConverter(true).Vi(aParams.GetAt(0).GetValue(), 1);

			if (this.offset < 0)
			{
				throw new Exception("Offset parameter for LAG function cannot be a negative value.");
			}

			// The default value is converted to the function's result type; without a second
			// parameter it stays null.
			this.defaultValue = aParams == null || aParams.Length() < 2 ? null : this.GetContext().GetMatcher(true).eZ(this.GetContext().GetMatcher(true).Qe(aParams.GetAt(1).GetValue()), this.GetColumnPrecision(), this.GetColumnScale(this.GetColumnPrecision(), true));
			this.initialized = !this.GetOwner().IsSatisfied();
		}

		/// <summary>
		/// Gets correct value.
		/// </summary>
		///<param name="aValue">value to check</param>
		/// <returns>value to be used</returns>
		private object ResolveValue(object aValue)
		{
			object valueUsed;

			// With ignore_nulls a null is replaced by the last non-null value seen.
			if (this.ignoreNulls)
			{
				if (aValue != null)
				{
					this.lastValue = aValue;
				}
				else
				{
					aValue = this.lastValue;
				}
			}

			valueUsed = aValue;
			return valueUsed;
		}

		protected override Accumulator GetAccumulatorAt(IChildCollection aFirstArg, int nArgCount, bool bWindow)
		{
			Accumulator retVal = aFirstArg.Count <= nArgCount ? new LagBuffer(null) : (Accumulator) aFirstArg.GetAt(nArgCount);
			return retVal;
		}

		/// <summary>
		/// Sets the input variables for LAG() function.
		/// </summary>
		/// <param name="sName">function name</param>
		/// <param name="aObjColumn">query column identifier</param>
		/// <param name="aParamList">column parameter list (offset and window ordering specification for LAG and LEAD functions)</param>
		/// <param name="aWindowList">window ordering specification groups</param>
		public override void OnBound(string sName, IExpression aObjColumn, IExpression aParamList, IExpression aWindowList)
		{
			// The function needs an ORDER BY window specification.
			if (aWindowList == null)
			{
				AggregateFunction4.RequireOrderBy(sName);
			}
		}

		/// <summary>
		/// Pushes the current value into the lag buffer.
		/// </summary>
		/// <param name="aState">current function state</param>
		/// <param name="aObj">argument value</param>
		/// <returns>processing state</returns>
		protected override IElement CombineValue(Accumulator aState, IElement aObj)
		{
			JoinTreeNode aCall = (JoinTreeNode) this.GetOwner();

			this.Initialize(((AggregateCallExpression) aCall).GetValues());

			// The remembered value is cleared at the last group so it does not carry into the next
			// partition.
			if (aCall.IsLastGroup())
			{
				this.lastValue = null;
			}

			if (this.GetOwner().IsSatisfied())
			{
				((LagBuffer) aState).PushLag(this.ResolveValue(aObj.GetValue()), this.offset, this.defaultValue);
			}
			else
			{
				((LagBuffer) aState).PushLead(this.ResolveValue(aObj.GetValue()), this.offset, this.defaultValue);
			}

			return aState;
		}

		public override bool RejectsEmptyValues()
		{
			bool retVal = false;
			return retVal;
		}

		public override bool RequiresSorting()
		{
			bool retVal = false;
			return retVal;
		}

		private int offset = 0;
		private object defaultValue;
		private bool initialized;
		private readonly bool ignoreNulls;
		private object lastValue = null;
	}
}
