/*
 * Checks that table qualifiers in join conditions name tables present in the query.
 * OnMetadataVisit collects tables into the shared list, either by flattening each source of a
 * select query or by visiting both sides of a join query. OnTableVisit then walks a join chain,
 * and OnProcedureVisit checks every column of each join condition against that list. Collection
 * must come first, because CheckAlias lets every column pass while the list holds one table or
 * none.
 */
using System;

namespace QueryEngine
{
	internal sealed class TableReferenceCollector : IVisitor
	{

		/// <summary>
		/// The list accumulates across visits, so the tables from both sides of a join query end up
		/// in one list.
		/// </summary>
		private ExpressionList<TableReference2> tables = new ExpressionList<TableReference2>();

		protected internal TableReferenceCollector()
		{
		}

		public void OnTableVisit(TableReference2 table)
		{
			TableReference2 current;
			AliasRef join;
			TableReference2 next;
			// The walk stops at the first table without a join clause, so the last table of the
			// chain contributes no condition.
			for (current = table; current != null && current.HasJoinClause(); current = next)
			{
				join = current.GetJoinClause();
				OnProcedureVisit(join.GetCondition());
				next = join.GetTable();
			}
		}

		public void OnMetadataVisit(ISqlExpression expression)
		{
			if (expression is SelectQuery)
			{
				ExpressionList<TableReference2> sources = ((SelectQuery)expression).GetSources();
				ListEnumerator<TableReference2> iter = sources.CreateEnumerator();
				try
				{
					while (iter.MoveNext())
					{
						TableReference2 joinedTable = iter.Current;
						try
						{
							QueryShapeHelpers.CollectTables(tables, joinedTable);
						}
						catch (Exception ex)
						{
							throw new MetadataException("SqlQueryChecker", MetadataHelper.DescribeError(ex));
						}
					}
				}
				finally
				{
					if (iter != null)
					{
						((IDisposable)iter).Dispose();
					}
				}
			}
			else if (expression is JoinQuery)
			{
				try
				{
					((JoinQuery)expression).GetBaseQuery().Accept(this);
					((JoinQuery)expression).GetJoinQuery().Accept(this);
				}
				catch (Exception ex2)
				{
					throw new MetadataException("SqlQueryChecker", MetadataHelper.DescribeError(ex2));
				}
			}
		}

		public void ValidateColumn(NamedExpression column)
		{
			CheckAlias(column, tables);
		}

		/// <summary>
		/// Recurses through logical and NOT conditions. Only comparison sides that are named
		/// expressions are checked; other operands are skipped.
		/// </summary>
		public void OnProcedureVisit(Condition condition)
		{
			if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;
				if (comparison.Left() is NamedExpression)
				{
					ValidateColumn((NamedExpression)comparison.Left());
				}
				if (comparison.Right() is NamedExpression)
				{
					ValidateColumn((NamedExpression)comparison.Right());
				}
			}
			else if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				if (logical.Left() is Condition)
				{
					OnProcedureVisit((Condition)logical.Left());
				}
				if (logical.Right() is Condition)
				{
					OnProcedureVisit((Condition)logical.Right());
				}
			}
			else if (condition is NotCondition)
			{
				NotCondition not = (NotCondition)condition;
				OnProcedureVisit((Condition)not.GetOperand());
			}
		}

		/// <summary>
		/// A qualifier matches a collected table by alias or by table name. Unqualified columns
		/// always pass, and when one table or none has been collected, every column passes.
		/// Example: with tables orders aliased o and items aliased i, o.id and items.id pass, while
		/// x.id throws.
		/// </summary>
		private static void CheckAlias(NamedExpression column, ExpressionList<TableReference2> tables)
		{
			bool found = false;
			string text = null;
			if (column.TableName() != null)
			{
				text = column.TableName().GetAlias();
				ListEnumerator<TableReference2> iter = tables.CreateEnumerator();
				try
				{
					while (iter.MoveNext())
					{
						TableReference2 table = iter.Current;
						if (MetadataHelper.NamesEqual(text, table.GetAlias()))
						{
							found = true;
							break;
						}
						if (MetadataHelper.NamesEqual(text, table.GetTableName()))
						{
							found = true;
							break;
						}
					}
				}
				finally
				{
					if (iter != null)
					{
						((IDisposable)iter).Dispose();
					}
				}
			}
			else
			{
				found = true;
			}
			if (tables.Size() <= 1)
			{
				found = true;
			}
			if (!found)
			{
				string eventLogName = "SqlQueryChecker";
				string messageFormat = "No table found with the alias '{0}'.";
				object[] args = new object[]
				{
					text
				};
				// Throws the error built by ErrorFactory2, with the unmatched alias as its
				// argument.
				throw ErrorFactory2.Create(eventLogName, messageFormat, args);
			}
		}
	}
}
