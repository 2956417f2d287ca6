/*
 * Names an ExpressionWrapper2 so a wrapped query can sit in a column list. It never resolves,
 * never matches a name and evaluates to the shared null DataValue.
 */
namespace QueryEngine
{
	internal sealed class ExpressionReference : NamedExpression, IDescriptorWriter
	{
		private readonly ExpressionWrapper2 wrapper;

		public ExpressionReference(ExpressionWrapper2 wrapperExpression) : base(null, null)
		{
			wrapper = wrapperExpression;
		}

		/// <summary>
		/// The alias is passed as both base arguments.
		/// </summary>
		public ExpressionReference(string alias, ExpressionWrapper2 wrapperExpression) : base(alias, alias)
		{
			wrapper = wrapperExpression;
		}

		public override SqlExpression Inner()
		{
			return wrapper;
		}

		public override object Clone()
		{
			// The copy shares the same wrapper instance rather than cloning it.
			ExpressionReference result = new ExpressionReference(this.Alias(), wrapper);
			result.CopyFrom(this);
			return result;
		}

		public override bool Equals(string name)
		{
			bool result = false;
			return result;
		}

		public override bool IsResolved()
		{
			return false;
		}

		public override DataValue Evaluate()
		{
			return DataValue.GetNullValue();
		}

		public override bool IsRenamed()
		{
			bool result;
			if (this.Alias() != null)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
