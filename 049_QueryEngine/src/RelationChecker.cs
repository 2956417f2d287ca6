/*
 * Checks table aliases in join and union conditions and in nested queries. As a visitor it acts
 * only on leaf conditions that compare two columns, and it accepts an alias found in either the
 * outer or the inner table list. CheckRelations checks the query nested in a field, or wraps the
 * field's parent in a minimal query block. CheckQuery collects that query's tables and then walks
 * it with an AliasChecker. AliasChecker calls back into CheckRelations, so nesting may be checked
 * level by level.
 */
using System;

namespace QueryEngine
{
	internal sealed class	RelationChecker : IVisitor
	{
		private readonly	ColumnList<QueryField>	outerTables;
		private readonly	ColumnList<QueryField>	innerTables;

		public RelationChecker(ColumnList<QueryField> outerList, ColumnList<QueryField>	innerList):base()
		{
			outerTables = outerList;
			innerTables = innerList;
		}

		public void	VisitRequest(QueryField	field)
		{
		}
		public void	VisitHint(IQueryNode	node)
		{
		}
		public void	VisitRoute(ColumnBase	column)
		{
		}
		public void	VisitFault(Expression	condition)
		{
			if(condition is LeafExpression)
			{
				LeafExpression	leaf = (LeafExpression)condition;
				// Conditions with a non-column on either side are skipped, and a column with no
				// source table is accepted.
				if(leaf.GetLeft() is ColumnBase && leaf.GetRight() is ColumnBase)
				{
					ColumnBase	leftColumn = (ColumnBase)leaf.GetLeft();
					ColumnBase	rightColumn = (ColumnBase)leaf.GetRight();

					if(null != leftColumn.GetSource() && false == AliasChecker.ContainsTableName(leftColumn.GetSource().GetAlias(), this.outerTables) && false == AliasChecker.ContainsTableName(leftColumn.GetSource().GetAlias(), this.innerTables))
						throw	ErrorFactory2.Create("SqlQueryChecker", "No table found with the alias '{0}'.", new	object[]{ leftColumn.GetSource().GetAlias()});

					if(null != rightColumn.GetSource() && false == AliasChecker.ContainsTableName(rightColumn.GetSource().GetAlias(), this.outerTables) && false == AliasChecker.ContainsTableName(rightColumn.GetSource().GetAlias(), this.innerTables))
						throw	ErrorFactory2.Create("SqlQueryChecker", "No table found with the alias '{0}'.", new	object[]{ rightColumn.GetSource().GetAlias()});
				}
			}
		}
		#region static methods

		public static void	CheckRelations(QueryField	field)
		{
			if(field.HasNestedQuery())
			{
				ColumnSource	query = field.GetNestedQuery();
				try 
				{
					RelationChecker.CheckQuery(query);
				}
				catch(Exception	ex)
				{
					// Errors from the check are rewrapped under the code SqlTableRelationChecker,
					// keeping only their message.
					throw	new	SinkException("SqlTableRelationChecker", StringUtil.GetMessage(ex));
				}
			}
			else if(field.HasParent())
			{
				QueryField	parent = field.GetParentField();
				try 
				{
					ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
					columns.Add(new ColumnProjection());
					// The block is built around the parent field with a single ColumnProjection
					// column and empty lists, so only what the parent brings in is checked.
					QueryBlock	block = new QueryBlock(columns, null, null, new ColumnList<OrderItem>(), new ColumnList<ExpressionBase>(), false, parent, new ColumnList<ColumnRef>(), false, null, null, false, null);
					RelationChecker.CheckQuery(block);
				}
				catch(Exception	ex)
				{
					throw	new	SinkException("SqlTableRelationChecker", StringUtil.GetMessage(ex));
				}
			}
		}
		private static void	CheckQuery(ColumnSource	query)
		{
			ColumnList<QueryField> collected = new ColumnList<QueryField>();
			TableCollector	collector = new TableCollector(collected, new PassThroughRewriter2());
			query.Accept(collector);

			query.Accept(new AliasChecker(collected));
		}

		#endregion
	}
}
