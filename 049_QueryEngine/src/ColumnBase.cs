/*
 * Serves as the abstract base for named columns, holding an alias, a name and a mutable
 * SqlColumnInfo. Its virtual defaults describe a column with no source, parent or operand, so
 * GetTableName returns null and GetValue3 returns the null token until a subclass overrides
 * GetSource or GetParent.
 */
using System;
namespace QueryEngine
{
	internal abstract class ColumnBase : ExpressionBase, IVisitable
	{
		private readonly string alias;
		private readonly string name;
		private SqlColumnInfo info;
		public abstract bool Equals(string other);
		protected ColumnBase(string alias, string name)
		{
			this.alias = alias;
			this.name = name;
		}
		public virtual string GetAlias()
		{
			string result = this.alias;
			return result;
		}
		public virtual string GetName()
		{
			string result = this.name;
			return result;
		}
		public virtual QueryField GetSource()
		{
			QueryField result = null;
			return result;
		}
		public string GetTableName()
		{
			QueryField source = this.GetSource();
			string result;
			bool isMissing = source == null;
			if (!isMissing)
			{
				result = source.GetColumnName();
			}
			else
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Builds the source's qualified name followed by the alias, or by the name when the alias
		/// is null; the alias wins when both are set.
		/// </summary>
		public string GetQualifiedName()
		{
			TextBuilder builder = new TextBuilder();
			QueryField source = this.GetSource();
			string result;
			bool condition = source != null;
			if (condition)
			{
				builder.NV(source.GetQualifiedName());
			}
			condition = builder.k() > 0;
			if (condition)
			{
				builder.NV(".");
			}
			condition = this.GetAlias() != null;
			if (condition)
			{
				builder.NV(this.GetAlias());
			}
			else
			{
				condition = this.GetName() != null;
				if (condition)
				{
					builder.NV(this.GetName());
				}
			}
			result = builder.ToString();
			return result;
		}
		public virtual ExpressionBase GetParent()
		{
			ExpressionBase result = null;
			return result;
		}
		public virtual bool IsDerived()
		{
			bool result = false;
			return result;
		}
		public virtual bool IsVisible()
		{
			bool result = true;
			return result;
		}
		public virtual ColumnMeta GetValue3()
		{
			ExpressionBase parent = this.GetParent();
			ColumnMeta result;
			bool hasParent = parent != null;
			if (hasParent)
			{
				result = parent.GetToken();
			}
			else
			{
				result = ColumnMeta.GetNull();
			}
			return result;
		}
		public virtual ExpressionBase GetOperand()
		{
			ExpressionBase result = null;
			return result;
		}
		/// <summary>
		/// Returns false when either the alias or the name is null. Otherwise it is true only when
		/// they differ under case-sensitive string equality, so alias "a" with name "A" counts as
		/// different.
		/// </summary>
		public virtual bool HasDifferentAlias()
		{
			bool differs = false;
			bool result;
			bool condition = this.GetAlias() == null || this.GetName() == null;
			if (!condition)
			{
				condition = !this.GetAlias().Equals(this.GetName());
				if (!condition)
				{
					differs = false;
				}
				else
				{
					differs = true;
				}
			}
			result = differs;
			return result;
		}
		public SqlColumnInfo GetInfo()
		{
			SqlColumnInfo result = this.info;
			return result;
		}
		public void SetInfo(SqlColumnInfo info)
		{
			this.info = info;
		}
		public void Accept(IVisitor visitor)
		{
			visitor.VisitRoute(this);
		}
		/// <summary>
		/// Only the column info is copied, and the cast throws InvalidCastException if other is not
		/// a ColumnBase.
		/// </summary>
		protected override void CopyFrom(ExpressionBase other)
		{
			ColumnBase column = (ColumnBase)other;
			this.info = column.info;
		}
	}
}
