/*
 * Decides whether a SELECT alias used in ORDER BY, GROUP BY or HAVING may be replaced by its
 * underlying expression, and gathers the column terms that expression depends on. ShouldExpand
 * walks the aliased expression with SliceCompatibilityChecker, which rejects it if it contains an
 * aggregate-with-context node or an aliased column whose name passes either NameNormalizer test.
 * GetSourceTerms walks the expression with ColumnCollector, which records column references and
 * those aliased columns the root query builder accepts. Both helpers are created fresh on each
 * call, so their accumulated state is never shared between expressions.
 */
using System;

namespace QueryRewriting {
	internal class AliasReplacer:SubqueryRewriter {
		/// <summary>
		/// Chains to the two-argument constructor with a null alias.
		/// </summary>
		public AliasReplacer(QueryPlanner ctx):this(ctx, null)
		{}

		public AliasReplacer(QueryPlanner ctx, String alias):base(ctx, alias)
		{}

		/// <summary>
		/// Uses tblRef as the fallback table for aliased columns that carry no table of their own.
		/// </summary>
		protected override ExpressionList<Expression2> GetSourceTerms(QueryPlanner ctx, SelectQuery tblRef, AliasedColumn e)
		{
			ExpressionList<Expression2> _refs = new ColumnCollector(ctx, tblRef).Collect(e);
			return _refs;
		}

		/// <summary>
		/// We can replace alias in order by/group by/having only if they are POD type and not an aggregate function
		/// Otherwise the query will be incorrect 
		/// </summary>
		override protected bool ShouldExpand(QueryPlanner ctx, AliasedColumn e)
		{
			bool rep = new SliceCompatibilityChecker().CheckSliceable(e);
			return rep;
		}

		/// <summary>
		/// Walks an expression without changing it and accumulates column-like nodes in columns.
		/// The list is never cleared, so repeated Collect calls on one instance append to the same
		/// list.
		/// </summary>
		class ColumnCollector : SqlTreeRewriter
		{
			public ColumnCollector(QueryPlanner d, SelectQuery p)
			{
				this.planner = d;
				this.defaultTable = p;
			}

			public ExpressionList<Expression2> Collect(Expression d)
			{
				this.RewriteOperand(d);
				ExpressionList<Expression2> _refs = this.columns;
				return _refs;
			}

			override protected bool VisitNode(QueryNode d)
			{
				bool ok = true;
				return ok;
			}

			/// <summary>
			/// Variable expressions are returned unchanged and not descended into, so nothing
			/// inside them is collected.
			/// </summary>
			override protected Expression RewriteOperand(Expression d)
			{
				Expression dThat;
				bool flag;

				flag = !(d is VariableExpression);
				if (!flag) {
					dThat = d;
				} else {
					dThat = base.RewriteOperand(d);
				}
				return dThat;
			}

			/// <summary>
			/// Procedure calls end the walk, so their arguments are not collected. Column
			/// references are recorded and not descended into. An aliased column is recorded and
			/// returned unchanged only when the root builder's Process accepts it, using its own
			/// table or defaultTable when it has none. Otherwise the walk continues into the
			/// aliased column through the base rewriter.
			/// </summary>
			override protected Expression2 RewriteExpression(Expression2 d)
			{
				IQueryBuilder ext;
				AliasedColumn e;
				SelectQuery tblRef;
				Expression2 dThat;
				bool flag;

				flag = !(d is ProcedureCallNode);
				if (!flag) {
					dThat = d;
				} else {
					flag = !(d is ColumnReference);
					if (!flag) {
						this.columns.Add(d);
						dThat = d;
					} else {
						flag = !(d is AliasedColumn);
						if (!flag) {
							ext = StatementHandler.ResolveRoot(this.planner);
							e = (AliasedColumn)d;
							tblRef = e.TB();
							flag = !(tblRef == null);
							if (!flag) {
								tblRef = this.defaultTable;
							}
							flag = !ext.Process(tblRef, e, false);
							if (!flag) {
								this.columns.Add(d);
								return d;
							}
						}
						dThat = base.RewriteExpression(d);
					}
				}
				return dThat;
			}

			readonly QueryPlanner planner;

			readonly SelectQuery defaultTable;

			readonly ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
		}

		/// <summary>
		/// Starts as sliceable and flips to false at the first disqualifying node. The flag is
		/// never reset, so one instance gives one answer.
		/// </summary>
		class SliceCompatibilityChecker : SqlTreeRewriter
		{
			/// <summary>
			/// Either an aggregate-with-context node, or an aliased column whose name satisfies
			/// NameNormalizer.S or NameNormalizer.k, marks the expression not sliceable and stops
			/// descent at that node. Every other node is walked further by the base rewriter.
			/// </summary>
			override protected Expression2 RewriteExpression(Expression2 d)
			{
				string n;
				Expression2 dThat;
				bool flag;

				flag = !(d is AggregateWithContext);
				if (!flag) {
					this.sliceable = false;
					dThat = d;
				} else {
					flag = !(d is AliasedColumn);
					if (!flag) {
						n = d.F();
						flag = !NameNormalizer.S(n) && !NameNormalizer.k(n);
						if (!flag) {
							this.sliceable = false;
							return d;
						}
					}
					dThat = base.RewriteExpression(d);
				}
				return dThat;
			}

			public bool CheckSliceable(Expression2 d)
			{
				this.RewriteExpression(d);
				bool result = this.sliceable;
				return result;
			}

			bool sliceable = true;
		}

		/// <summary>
		/// Supplies three option names, one each for alias replacement in ORDER BY, GROUP BY and
		/// HAVING.
		/// </summary>
		override protected String[] GetNameParts()
		{
			String[] re;
			String[] array;
			array = new String[] {
							"ReplaceAliasInOrderBy",
							"ReplaceAliasInGroupBy",
							"ReplaceAliasInHaving"
			};
			re = array;
			return re;
		}
	}
}
