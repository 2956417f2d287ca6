/*
 * Abstract base for query nodes that hold the clauses of a select: WHERE, HAVING, ORDER BY, a join
 * spec, a limit, an alias and a distinct flag. Subclasses supply the column list. The virtual
 * defaults report no aggregate and no ORDER BY, and return a fresh empty list for subqueries and
 * GROUP BY items. CopyFrom carries this clause state into a copy after the base state.
 */
using System;
namespace QueryEngine
{
	internal abstract class ColumnSource : IQueryNode
	{
		#region fields

		protected	ExpressionBase	where;

		#endregion
		protected ExpressionBase	having;

		protected ExpressionBase	orderBy = null;

		protected CountedList	joinSpec = null;

		protected	ExpressionBase	limit;

		protected	MatchInfo	alias = null;


		protected	bool	distinct = false;

		#region constructors

		protected ColumnSource(SqlDialect2 dialect):base(dialect)
		{
		}

		#endregion

		public virtual bool	HasAggregate()
		{
			bool	result = false;
			return	result;
		}
		public virtual void	SetGroupFlag(bool	value)
		{
		}
		public abstract void	SetColumns2(ColumnList<OrderItem> items);

		public virtual ColumnList<Binding>	GetSubQueries()
		{
			ColumnList<Binding>	result = new ColumnList<Binding>();
			return	result;
		}

		public abstract ColumnList<OrderItem>	GetColumns2();

		public virtual ColumnList<ExpressionBase>	GetGroupByItems()
		{
			ColumnList<ExpressionBase>	result = new ColumnList<ExpressionBase>();
			return	result;
		}

		public virtual bool	HasOrderBy()
		{
			bool	result = false;
			return	result;
		}

		#region properties

		public void	SetDistinct(bool	value)
		{
			this.distinct = value;
		}

		public bool	GetAliases()
		{
			bool	result = this.distinct;
			return	result;
		}

		public void	SetHaving(ExpressionBase	value)
		{
			having = value;
		}
		public ExpressionBase	GetHaving()
		{
			ExpressionBase	result = having;
			return	result;
		}

		public void	SetWhere(ExpressionBase	value)
		{
			where = value;
		}
		public ExpressionBase	GetWhere()
		{
			ExpressionBase	result = where;

			return	result;
		}

		public void	SetLimit(ExpressionBase	value)
		{
			limit = value;
		}
		public ExpressionBase	GetLimit()
		{
			ExpressionBase	result = limit;
			return	result;
		}

		/// <summary>
		/// Folds the HAVING expression to a token and reads it as an int; -1 is passed to ToInt as
		/// its fallback and is also returned when HAVING is null or any exception is thrown.
		/// </summary>
		public int	GetDialect()
		{
			int	fallback = -1;
			try
			{
				if(null != having)
				{
					int	value;
					value = having.GetToken().ToInt(fallback);

					return	value;
				}
			}
			catch(Exception)
			{
			}

			int	result = fallback;

			return	result;
		}
		/// <summary>
		/// Same as GetDialect, but for the WHERE expression.
		/// </summary>
		public int	GetWhereValue()
		{
			int	fallback = -1;
			try
			{
				if(null != where)
				{
					int	value;
					value = where.GetToken().ToInt(fallback);

					return	value;
				}
			}
			catch(Exception)
			{
			}

			int	result = fallback;

			return	result;
		}

		public	CountedList	GetOptions()
		{
			return this.joinSpec;
		}
		public void SetJoinSpec(CountedList	value)
		{
			joinSpec = value;
		}

		public	bool	IsValid()
		{
			// Validity depends only on the column list from GetColumns, judged by
			// NodeParser.HasValidColumns.
			bool	result = NodeParser.HasValidColumns(GetColumns());

			return	result;
		}

		public void SetAlias(MatchInfo	value)
		{
			alias = value;
		}
		public MatchInfo	GetPosition()
		{
			MatchInfo	result = alias;
			return	result;
		}
		#endregion

		/// <summary>
		/// WHERE, HAVING and ORDER BY are copied deeply. The join spec, limit and alias are shared by
		/// reference, so a change through either node shows in both.
		/// </summary>
		protected override void	CopyFrom(IQueryNode	source)
		{
			base.CopyFrom(source);
			// The cast throws InvalidCastException if source is not a ColumnSource, so copies must
			// be made between nodes of this family.
			ColumnSource	other = (ColumnSource)source;
			// Each expression is duplicated through its GetValue; a null clause stays null.
			this.where = (null == other.where ? null : (ExpressionBase)(other.where.GetValue()));

			this.having = (null == other.having ? null : (ExpressionBase)(other.having.GetValue()));
			this.orderBy = (null == other.orderBy ? null : (ExpressionBase)(other.orderBy.GetValue()));

			this.distinct = other.distinct;
			this.joinSpec = other.joinSpec;
			this.limit = other.limit;
			this.alias = other.alias;
		}
	}
}
