/*
 * Resolves a clause of a SQL statement to a ColumnDefinition. Function calls and view nodes are
 * built into expressions by an ExpressionBuilder and typed through an evaluation context over the
 * connection, statement, default table and table-to-columns store. Table nodes take their numbers
 * from PrecisionCalculator applied to the node's aggregate, and any other clause is looked up by
 * name in the columns of its resolved table. A failed lookup gives null, or a placeholder column
 * when includeUnknownColumns is set and the table is known.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Archiving
{
	internal class ResourceResolver : CacheResolverBase
	{
		private SqlStatement2 statement;

		private ObjectName defaultTable;

		/// <summary>
		/// Lookups use lowercased table names, so only lowercase keys can ever match.
		/// </summary>
		private KeyedStore<string, ColumnCollection> tableColumns;

		private ExpressionBuilder builder;

		private EvaluationContext evaluationContext;

		private bool includeUnknownColumns;

		public ResourceResolver(ConnectionBase2 connection, SqlStatement2 statement, KeyedStore<string, ColumnCollection> tableColumns, bool includeUnknownColumns)
		{
			this.statement = statement;
			this.tableColumns = tableColumns;
			this.builder = new ExpressionBuilder();
			// Computed once here and used when a column has neither a qualifier nor a table
			// argument.
			this.defaultTable = statement.NN();
			this.evaluationContext = new ResourceContextImpl(connection, statement, this.defaultTable, tableColumns);
			this.includeUnknownColumns = includeUnknownColumns;
		}

		public override ColumnDefinition FindResource(ObjectName table, Clause clause)
		{
			ColumnDefinition result;
			bool flag = clause is FunctionCall;
			if (flag)
			{
				result = this.ForFunctionCall((FunctionCall)clause);
			}
			else
			{
				bool flag2 = clause is TableNode;
				if (flag2)
				{
					result = this.ForTableNode((TableNode)clause);
				}
				else
				{
					bool flag3 = clause is ViewNode;
					if (flag3)
					{
						result = this.ForViewNode((ViewNode)clause);
					}
					else
					{
						result = this.ForColumn(table, clause);
					}
				}
			}
			return result;
		}

		private ColumnDefinition ForTableNode(TableNode node)
		{
			AggregateCall aggregate = node.Nx();
			int num = PrecisionCalculator.BW(aggregate.f());
			int num2 = PrecisionCalculator.ip(aggregate.f(), num);
			int num3 = PrecisionCalculator.Bi(aggregate.f());
			// PrecisionCalculator derives three values from the aggregate's f() value, with the
			// second also depending on the first, and they are passed in that order after a 0.
			ColumnDefinition result = new ColumnDefinition(-1, "", "", null, null, node.D(), node.U(), aggregate.f(), 0, num, num2, num3, false, false, false, true, true, false, false, null, null, (Hashtable)null);
			return result;
		}

		private ColumnDefinition ForViewNode(ViewNode node)
		{
			// The cast throws InvalidCastException if the builder returns anything other than an
			// ArithmeticExpression for a view node.
			ArithmeticExpression expression = (ArithmeticExpression)this.builder.SF(node);
			// global:: selects the ColumnMetadata type outside the Archiving namespace, which is a
			// different type from Archiving.ColumnMetadata; its type code passes through
			// TypeCodeMapper.H before use.
			global::ColumnMetadata metadata = expression.GetResultType(this.evaluationContext);
			ColumnDefinition result = new ColumnDefinition(-1, "", "", null, null, node.D(), node.U(), TypeCodeMapper.H(metadata.ccc), 0, metadata.d, metadata.W, metadata.i, false, false, false, true, true, false, false, null, null, (Hashtable)null);
			return result;
		}

		private ColumnDefinition ForFunctionCall(FunctionCall call)
		{
			// Same path as ForViewNode, except that the builder's result must be a
			// FunctionExpression or the cast throws.
			FunctionExpression expression = (FunctionExpression)this.builder.SF(call);
			global::ColumnMetadata metadata = expression.GetResultType(this.evaluationContext);
			ColumnDefinition result = new ColumnDefinition(-1, "", "", null, null, ((Clause)call).D(), call.U(), TypeCodeMapper.H(metadata.ccc), 0, metadata.d, metadata.W, metadata.i, false, false, false, true, true, false, false, null, null, (Hashtable)null);
			return result;
		}

		private ColumnDefinition ForColumn(ObjectName table, Clause clause)
		{
			// Table precedence is the clause's NY() name, then the table argument, then
			// defaultTable; a named table is passed through statement.up before use.
			bool flag = clause.NY() != null;
			ObjectName resolvedTable;
			if (flag)
			{
				resolvedTable = this.statement.up(clause.NY().X());
			}
			else
			{
				bool flag2 = table != null;
				if (flag2)
				{
					resolvedTable = this.statement.up(table.X());
				}
				else
				{
					resolvedTable = this.defaultTable;
				}
			}
			// A table that does not resolve, or a missing default table, returns null before any
			// column lookup.
			if (resolvedTable == null)
			{
				return null;
			}
			string text = resolvedTable.P();
			string key = text.ToLower();
			ColumnDefinition result;
			bool flag3 = this.tableColumns.ContainsKey(key);
			if (flag3)
			{
				ColumnCollection columns = this.tableColumns.e(key);
				string text2 = clause.D();
				// A key that is present but maps to a null collection counts as not found, so it
				// can still produce a placeholder.
				bool flag4 = columns != null && ((IndexedList<ColumnDefinition>)columns).y(text2);
				if (flag4)
				{
					ColumnDefinition column = columns.GetColumnByName(text2);
					// When the statement's Nu() holds, a new definition is built from the stored
					// column's fields with fixed flags and a 0, so the stored instance itself is
					// not returned.
					bool flag5 = this.statement != null && this.statement.Nu();
					if (flag5)
					{
						result = new ColumnDefinition(-1, column.Name(), column.TypeName(), column.TableName(), column.AliasName(), column.Precision(), 0, column.Length(), column.Digits(), column.Rank(), false, false, false, true, false, false, false, column.CollationName(), column.Remarks(), AttributeHelpers.PairsOf(column));
						return result;
					}
					result = column;
					return result;
				}
				else
				{
					bool flag6 = this.includeUnknownColumns;
					if (flag6)
					{
						// The placeholder keeps the table name in its original case along with the
						// clause's name. A table missing from the store returns null even when
						// includeUnknownColumns is set.
						result = new ColumnDefinition(-1, "", "", text, text2, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, (IList<string>)null);
						return result;
					}
				}
			}
			result = null;
			return result;
		}
	}
}
