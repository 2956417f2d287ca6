/*
 * Walks a query tree, rebuilds only what a Rewrite override changes, and reports whether anything
 * changed. Evaluate passes query.T() to Process, which saves and restores phase and currentNode
 * around each node it walks. ProcessQuery and ProcessClauses set phase and then visit columns,
 * sources, where, expressions, having and sort orders, in that order. Changed clauses are written
 * back into the query through its setters. The Rewrite overloads dispatch by runtime type and
 * return the same instance when nothing beneath them changed, so every caller detects a change by
 * reference comparison.
 */
using System;

namespace QueryEngine
{
	internal abstract partial class ConditionRewriter
	{
		protected ConditionRewriter()
		{
		}

		/// <summary>
		/// Returns true when any clause was rewritten; the query object itself is changed in place
		/// through its setters rather than replaced.
		/// </summary>
		public bool Evaluate(CacheQuery query)
		{
			return this.Process(query.T());
		}

		/// <summary>
		/// Only function calls are descended into. Each argument is rewritten, and a new
		/// FunctionCall2 with the same name and alias is built only if some argument came back as a
		/// different instance. Unlike the generic list rewrite, a null argument is added to the new
		/// list rather than dropped.
		/// </summary>
		protected virtual NamedExpression Rewrite(NamedExpression expression)
		{
			FunctionCall2 functionCall = expression as FunctionCall2;
			NamedExpression result;
			if (functionCall != null)
			{
				ExpressionList<SqlExpression> arguments = functionCall.GetArguments();
				ExpressionList<SqlExpression> rewritten = new ExpressionList<SqlExpression>();
				bool changed = false;
				ListEnumerator<SqlExpression> enumerator = arguments.T();
				try
				{
					while (enumerator.MoveNext())
					{
						SqlExpression argument = enumerator.Current;
						SqlExpression newArgument = this.Rewrite(argument);
						// This is a reference comparison, not Equals, because a rewrite signals a
						// change only by returning a new object.
						if ((object)newArgument != (object)argument)
						{
							changed = true;
						}
						rewritten.Add(newArgument);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				result = ((!changed) ? expression : new FunctionCall2(functionCall.Name(), functionCall.Alias(), rewritten));
			}
			else
			{
				result = expression;
			}
			return result;
		}

		/// <summary>
		/// A subquery is processed in place through Process, so its clauses get their own phase,
		/// and the outer phase comes back afterwards. The same table reference is always returned,
		/// so this step alone never makes a source list count as changed.
		/// </summary>
		protected virtual TableReference2 Rewrite(TableReference2 table)
		{
			if (table != null && table.GetSubquery() != null)
			{
				this.Process(table.GetSubquery());
			}
			return table;
		}

		/// <summary>
		/// Dispatches by runtime type so that overrides of the specific overloads are reached from
		/// generic SqlExpression positions. It checks NamedExpression before Condition, and every
		/// other kind passes through unchanged. A null input comes back as null.
		/// </summary>
		protected virtual SqlExpression Rewrite(SqlExpression expression)
		{
			NamedExpression named = expression as NamedExpression;
			SqlExpression result;
			if (named != null)
			{
				result = this.Rewrite(named);
			}
			else
			{
				Condition condition = expression as Condition;
				if (condition != null)
				{
					result = this.Rewrite(condition);
				}
				else
				{
					result = expression;
				}
			}
			return result;
		}

		/// <summary>
		/// Sort items are returned unchanged unless an override rewrites them.
		/// </summary>
		protected virtual IOrderItem Rewrite(IOrderItem item)
		{
			return item;
		}

		/// <summary>
		/// Rewrites the parts of each condition kind and builds a new node only when a part came
		/// back as a different instance. A null part means it was removed. A logical condition
		/// collapses to its surviving side if that side is a Condition, and a NOT whose operand is
		/// removed is removed whole. Every other removal throws.
		/// </summary>
		protected virtual Condition Rewrite(Condition condition)
		{
			LogicalCondition logical = condition as LogicalCondition;
			if (logical != null)
			{
				SqlExpression left = this.Rewrite(logical.Left());
				SqlExpression right = this.Rewrite(logical.Right());
				// Example: in a AND b, if a comes back null and b is a Condition, b replaces the
				// whole node. If both come back null, right is not a Condition and the call
				// throws.
				if (left == null)
				{
					if (right is Condition)
					{
						return (Condition)right;
					}
					throw new Exception(ErrorFactory2.v("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
				}
				if (right == null)
				{
					if (left is Condition)
					{
						return (Condition)left;
					}
					throw new Exception(ErrorFactory2.v("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
				}
				if ((object)left != (object)logical.Left() || (object)right != (object)logical.Right())
				{
					return new LogicalCondition(left, logical.GetOperator(), right);
				}
				return condition;
			}
			NotCondition notCondition = condition as NotCondition;
			if (notCondition != null)
			{
				SqlExpression operand = this.Rewrite(notCondition.GetOperand());
				if (operand == null)
				{
					return null;
				}
				if ((object)operand != (object)notCondition.GetOperand())
				{
					return new NotCondition(operand);
				}
				return condition;
			}
			ExistsCondition exists = condition as ExistsCondition;
			if (exists != null)
			{
				SqlExpression left = this.Rewrite(exists.M());
				// The subquery is processed before the null check, so it may already have been
				// rewritten in place when the exception is thrown. The new ExistsCondition shares
				// the same subquery object.
				bool subqueryChanged = this.Process(exists.GetSubquery());
				if (left == null)
				{
					throw new Exception(ErrorFactory2.v("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
				}
				if ((object)left != (object)exists.M() || subqueryChanged)
				{
					return new ExistsCondition(left, exists.GetSubquery(), exists.Right(), exists.w());
				}
				return condition;
			}
			ExpressionNode node = condition as ExpressionNode;
			if (node != null)
			{
				// The context is processed in place. If it changed, a new wrapper around the same
				// context is returned so that parents see a new reference.
				if (this.Process(node.GetContext()))
				{
					return new ExpressionNode(node.GetContext());
				}
				return condition;
			}
			ComparisonCondition comparison = condition as ComparisonCondition;
			if (comparison != null)
			{
				SqlExpression left = this.Rewrite(comparison.Left());
				// A comparison with no right operand keeps the null right side and reuses its
				// escape unchanged; only the left operand is rewritten.
				if (comparison.Right() == null)
				{
					if (left == null)
					{
						throw new Exception(ErrorFactory2.v("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
					}
					if ((object)left != (object)comparison.Left())
					{
						return new ComparisonCondition(left, comparison.GetOperator(), comparison.GetCustomOperator(), (SqlExpression)null, comparison.Escape());
					}
				}
				else
				{
					SqlExpression right = this.Rewrite(comparison.Right());
					// Rewriting a null escape returns null, so a missing escape never counts as a
					// change.
					SqlExpression escape = this.Rewrite(comparison.Escape());
					if (left == null || right == null)
					{
						throw new Exception(ErrorFactory2.v("Deleting the left or right expression of SqlCondition is not supported.", new object[0]));
					}
					if ((object)left != (object)comparison.Left() || (object)right != (object)comparison.Right() || (object)escape != (object)comparison.Escape())
					{
						return new ComparisonCondition(left, comparison.GetOperator(), comparison.GetCustomOperator(), right, escape);
					}
				}
			}
			// Other condition kinds, and comparisons whose parts all came back unchanged, are
			// returned as they are.
			return condition;
		}

		/// <summary>
		/// Rewrites each item through RewriteItem and drops items that come back null. The original
		/// list is returned when every item came back as the same reference. Example: for [a, b, c]
		/// where b is rewritten to null, changed becomes true and the caller receives and stores
		/// the new list [a, c].
		/// </summary>
		protected virtual ExpressionList<T> Rewrite<T>(ExpressionList<T> items) where T : class
		{
			ExpressionList<T> rewritten = new ExpressionList<T>();
			bool changed = false;
			ListEnumerator<T> enumerator = items.T();
			ExpressionList<T> result;
			try
			{
				while (enumerator.MoveNext())
				{
					T item = enumerator.Current;
					T newItem = this.RewriteItem<T>(item);
					if ((object)newItem != (object)item)
					{
						changed = true;
					}
					if (newItem != null)
					{
						rewritten.Add(newItem);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			result = ((!changed) ? items : rewritten);
			return result;
		}

		/// <summary>
		/// For a SelectQuery, SetExpressions is given the query's existing IsAggregate() value.
		/// </summary>
		private bool ProcessQuery(IQueryTarget target)
		{
			bool flag = false;
			SelectQuery select = target as SelectQuery;
			if (select != null)
			{
				if (this.ProcessClauses(select))
				{
					flag = true;
				}
				this.phase = ParameterMode.Expressions;
				ExpressionList<SqlExpression> expressions = this.Rewrite<SqlExpression>(select.GetExpressions());
				if ((object)expressions != (object)select.GetExpressions())
				{
					select.SetExpressions(expressions, select.IsAggregate());
					flag = true;
				}
				this.phase = ParameterMode.Having;
				Condition having = this.Rewrite(select.GetHavingClause());
				if ((object)having != (object)select.GetHavingClause())
				{
					select.SetHavingClause(having);
					flag = true;
				}
			}
			else
			{
				JoinQuery join = target as JoinQuery;
				if (join != null)
				{
					IQueryTarget baseQuery = join.GetBaseQuery();
					IQueryTarget joinQuery = join.GetJoinQuery();
					// Both sides are walked before the results are combined, so the second side is
					// visited even when the first changed. They go through ProcessQuery rather
					// than Process, so currentNode stays on the join.
					bool baseChanged = this.ProcessQuery(baseQuery);
					bool joinChanged = this.ProcessQuery(joinQuery);
					flag = baseChanged || joinChanged;
				}
			}
			// Sort orders are handled for every IQueryTarget, including joins, after everything
			// else; phase is left at OrderBy until Process restores it.
			this.phase = ParameterMode.OrderBy;
			ExpressionList<IOrderItem> sortOrders = this.Rewrite<IOrderItem>(target.GetSortOrders());
			if ((object)sortOrders != (object)target.GetSortOrders())
			{
				target.SetSortOrders(sortOrders);
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// Each step runs whatever the earlier ones returned; the flag only accumulates.
		/// </summary>
		private bool ProcessClauses(ISqlExpression target)
		{
			bool flag = false;
			if (this.ProcessColumns(target))
			{
				flag = true;
			}
			if (this.ProcessSources(target))
			{
				flag = true;
			}
			if (this.ProcessWhere(target))
			{
				flag = true;
			}
			return flag;
		}

		private bool ProcessColumns(ISqlExpression target)
		{
			bool result = false;
			this.phase = ParameterMode.Columns;
			ExpressionList<NamedExpression> columns = this.Rewrite<NamedExpression>(target.GetColumns());
			if ((object)columns != (object)target.GetColumns())
			{
				target.SetColumns(columns);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// With the base Rewrite, a null where clause comes back null and counts as unchanged. If a
		/// non-null clause comes back null, SetWhereClause(null) is called.
		/// </summary>
		private bool ProcessWhere(ISqlExpression target)
		{
			bool result = false;
			this.phase = ParameterMode.Where;
			Condition where = this.Rewrite(target.GetWhereClause());
			if ((object)where != (object)target.GetWhereClause())
			{
				target.SetWhereClause(where);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// A SelectQuery's sources are rewritten as a list, which can drop entries. Any other node
		/// has at most one source, FirstSource, which is skipped when null.
		/// </summary>
		private bool ProcessSources(ISqlExpression target)
		{
			bool flag = false;
			this.phase = ParameterMode.Sources;
			SelectQuery select = target as SelectQuery;
			if (select != null)
			{
				ExpressionList<TableReference2> sources = this.Rewrite<TableReference2>(select.GetSources());
				if ((object)sources != (object)select.GetSources())
				{
					select.SetSources(sources);
					flag = true;
				}
				return flag;
			}
			if (target.FirstSource() != null)
			{
				TableReference2 source = this.Rewrite(target.FirstSource());
				if ((object)source != (object)target.FirstSource())
				{
					target.SetFirstSource(source);
					flag = true;
				}
			}
			return flag;
		}

		/// <summary>
		/// Example: while the outer WHERE is being walked, an EXISTS subquery sets phase to
		/// Columns, Sources and so on. After Process returns, phase is Where again, so the rest of
		/// the outer WHERE is seen in the right phase.
		/// </summary>
		private bool Process(ISqlExpression node)
		{
			ParameterMode previousPhase = this.phase;
			ISqlExpression previousNode = this.currentNode;
			this.currentNode = node;
			bool result = (node is IQueryTarget) ? this.ProcessQuery((IQueryTarget)node) : this.ProcessClauses(node);
			this.phase = previousPhase;
			this.currentNode = previousNode;
			return result;
		}

		/// <summary>
		/// Picks the overload by runtime type, checking NamedExpression, TableReference2,
		/// SqlExpression and IOrderItem in that order, and the first match wins. The result is cast
		/// back to T, which throws InvalidCastException if an override returns a type that T can't
		/// hold.
		/// </summary>
		private T RewriteItem<T>(T item) where T : class
		{
			NamedExpression named = item as NamedExpression;
			T result;
			if (named != null)
			{
				result = (T)(object)this.Rewrite(named);
			}
			else
			{
				TableReference2 table = item as TableReference2;
				if (table != null)
				{
					result = (T)(object)this.Rewrite(table);
				}
				else
				{
					SqlExpression expression = item as SqlExpression;
					if (expression != null)
					{
						result = (T)(object)this.Rewrite(expression);
					}
					else
					{
						IOrderItem orderItem = item as IOrderItem;
						if (orderItem != null)
						{
							result = (T)(object)this.Rewrite(orderItem);
						}
						else
						{
							result = item;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Names the clause being visited. It is set before each clause and is read by overrides
		/// such as the one in FilteredConditionRewriter.
		/// </summary>
		protected ParameterMode phase = ParameterMode.None;

		/// <summary>
		/// The node that Process is walking. Only Process sets and restores it, so the sides of a
		/// join leave it unchanged.
		/// </summary>
		protected ISqlExpression currentNode;
	}
}
