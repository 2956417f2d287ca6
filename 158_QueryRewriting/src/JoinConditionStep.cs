/*
 * Prunes range comparisons on the same column from a select's condition when that condition is a
 * pure AND tree or a pure OR tree. Process runs two passes: first > and >= with InnerJoinMatcher,
 * then < and <= with OuterJoinMatcher, with the second pass working on the first pass's result. In
 * each pass, CollectComparisons turns every leaf comparison into a candidate and lets the matcher
 * settle a new comparison against an earlier one. CombineConditions then rebuilds the condition
 * from the remaining candidates. The relation is replaced only if some pair was compared.
 */
using System;

namespace QueryRewriting
{
	internal class JoinConditionStep : RewriteStep
	{
		/// <summary>
		/// The statement whose table spec GetColumnSize reads, for every select reached, including
		/// nested ones.
		/// </summary>
		private readonly DbObject statement;

		public JoinConditionStep(RewriteStep a, ValueList<Exception> b, DbObject d)
			: base(a, b)
		{
			statement = d;
		}

		public override void Process(DbObject a, QueryContext b, RewriteContext d)
		{
			if (!(a is SourceItem))
			{
				return;
			}
			if (a is BinaryOperatorNode)
			{
				this.Process(((BinaryOperatorNode)a).A(), b, d);
				this.Process(((BinaryOperatorNode)a).G(), b, d);
				return;
			}
			SelectStatement2 h = (SelectStatement2)a;
			RewriteScope k = (new RewriteScope(this, Errors, b, d));
			k.Y(h);
			TableRef l = h.GetRelation();
			// A missing condition or a single comparison has nothing to merge.
			if (!(l != null && !(l is ComparisonExpression)))
			{
				return;
			}
			LogicalOperator m = 0;
			if (this.UsesOnlyOperator(l, LogicalOperator.And))
			{
				m = LogicalOperator.And;
			}
			else if (this.UsesOnlyOperator(l, LogicalOperator.Or))
			{
				m = LogicalOperator.Or;
			}
			// Mixed trees such as a AND (b OR c) are skipped because m stays 0.
			if (m == 0)
			{
				return;
			}
			ValueList<JoinCandidate> n = (new ValueList<JoinCandidate>());
			ValueList<ComparisonOp> o = (new ValueList<ComparisonOp>());
			o.Add(ComparisonOp.GreaterThan);
			o.Add(ComparisonOp.GreaterOrEqual);
			bool q = false;
			if (this.CollectComparisons(l, o, (new InnerJoinMatcher()), n, m, b, d))
			{
				l = this.CombineConditions(n, m);
				q = true;
			}
			n.Clear();
			o.Clear();
			o.Add(ComparisonOp.LessThan);
			o.Add(ComparisonOp.LessOrEqual);
			if (this.CollectComparisons(l, o, (new OuterJoinMatcher()), n, m, b, d))
			{
				l = this.CombineConditions(n, m);
				q = true;
			}
			if (q)
			{
				h.AddRelation(l);
			}
		}

		/// <summary>
		/// True when every LogicalExpression node uses b. Comparison leaves and non-TableRef
		/// children pass, and any other node kind fails.
		/// </summary>
		private bool UsesOnlyOperator(TableRef a, LogicalOperator b)
		{
			if (a is LogicalExpression)
			{
				LogicalExpression d = (LogicalExpression)a;
				if (b != d.F())
				{
					return false;
				}
				SchemaNode h = d.o();
				if (h is TableRef && !this.UsesOnlyOperator((TableRef)h, b))
				{
					return false;
				}
				SchemaNode k = d.s();
				if (k is TableRef && !this.UsesOnlyOperator((TableRef)k, b))
				{
					return false;
				}
			}
			else if (!(a is ComparisonExpression))
			{
				return false;
			}
			return true;
		}

		private bool CollectComparisons(SchemaNode a, ValueList<ComparisonOp> b, ExpressionComparer d, ValueList<JoinCandidate> h, LogicalOperator k, QueryContext l, RewriteContext m)
		{
			if (a is ComparisonExpression)
			{
				ComparisonExpression n = (ComparisonExpression)a;
				ComparisonOp o = n.W();
				string q = null;
				bool u = true;
				bool x = false;
				JoinCandidate y = null;
				// Only a comparison whose operator is in b, with a NamedExpression on the left and
				// a RowMatch holding a value on the right, is flagged and checked against earlier
				// candidates. All other comparisons are kept unflagged so the rebuilt condition
				// still contains them.
				if (ContainsOperator(o, b) && n.D() is NamedExpression)
				{
					NamedExpression z = (NamedExpression)n.D();
					q = z.GetQualifiedName();
					SchemaNode ab = n.L();
					if (ab is RowMatch && ab.HasValue())
					{
						y = (new JoinCandidate(n, q, true));
						// The scan runs backwards and stops at the first earlier flagged candidate
						// with the same name and an operator in b that compares without error. A
						// true result passes that candidate's index to h.B. A false result clears
						// u, so the new comparison is dropped.
						for (int ad = h.lK() - 1; ad >= 0; ad--)
						{
							JoinCandidate ah = h.RX(ad);
							if (!ah.HasOuterFlag() || !StringUtil.nk(q, ah.GetColumnName()) || !ContainsOperator(ah.GetJoin().W(), b))
							{
								continue;
							}
							try
							{
								if (d.CompareNodes(n, ah.GetJoin(), this.GetColumnSize(q, l, m), k))
								{
									h.B(ad);
								}
								else
								{
									u = false;
								}
								x = true;
							}
							catch (Exception)
							{
								continue;
							}
							break;
						}
					}
				}
				if (u)
				{
					h.Add((y ?? (new JoinCandidate(n, q, false))));
				}
				return x;
			}
			if (a is LogicalExpression)
			{
				LogicalExpression am = (LogicalExpression)a;
				bool ao = this.CollectComparisons(am.o(), b, d, h, k, l, m);
				bool aq = this.CollectComparisons(am.s(), b, d, h, k, l, m);
				return ao || aq;
			}
			return false;
		}

		/// <summary>
		/// Finds the size of the descriptor whose native type name matches a, for the root
		/// statement's table. It returns -99 when ExpressionRewriter.C holds. When no descriptor
		/// matches it throws, and CollectComparisons catches that.
		/// </summary>
		private int GetColumnSize(string a, QueryContext b, RewriteContext d)
		{
			MappingSpec h = statement.GetIdentifier();
			string k = h.M();
			if (ExpressionRewriter.C(k, d))
			{
				return -99;
			}
			ColumnDescriptor[] p = (b.Kl(h.j(), h.L(), k));
			for (int q = 0; q < p.Length; q++)
			{
				ColumnDescriptor n = p[q];
				if (StringUtil.nk(a, n.GetNativeTypeName()))
				{
					return (n.GetColumnSize());
				}
			}
			throw (ErrorFactory2.L("The column meta is not found!"));
		}

		private bool ContainsOperator(ComparisonOp a, ValueList<ComparisonOp> b)
		{
			for (int d = 0; d < b.lK(); d++)
			{
				if (a == b.RX(d))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the condition from the surviving candidates in the order they were collected,
		/// joined with operator b.
		/// </summary>
		private TableRef CombineConditions(ValueList<JoinCandidate> a, LogicalOperator b)
		{
			ValueList<TableRef> d = (new ValueList<TableRef>());
			for (int h = 0; h < a.lK(); h++)
			{
				d.Add(a.RX(h).GetJoin());
			}
			TableRef k = (SqlHelpers.CombineWithAnd(d, b));
			return k;
		}

		internal sealed class JoinCandidate
		{
			private ComparisonExpression condition;

			private string columnName;

			/// <summary>
			/// Set only for comparisons eligible for matching; unflagged candidates are never
			/// compared.
			/// </summary>
			private bool outerFlag;

			public JoinCandidate(ComparisonExpression a, string b, bool d)
				: base()
			{
				condition = a;
				this.columnName = b;
				outerFlag = d;
			}

			public ComparisonExpression GetJoin()
			{
				ComparisonExpression a = condition;
				return a;
			}

			public string GetColumnName()
			{
				string a = this.columnName;
				return a;
			}

			public bool HasOuterFlag()
			{
				bool a = outerFlag;
				return a;
			}
		}

		internal sealed class InnerJoinMatcher : ExpressionComparer
		{
			public InnerJoinMatcher()
				: base()
			{
				this.CompareTypedValues = true;
				this.CompareSubtrees = true;
			}

			/// <summary>
			/// Settles the &gt;/&gt;= pass. Under And, Greater returns true. Equal returns true
			/// only for a new &gt; against an earlier &gt;=: for x &gt;= 5 AND x &gt; 5, the x &gt;
			/// 5 comparison is kept and x &gt;= 5's index goes to h.B. Under Or, Greater returns
			/// false and Equal is true only for a new &gt;= against an earlier &gt;. Incomparable
			/// values and other operators throw.
			/// </summary>
			public override bool CompareNodes(ComparisonExpression a, ComparisonExpression b, int d, LogicalOperator h)
			{
				ExpressionComparer.ComparisonResult l = this.CompareExpressions(a.L(), b.L(), d);
				if (l == ExpressionComparer.ComparisonResult.Incomparable)
				{
					throw ErrorFactory2.L("The criteria can't be compared!");
				}
				ComparisonOp m, n;
				if (h == LogicalOperator.And)
				{
					if (l == ExpressionComparer.ComparisonResult.Greater)
					{
						return true;
					}
					if (l == ExpressionComparer.ComparisonResult.Equal)
					{
						m = a.W();
						n = b.W();
						return m == ComparisonOp.GreaterThan && n == ComparisonOp.GreaterOrEqual;
					}
					return false;
				}
				if (h == LogicalOperator.Or)
				{
					if (l == ExpressionComparer.ComparisonResult.Greater)
					{
						return false;
					}
					if (l == ExpressionComparer.ComparisonResult.Equal)
					{
						m = a.W();
						n = b.W();
						return m == ComparisonOp.GreaterOrEqual && n == ComparisonOp.GreaterThan;
					}
					return true;
				}
				throw ErrorFactory2.L("Not Supported!");
			}
		}

		internal sealed class OuterJoinMatcher : ExpressionComparer
		{
			public OuterJoinMatcher()
				: base()
			{
				this.CompareTypedValues = true;
				this.CompareSubtrees = true;
			}

			/// <summary>
			/// Mirrors InnerJoinMatcher for the &lt;/&lt;= pass. Under And, Greater returns false,
			/// Equal is true only for a new &lt; against an earlier &lt;=, and any other result is
			/// true. Under Or, these results are inverted.
			/// </summary>
			public override bool CompareNodes(ComparisonExpression a, ComparisonExpression b, int d, LogicalOperator h)
			{
				ExpressionComparer.ComparisonResult l = this.CompareExpressions(a.L(), b.L(), d);
				if (l == ExpressionComparer.ComparisonResult.Incomparable)
				{
					throw ErrorFactory2.L("The criteria can't be compared!");
				}
				ComparisonOp m, n;
				if (h == LogicalOperator.And)
				{
					if (l == ExpressionComparer.ComparisonResult.Greater)
					{
						return false;
					}
					if (l == ExpressionComparer.ComparisonResult.Equal)
					{
						m = a.W();
						n = b.W();
						return m == ComparisonOp.LessThan && n == ComparisonOp.LessOrEqual;
					}
					return true;
				}
				if (h == LogicalOperator.Or)
				{
					if (l == ExpressionComparer.ComparisonResult.Greater)
					{
						return true;
					}
					if (l == ExpressionComparer.ComparisonResult.Equal)
					{
						m = a.W();
						n = b.W();
						return m == ComparisonOp.LessOrEqual && n == ComparisonOp.LessThan;
					}
					return false;
				}
				throw ErrorFactory2.L("Not Supported!");
			}
		}
	}
}
