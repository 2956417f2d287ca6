/*
 * Base for expressions that carry a name and an alias plus a mutable ColumnBinding. TableName,
 * Source and Inner default to null until a subclass overrides them, and TableNameText and
 * QualifiedName are built from whatever TableName supplies. Visiting routes to the visitor's
 * ValidateColumn. CopyFrom shares only the binding, since name and alias are fixed at
 * construction.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal abstract class NamedExpression : SqlExpression, IDescriptorWriter
	{

		private readonly string name;
		private readonly string alias;
		private ColumnBinding binding;

		public abstract bool Equals(string other);

		protected NamedExpression(string name, string alias)
		{
			this.name = name;
			this.alias = alias;
		}

		public virtual string Name()
		{
			string value = name;
			return value;
		}

		public virtual string Alias()
		{
			string value = alias;
			return value;
		}

		public virtual TableReference2 TableName()
		{
			TableReference2 table = null;
			return table;
		}

		public string TableNameText()
		{
			TableReference2 table = TableName();
			string result;
			bool hasTable = table != null;
			if (hasTable)
			{
				result = table.GetTableName();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Concatenates the table's qualified name, then a dot when builder.B() is positive after
		/// that step, then Name(), falling back to Alias() only when Name() is null.
		/// </summary>
		public string QualifiedName()
		{
			SqlBuilder builder = new SqlBuilder();
			TableReference2 table = TableName();
			string result;
			bool flag = table != null;
			if (flag)
			{
				builder.eW(table.GetQualifiedName());
			}
			flag = builder.B() <= 0;
			if (!flag)
			{
				builder.eW(".");
			}
			flag = Name() != null;
			if (flag)
			{
				builder.eW(Name());


			}
			else
			{
				flag = Alias() != null;
				if (flag)
				{
					builder.eW(Alias());
				}
			}
			result = builder.ToString();
			return result;
		}

		public virtual SqlExpression Source()
		{
			SqlExpression source = null;
			return source;
		}

		public virtual bool IsAliased()
		{
			bool aliased = false;
			return aliased;
		}

		public virtual bool IsSelectable()
		{
			bool selectable = true;
			return selectable;
		}

		/// <summary>
		/// Evaluates Source(), which is null unless overridden, and gives the null DataValue in
		/// that case.
		/// </summary>
		public virtual DataValue EvaluateValue()
		{
			SqlExpression source = Source();
			DataValue result;
			bool hasSource = source != null;
			if (hasSource)
			{
				result = source.Evaluate();
			}
			else
			{
				result = DataValue.GetNullValue();
			}
			return result;
		}

		public virtual SqlExpression Inner()
		{
			SqlExpression inner = null;
			return inner;
		}

		/// <summary>
		/// True only when both name and alias are set and differ: name "price" with alias "p" is
		/// renamed, but alias "price" is not.
		/// </summary>
		public virtual bool IsRenamed()
		{
			bool renamed = false;
			bool result;
			bool flag = Name() != null && Alias() != null;
			if (flag)
			{
				flag = !Name().Equals(Alias());
				if (!flag)
				{
					renamed = false;
				}
				else
				{
					renamed = true;
				}
			}
			result = renamed;
			return result;
		}

		public ColumnBinding GetBinding()
		{
			ColumnBinding value = binding;
			return value;
		}

		public void SetBinding(ColumnBinding value)
		{
			binding = value;
		}

		public void Accept(IVisitor visitor)
		{
			visitor.ValidateColumn(this);
		}

		protected override void CopyFrom(SqlExpression source)
		{
			NamedExpression other = (NamedExpression)source;
			binding = other.binding;
		}
	}
}
