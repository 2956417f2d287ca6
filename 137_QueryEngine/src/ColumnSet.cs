using System;

namespace QueryEngine
{
	/// <summary>Abstract CREATE clause.</summary>
	/// <remarks>Abstract CREATE clause.</remarks>
	internal abstract class ColumnSet : DbObject
	{
		/// <summary>Creates instance of token.</summary>
		/// <remarks>Creates instance of token.</remarks>
		protected ColumnSet(EmptyDialect options) : base(options)
		{
		}

		public abstract void SetItems(NodeList<OrderItem> items);

		public abstract NodeList<OrderItem> GetItems();

		/// <summary>
		/// The defaults below return false or a fresh empty list on every call. Subclasses override
		/// them when they hold content.
		/// </summary>
		public virtual bool IsSubquery()
		{
			bool clone = false;
			return clone;
		}

		public virtual void ApplyFlag(bool mk)
		{
		}

		public virtual NodeList<ProjectionItem> GetTableParts()
		{
			NodeList<ProjectionItem> sets = new NodeList<ProjectionItem>();
			return sets;
		}

		public virtual NodeList<Expr> GetItemList()
		{
			NodeList<Expr> l0 = new NodeList<Expr>();
			return l0;
		}

		/// <summary> Gets the value indicating whether table creation options should be applied to already existed table or throw an exception.</summary>
		/// <remarks> Gets the value indicating whether table creation options should be applied to already existed table or throw an exception.</remarks>
		public virtual bool HasItems()
		{
			bool dco = false;
			return dco;
		}

		/// <summary> Enables or disables simplified 'create table if not exists' processing.</summary>
		/// <remarks> Enables or disables simplified 'create table if not exists' processing.</remarks>
		public void SetDistinct(bool ds)
		{
			isDistinct = ds;
		}

		/// <summary> Gets the value indicating whether simplified 'create table if not exists' processing is enabled or disabled.</summary>
		/// <remarks> Gets the value indicating whether simplified 'create table if not exists' processing is enabled or disabled.</remarks>
		public bool IsDistinct()
		{
			return isDistinct;
		}

		/// <summary>
		/// Sets the create table/file table details. Actually this is remote DSN.
		/// </summary>
		public void SetRightItem(Expr moj)
		{
			rightItem = moj;
		}

		/// <summary>
		/// Gets the create table/file table details. Actually this is remote DSN.
		/// </summary>
		public Expr GetRightItem()
		{
			return rightItem;
		}

		/// <summary>
		/// Sets the 'OF' table.
		/// </summary>
		public void SetLeftItem(Expr rvo)
		{
			leftItem = rvo;
		}

		public Expr GetLeftItem()
		{
			return leftItem;
		}

		public void SetProjection(Expr toNode)
		{
			projection = toNode;
		}

		public Expr GetProjection()
		{
			return projection;
		}

		/// <summary>
		/// Gets table expiration days. Returns -1 if not defined.
		/// </summary>
		public int RightItemOrdinal()
		{
			// Gives -1 when the right item is missing or its value cannot be converted. Any
			// exception from the conversion is swallowed.
			int nExpDays = -1;
			try
			{
				if (rightItem != null)
				{
					int val = rightItem.GetValue().e(nExpDays);
					return val;
				}
			}
			catch (Exception)
			{
			}
			return nExpDays;
		}

		/// <summary>
		/// Gets table expiration days. Returns -1 if not defined.
		/// </summary>
		public int LeftItemOrdinal()
		{
			// Same rule as RightItemOrdinal, applied to the left item: -1 when it is absent or
			// unreadable.
			int nPartExpDays = -1;
			try
			{
				if (leftItem != null)
				{
					int val = leftItem.GetValue().e(nPartExpDays);
					return val;
				}
			}
			catch (Exception)
			{
			}
			return nPartExpDays;
		}

		public ColumnList GetColumns()
		{
			return columns;
		}

		public void SetColumns(ColumnList codec)
		{
			columns = codec;
		}

		public bool IsValid()
		{
			bool isFileTable = SqlParser.B(fJ());
			return isFileTable;
		}

		public void SetBuilder(QueryBuilder info)
		{
			builder = info;
		}

		public QueryBuilder GetBuilder()
		{
			return builder;
		}

		protected override void CopyFrom(DbObject src)
		{
			base.CopyFrom(src);
			ColumnSet v = (ColumnSet)src;
			// The expressions are deep-cloned, but the column list, projection and builder are
			// shared by reference.
			leftItem = ((v.leftItem == null) ? null : ((Expr)v.leftItem.Clone()));
			rightItem = ((v.rightItem == null) ? null : ((Expr)v.rightItem.Clone()));
			filter = ((v.filter == null) ? null : ((Expr)v.filter.Clone()));
			isDistinct = v.isDistinct;
			columns = v.columns;
			projection = v.projection;
			builder = v.builder;
		}

		protected Expr leftItem = null;

		protected Expr rightItem = null;

		protected Expr filter = null;

		protected bool isDistinct = false;

		protected ColumnList columns = null;

		protected Expr projection = null;

		protected QueryBuilder builder = null;
	}
}
