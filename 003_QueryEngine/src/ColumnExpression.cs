/*
 * Wraps a ColumnDefinition2 as a named expression: Inner exposes it and Evaluate delegates to it.
 * The expression counts as resolved only while a column is present; without one it evaluates to
 * the null DataValue.
 */
namespace QueryEngine
{
	internal sealed class ColumnExpression : NamedExpression, IDescriptorWriter
	{
		private readonly ColumnDefinition2 column;

		public ColumnExpression(ColumnDefinition2 column) : base(null, null)
		{
			this.column = column;
		}

		public ColumnExpression(string name, ColumnDefinition2 column) : base(name, name)
		{
			this.column = column;
		}

		public override SqlExpression Inner()
		{
			SqlExpression inner = column;
			return inner;
		}

		public override object Clone()
		{
			// The copy is built with Alias() as both name and alias, then CopyFrom brings over the
			// binding.
			ColumnExpression copy = new ColumnExpression(this.Alias(), column);
			copy.CopyFrom(this);
			ColumnExpression result = copy;
			return result;
		}

		public override bool Equals(string other)
		{
			bool equal = false;
			return equal;
		}

		public override bool IsResolved()
		{
			bool resolved = column != null;
			return resolved;
		}

		public override DataValue Evaluate()
		{
			DataValue result;
			bool flag = column != null;
			if (flag)
			{
				result = column.Evaluate();
			}
			else
			{
				result = DataValue.GetNullValue();
			}
			return result;
		}

		/// <summary>
		/// Unlike the base rule, any non-null alias counts as renamed. The constructor that takes a
		/// name sets the alias equal to it, so that constructor yields true for any non-null name.
		/// </summary>
		public override bool IsRenamed()
		{
			bool renamed;
			bool flag = this.Alias() != null;
			if (flag)
			{
				renamed = true;
			}
			else
			{
				renamed = false;
			}
			return renamed;
		}
	}
}
