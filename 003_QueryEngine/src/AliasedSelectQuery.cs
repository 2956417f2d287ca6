/*
 * Extends a SelectQuery with one alias table and one alias column, both deep-cloned on copy.
 * ToSelectQuery rebuilds a plain SelectQuery from the inherited parts and leaves both alias fields
 * behind.
 */
namespace QueryEngine
{
	internal class AliasedSelectQuery : SelectQuery
	{
		private TableReference2 aliasTable;

		private ColumnDefinition2 alias;

		public AliasedSelectQuery(IQueryTranslator translator) : base(translator)
		{
		}

		public AliasedSelectQuery(TableReference2 table, ColumnDefinition2 aliasColumn, ExpressionList<NamedExpression> columnList, Condition having, Condition where, ExpressionList<IOrderItem> orderItems, ExpressionList<SqlExpression> expressionList, bool isAggregate, ExpressionList<TableReference2> sourceList, ExpressionList<ColumnDefinition2> definitions, bool isDistinct, SqlExpression limit, SqlExpression offset, bool flag, IQueryTranslator translator) : base(columnList, having, where, orderItems, expressionList, isAggregate, sourceList, definitions, isDistinct, limit, offset, flag, translator)
		{
			aliasTable = table;
			alias = aliasColumn;
		}

		public string GetAliasName()
		{
			string result;
			if (alias != null)
			{
				// The alias text comes from evaluating the alias column, with null as the fallback
				// text.
				result = alias.Evaluate().GetText(null);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public ColumnDefinition2 GetAlias()
		{
			return alias;
		}

		/// <summary>
		/// Hides the inherited GetSources, which returns the source list. Only the alias table
		/// comes back here, so ToSelectQuery calls base.GetSources() to get the list.
		/// </summary>
		public TableReference2 GetSources()
		{
			return aliasTable;
		}

		public SelectQuery ToSelectQuery()
		{
			// Arguments are positional: M() fills the definitions slot, w() and q() the limit and
			// offset slots, n() the flag and l() the translator. The lists are passed rather than
			// cloned, so the result shares them with this query.
			SelectQuery result = new SelectQuery(GetColumns(), GetHavingClause(), GetWhereClause(), GetSortOrders(), GetExpressions(), IsAggregate(), base.GetSources(), M(), IsDistinct(), w(), q(), n(), l());
			return result;
		}

		public override object Clone()
		{
			AliasedSelectQuery copy = new AliasedSelectQuery(null);
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(ISqlExpression other)
		{
			base.CopyFrom(other);
			AliasedSelectQuery source = (AliasedSelectQuery)other;
			aliasTable = ((source.aliasTable != null) ? ((TableReference2)source.aliasTable.Clone()) : null);
			alias = ((source.alias != null) ? ((ColumnDefinition2)source.alias.Clone()) : null);
		}
	}
}
