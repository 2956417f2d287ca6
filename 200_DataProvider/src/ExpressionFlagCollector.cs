/*
 * Walks a statement and raises three flags that only go from false to true: a ValuePredicate was
 * seen, an IJoinNode predicate was seen, or a distinct select was seen. The getter names do not
 * match the flags: HasBaseItem reports the value predicate, HasJoinItem the join node and
 * HasExpression the distinct select. Reusing one instance therefore accumulates flags across
 * walks.
 */
using System;

namespace DataProvider
{
	internal sealed class ExpressionFlagCollector : IVisitor
	{
		private bool valuePredicateFound = false;
		private bool joinNodeFound = false;
		private bool distinctFound = false;

		public ExpressionFlagCollector()
		{
		}

		/// <summary>
		/// Follows a table's source statement, then its parent, then each table down its join
		/// chain; a failure inside a source is wrapped in DetailedException.
		/// </summary>
		public void VisitQuery(QualifiedName table)
		{
			if (table == null) return;
			if (table.HasSource())
			{
				try
				{
					table.GetSource().Accept(this);
				}
				catch (Exception e)
				{
					throw new DetailedException(null, null, e);
				}
			}
			if (table.HasParent())
				VisitQuery(table.GetParent());
			while (table.HasCondition())
			{
				var link = table.GetCondition();
				VisitQuery(link.GetTable());
				table = link.GetTable();
			}
		}

		public void VisitNode(ColumnSchemaRow node)
		{
			if (node is SelectStatement && ((SelectStatement)node).IsDistinct())
				distinctFound = true;
		}

		public void VisitItem(SqlNode node)
		{
		}

		public void VisitExpression(Predicate predicate)
		{
			if (predicate is ValuePredicate)
				valuePredicateFound = true;
			if (predicate is IJoinNode)
				joinNodeFound = true;
		}

		/// <summary>
		/// Wraps the index's data type as a nested query aliased by the index name, so it is walked
		/// like any other table.
		/// </summary>
		public void VisitReference(IndexDefinition index)
		{
			VisitQuery(QualifiedName.BeginNestedQuery(index.GetDataType()).WithAlias(index.GetName()).Complete());
		}

		public bool HasBaseItem()
		{
			return valuePredicateFound;
		}

		public bool HasJoinItem()
		{
			return joinNodeFound;
		}

		public bool HasExpression()
		{
			return distinctFound;
		}
	}
}
