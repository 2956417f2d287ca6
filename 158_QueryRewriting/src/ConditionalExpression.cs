using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// This expression yields trueValue's result only when the condition holds. Otherwise it
	/// returns the shared NoValue sentinel, so a false condition can be told apart from a null
	/// result.
	/// </summary>
	internal sealed class ConditionalExpression : Hl
	{
		public ConditionalExpression(ColumnSource condition, ColumnSource trueValue)
		{
			this.condition = condition;
			this.trueValue = trueValue;
		}

		public ColumnSource GetCondition()
		{
			return this.condition;
		}

		public ColumnSource GetTrueValue()
		{
			return this.trueValue;
		}

		public override object Evaluate(IMetadataSource2 source, DataReaderWrapper reader)
		{
			object obj = this.condition.Evaluate(source, reader);
			object result;
			// A boxed true skips conversion. Any other value is passed to source.nI().pe with
			// false as its default, and that call decides.
			if (!(obj is bool) || !(bool)obj)
			{
				if (source.nI().pe(obj, false))
				{
					result = this.trueValue.Evaluate(source, reader);
				}
				else
				{
					result = ConditionalExpression.NoValue;
				}
			}
			else
			{
				result = this.trueValue.Evaluate(source, reader);
			}
			return result;
		}

		public override ResolvedInfo GetResultType(IMetadataSource2 source)
		{
			return this.trueValue.GetResultType(source);
		}

		public override bool IsConstant()
		{
			return this.condition != null && this.trueValue != null && this.condition.IsConstant() && this.trueValue.IsConstant();
		}

		/// <summary>
		/// NoValue is a plain object and is recognised by reference, so no real column value can
		/// equal it.
		/// </summary>
		public static object NoValue = new object();

		private readonly ColumnSource condition;

		private readonly ColumnSource trueValue;
	}
}
