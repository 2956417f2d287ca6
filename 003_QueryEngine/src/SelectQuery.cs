/*
 * Holds the parts of a SELECT query: column list, WHERE and HAVING conditions, sort orders,
 * expressions, source tables and joins, plus distinct and aggregate flags. The full constructors
 * store these parts as given, keep the first source in the inherited bmv and pass joins with it to
 * ParameterKind.G. The source setters keep bmv in step with the source list. FindSourceByName
 * searches the base lookup, then sources, then joins. Clone deep-copies every part.
 */
namespace QueryEngine
{
	internal class SelectQuery : IQueryTarget
	{
		private ExpressionList<NamedExpression> columns;

		private Condition havingClause;

		private Condition whereClause;

		private ExpressionList<IOrderItem> sortOrders;

		private ExpressionList<SqlExpression> expressions;

		private ExpressionList<TableReference2> sources;

		private ExpressionList<AliasRef> joins;

		private bool distinct;

		private bool aggregate;

		/// <summary>
		/// Columns and both conditions stay null here, and GetColumns covers the null column list.
		/// </summary>
		public SelectQuery(IQueryTranslator translator) : base(translator)
		{
			sortOrders = new ExpressionList<IOrderItem>();
			expressions = new ExpressionList<SqlExpression>();
			sources = new ExpressionList<TableReference2>();
			joins = new ExpressionList<AliasRef>();
			distinct = false;
			aggregate = false;
		}

		/// <summary>
		/// Same empty defaults as the translator-only constructor, plus kind stored in the
		/// inherited bmx.
		/// </summary>
		public SelectQuery(IQueryTranslator translator, int kind) : base(translator)
		{
			sortOrders = new ExpressionList<IOrderItem>();
			expressions = new ExpressionList<SqlExpression>();
			sources = new ExpressionList<TableReference2>();
			joins = new ExpressionList<AliasRef>();
			distinct = false;
			aggregate = false;
			bmx = kind;
		}

		public SelectQuery(ExpressionList<NamedExpression> columnList, Condition having, Condition where, ExpressionList<IOrderItem> orderItems, ExpressionList<SqlExpression> expressionList, bool isAggregate, ExpressionList<TableReference2> sourceList, ExpressionList<ColumnDefinition2> definitions, bool isDistinct, SqlExpression limit, SqlExpression offset, bool flag, IQueryTranslator translator) : base(translator)
		{
			// Only joins keeps its fresh list; the other defaults are overwritten by the
			// arguments, which are stored without copying. sourceList must not be null, because
			// E(0) is read from it.
			sortOrders = new ExpressionList<IOrderItem>();
			sources = new ExpressionList<TableReference2>();
			joins = new ExpressionList<AliasRef>();
			distinct = false;
			aggregate = false;
			columns = columnList;
			havingClause = having;
			whereClause = where;
			sortOrders = orderItems;
			expressions = expressionList;
			aggregate = isAggregate;
			sources = sourceList;
			bmw = definitions;
			bmv = sourceList.E(0);
			distinct = isDistinct;
			bnr = limit;
			C = offset;
			m = flag;
			ParameterKind.G(joins, bmv);
		}

		public SelectQuery(ExpressionList<NamedExpression> columnList, Condition having, Condition where, ExpressionList<IOrderItem> orderItems, ExpressionList<SqlExpression> expressionList, bool isAggregate, TableReference2 source, ExpressionList<ColumnDefinition2> definitions, bool isDistinct, SqlExpression limit, SqlExpression offset, bool flag, IQueryTranslator translator) : base(translator)
		{
			// Same as the list form, except that sources becomes a new list holding just the given
			// table, which also becomes bmv.
			sortOrders = new ExpressionList<IOrderItem>();
			sources = new ExpressionList<TableReference2>();
			joins = new ExpressionList<AliasRef>();
			distinct = false;
			aggregate = false;
			columns = columnList;
			havingClause = having;
			whereClause = where;
			sortOrders = orderItems;
			expressions = expressionList;
			aggregate = isAggregate;
			bmv = source;
			sources.Add(source);
			bmw = definitions;
			distinct = isDistinct;
			bnr = limit;
			C = offset;
			m = flag;
			ParameterKind.G(joins, bmv);
		}

		public override void Accept(IVisitor visitor)
		{
			// The visitor sees this query first, then the columns, sources, HAVING and finally
			// WHERE.
			visitor.OnMetadataVisit(this);
			// Columns are visited only when a column list was set.
			if (columns != null)
			{
				foreach (NamedExpression item in columns)
				{
					item.Accept(visitor);
				}
			}
			foreach (TableReference2 item2 in sources)
			{
				item2.Accept(visitor);
			}
			if (havingClause != null)
			{
				havingClause.Accept(visitor);
			}
			if (whereClause != null)
			{
				whereClause.Accept(visitor);
			}
		}

		public override ExpressionList<NamedExpression> GetColumns()
		{
			ExpressionList<NamedExpression> result;
			// A null column list yields a fresh empty list that isn't stored.
			if (columns == null)
			{
				result = new ExpressionList<NamedExpression>();
			}
			else
			{
				result = columns;
			}
			return result;
		}

		public override Condition GetWhereClause()
		{
			return whereClause;
		}

		public override void SetWhereClause(Condition condition)
		{
			whereClause = condition;
		}

		public override bool IsDistinct()
		{
			return distinct;
		}

		public override void SetDistinct(bool value)
		{
			distinct = value;
		}

		public override TableReference2 FirstSource()
		{
			TableReference2 result;
			// Falls back to bmv when sources is null or sources.r() is not positive.
			if (sources != null && sources.r() > 0)
			{
				result = sources.E(0);
			}
			else
			{
				result = bmv;
			}
			return result;
		}

		public override ExpressionList<SqlExpression> GetExpressions()
		{
			return expressions;
		}

		public override bool IsAggregate()
		{
			return aggregate;
		}

		public override void SetSortOrders(ExpressionList<IOrderItem> orderItems)
		{
			sortOrders = orderItems;
		}

		public override ExpressionList<IOrderItem> GetSortOrders()
		{
			// Unlike GetColumns, this returns the stored list as it is. That list is null after
			// SetSortOrders(null) or after cloning a query that had none.
			return sortOrders;
		}

		public override TableReference2 FindSourceByName(string name)
		{
			// The base lookup wins, and the source list is only searched when it found nothing.
			TableReference2 result = base.FindSourceByName(name);
			if (result == null && GetSources() != null)
			{
				foreach (TableReference2 item in GetSources())
				{
					// A source matches on its table name or alias. Failing that, a match on its
					// parent's name or alias returns the parent. The first match ends the loop.
					if (MetadataHelper.HX(name, item.GetTableName()) || MetadataHelper.HX(name, item.GetAlias()))
					{
						result = item;
						break;
					}
					if (item.GetParent() != null && (MetadataHelper.HX(name, item.GetParent().GetTableName()) || MetadataHelper.HX(name, item.GetParent().GetAlias())))
					{
						result = item.GetParent();
						break;
					}
				}
			}
			// Joins are checked only after sources fail. Since this loop never breaks, the last
			// matching join wins.
			if (result == null && GetJoins() != null)
			{
				foreach (AliasRef item2 in GetJoins())
				{
					if (item2.v() != null && (MetadataHelper.HX(name, item2.v().GetTableName()) || MetadataHelper.HX(name, item2.v().GetAlias())))
					{
						result = item2.v();
					}
				}
			}
			return result;
		}

		public override ExpressionList<AliasRef> GetJoins()
		{
			return joins;
		}

		public void AddSource(TableReference2 table)
		{
			sources.Add(table);
		}

		public override void AddWhereCondition(Condition condition)
		{
			// Conditions accumulate by AND: with WHERE a, adding b gives (a AND b), and adding c
			// then gives ((a AND b) AND c).
			if (whereClause == null)
			{
				whereClause = condition;
				return;
			}
			whereClause = new LogicalCondition(whereClause, LogicalOperator.And, condition);
		}

		public ExpressionList<TableReference2> GetSources()
		{
			return sources;
		}

		public void SetSources(ExpressionList<TableReference2> sourceList)
		{
			sources = sourceList;
			// bmv follows the list: its E(0) entry, or null when r() is zero.
			if (sources.r() > 0)
			{
				bmv = sources.E(0);
			}
			else
			{
				bmv = null;
			}
		}

		public override void SetFirstSource(TableReference2 table)
		{
			// On an empty list the table is added; otherwise it is passed to sources.v(0, table).
			// Either way bmv becomes the table.
			if (sources.r() == 0)
			{
				sources.Add(table);
			}
			else
			{
				sources.v(0, table);
			}
			bmv = table;
		}

		public Condition GetHavingClause()
		{
			return havingClause;
		}

		public override void SetColumns(ExpressionList<NamedExpression> columnList)
		{
			columns = columnList;
		}

		public void SetHavingClause(Condition condition)
		{
			havingClause = condition;
		}

		public void SetExpressions(ExpressionList<SqlExpression> expressionList, bool isAggregate)
		{
			aggregate = isAggregate;
			expressions = expressionList;
		}

		public override object Clone()
		{
			SelectQuery copy = new SelectQuery(null);
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(ISqlExpression other)
		{
			// After the base copy, each list and condition is cloned when present and left null
			// otherwise. The copy therefore shares no list or condition with the source.
			base.CopyFrom(other);
			SelectQuery obj = (SelectQuery)other;
			columns = ((obj.columns != null) ? ((ExpressionList<NamedExpression>)obj.columns.Clone()) : null);
			havingClause = ((obj.havingClause != null) ? ((Condition)obj.havingClause.Clone()) : null);
			whereClause = ((obj.whereClause != null) ? ((Condition)obj.whereClause.Clone()) : null);
			sortOrders = ((obj.sortOrders != null) ? ((ExpressionList<IOrderItem>)obj.sortOrders.Clone()) : null);
			expressions = ((obj.expressions != null) ? ((ExpressionList<SqlExpression>)obj.expressions.Clone()) : null);
			sources = ((obj.sources != null) ? ((ExpressionList<TableReference2>)obj.sources.Clone()) : null);
			joins = ((obj.joins != null) ? ((ExpressionList<AliasRef>)obj.joins.Clone()) : null);
			distinct = obj.distinct;
			aggregate = obj.aggregate;
		}
	}
}
