using System;

namespace DataProvider
{
	/// <summary>
	/// The base object for SQL terms.
	/// </summary>
	internal abstract class TableSource : IBoxedValue
    {
		public abstract bool IsAliased();
		public abstract SqlValue GetKind();
		/// <summary>
		/// Clone satisfies IBoxedValue, so Collection.Clone deep-copies these terms.
		/// </summary>
		public abstract object Clone();
		protected abstract void CopyFrom(TableSource pOther);
	}

	/// <summary>
	/// The base class for all items that can go in the select clause.
	/// </summary>
	internal abstract class ColumnDefinition : TableSource, IVisitorHost
    {
		/// <summary>
		/// Name and alias are set only at construction. CopyFrom copies just the scope, so a clone
		/// gets name and alias from its own constructor.
		/// </summary>
		private readonly String name;

		private readonly String alias;

		private ColumnRef scope;

		/// <summary>
		/// FindColumns passes a table name to this, not a column name.
		/// </summary>
		public abstract bool Equals(String pName);

		/// <summary>Constructor.
		/// </summary>
		protected ColumnDefinition(String pColumnName, String pColumnVisibleName)
		{
			name = pColumnName;
			alias = pColumnVisibleName;
		}

		/// <summary>Get the column name.
		/// </summary>
		public virtual String GetName()
		{
			String lRetVal = name;

			return lRetVal;
		}

		/// <summary>Get the visible column name.
		/// </summary>
		public virtual String GetAlias()
		{
			String lRetVal = alias;

			return lRetVal;
		}

		/// <summary>
		/// Get the table that qualifies this column.
		/// </summary>
		public virtual TableRef GetTableRef()
		{
			TableRef lRetVal = null;

			return lRetVal;
		}

		/// <summary>Gets the name of the table that qualifies this column.
		/// </summary>
		public string GetTableName()
		{
			TableRef lSql = GetTableRef();
			string lRetVal;

			if (null != lSql)
			{
				lRetVal = lSql.GetTableName();
			}
			else
			{
				lRetVal = null;
			}

			return lRetVal;
		}

		/// <summary>Gets the column name qualified with its table.
		/// </summary>
		public string GetQualifiedName()
		{
			TextBuilder lRetVal = new TextBuilder();
			TableRef    lSqlTableRef = GetTableRef();

			if (null != lSqlTableRef)
			{
				lRetVal.tx(lSqlTableRef.GetFullName());
			}

			// The dot is added only when a table name was written. A table whose full name is "t"
			// with column "a" gives "t.a", no table gives "a", and null name and alias give "".
			if (0 < lRetVal.f())
			{
				lRetVal.tx(".");
			}

			if (null != GetName()) 
			{
				lRetVal.tx(GetName());
			}
			else if (null != GetAlias())
			{
				lRetVal.tx(GetAlias());
			}

			return lRetVal.ToString();
		}

		public virtual TableSource GetParent()
		{
			TableSource lRetVal = null;

			return lRetVal;
		}

		public virtual bool IsStar()
		{
			bool lRetVal = false;

			return lRetVal;
		}

		public virtual bool IsSimple()
		{
			bool lRetVal = true;

			return lRetVal;
		}

		/// <summary>Gets the kind of the parent term, or an empty value when there is none.
		/// </summary>
		public virtual SqlValue GetKindOrEmpty()
		{
			// With no parent, this returns SqlValue.GetNull() instead of null.
			TableSource lRetVal1 = this.GetParent();
			SqlValue lRetVal2;

			if (null != lRetVal1)
			{
				lRetVal2 = lRetVal1.GetKind();
			}
			else
			{
				lRetVal2 = SqlValue.GetNull();
			}

			return lRetVal2;
		}

		public virtual TableSource GetInner()
		{
			TableSource lRetVal = null;

			return lRetVal;
		}

		/// <summary>Gets whether the visible name differs from the column name.
		/// </summary>
		public virtual bool HasDistinctAlias()
		{
			bool lRetVal = false;
			bool lTest = false;

			// False when either name is null. The comparison is case-sensitive, so name "a" with
			// alias "A" counts as distinct.
			if (null != GetName() && null != GetAlias()) 
			{
				lTest = !(GetName().Equals(GetAlias()));

				if (false != lTest)
				{
					lRetVal = true;
				}
				else
				{
					lRetVal = false;
				}
			}

			return lRetVal;
		}

		public ColumnRef GetScope()
		{
			ColumnRef lRetVal = this.scope;

			return lRetVal;
		}

		public void SetScope(ColumnRef pMember)
		{
			scope = pMember;
		}

		public void Accept(IVisitor pVisitor)
		{
			pVisitor.Visit(this);
		}

		protected override void CopyFrom(TableSource pOther)
		{
			// Throws InvalidCastException on another type. The scope is shared, not cloned.
			ColumnDefinition lOther = (ColumnDefinition) pOther;
			this.scope = lOther.scope;
		}
	}
}
