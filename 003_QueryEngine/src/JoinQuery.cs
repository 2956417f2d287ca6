/*
 * Pairs a base query with an optional join query. The column definitions from each query's M() are
 * appended to the inherited bmw list when that query is set. Columns, first source, joins and name
 * lookups are answered by the base query. Sort orders are the only query part held locally.
 */
namespace QueryEngine
{
	internal class JoinQuery : IQueryTarget
	{
		private EYu sourceInfo;

		private IQueryTarget baseQuery;

		private ExpressionList<IOrderItem> sortOrders;

		private IQueryTarget joinQuery;

		public void SetSourceInfo(EYu info)
		{
			sourceInfo = info;
		}

		public EYu GetSourceInfo()
		{
			return sourceInfo;
		}

		public void SetJoinQuery(IQueryTarget query)
		{
			joinQuery = query;
			// Each call appends the join query's definitions, and earlier entries stay.
			if (joinQuery != null && joinQuery.M() != null)
			{
				foreach (ColumnDefinition2 item in joinQuery.M())
				{
					bmw.Add(item);
				}
			}
		}

		public IQueryTarget GetBaseQuery()
		{
			return baseQuery;
		}

		public IQueryTarget GetJoinQuery()
		{
			return joinQuery;
		}

		public JoinQuery(IQueryTarget query, IQueryTranslator translator) : base(translator)
		{
			sortOrders = new ExpressionList<IOrderItem>();
			baseQuery = query;
			if (baseQuery != null && baseQuery.M() != null)
			{
				foreach (ColumnDefinition2 item in baseQuery.M())
				{
					bmw.Add(item);
				}
			}
		}

		public override void Accept(IVisitor visitor)
		{
			// The base query is visited before the join query.
			if (baseQuery != null)
			{
				baseQuery.Accept(visitor);
			}
			if (joinQuery != null)
			{
				joinQuery.Accept(visitor);
			}
		}

		public override TableReference2 FindSourceByName(string name)
		{
			// Needs baseQuery to be set, as do the other delegating methods below, because no null
			// check is made on these paths.
			TableReference2 result = baseQuery.FindSourceByName(name);
			return result;
		}

		public override ExpressionList<AliasRef> GetJoins()
		{
			ExpressionList<AliasRef> result = GetBaseQuery().GetJoins();
			return result;
		}

		public override ExpressionList<NamedExpression> GetColumns()
		{
			ExpressionList<NamedExpression> result = baseQuery.GetColumns();
			return result;
		}

		public override TableReference2 FirstSource()
		{
			TableReference2 result = baseQuery.FirstSource();
			return result;
		}

		public override void SetColumns(ExpressionList<NamedExpression> columnList)
		{
			GetBaseQuery().SetColumns(columnList);
		}

		public override void SetSortOrders(ExpressionList<IOrderItem> orderItems)
		{
			sortOrders = orderItems;
		}

		public override ExpressionList<IOrderItem> GetSortOrders()
		{
			ExpressionList<IOrderItem> result;
			if (sortOrders == null)
			{
				// A fresh empty list is returned but not stored, so items added to it are not
				// kept.
				result = new ExpressionList<IOrderItem>();
			}
			else
			{
				result = sortOrders;
			}
			return result;
		}

		public override object Clone()
		{
			// With a null base query the constructor copies no definitions. CopyFrom then
			// deep-clones both queries and the sort list, while sourceInfo is shared.
			JoinQuery copy = new JoinQuery(null, null);
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(ISqlExpression other)
		{
			base.CopyFrom(other);
			JoinQuery obj = (JoinQuery)other;
			sortOrders = ((obj.sortOrders != null) ? ((ExpressionList<IOrderItem>)obj.sortOrders.Clone()) : null);
			sourceInfo = obj.sourceInfo;
			baseQuery = ((obj.baseQuery != null) ? ((IQueryTarget)obj.baseQuery.Clone()) : null);
			joinQuery = ((obj.joinQuery != null) ? ((IQueryTarget)obj.joinQuery.Clone()) : null);
		}
	}
}
