/*
 * Replaces a JOIN or WHERE condition that can never hold with BinaryExpression.M. A condition
 * whose current node is a TableSource is treated as a join condition. Plain comparisons are tested
 * with HasEqualNames, and anything else goes to IsUnsatisfiable, which walks AND chains and checks
 * each comparison on a column against the earlier ones through the shared ComparisonRules.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class DuplicateExpressionRewriter : SqlTreeRewriter
	{
		private readonly ComparisonRules rules;
		public DuplicateExpressionRewriter() : base()
		{
			this.rules = new ComparisonRules();
		}
		protected sealed override PredicateNode RewriteCondition(PredicateNode d)
		{
			// The clause kind is saved so that base.RewriteCondition can run with Join for a
			// table-source condition.
			ResolveMode ranature = this.clauseKind;
			bool re = this.PeekCurrentNode() is TableSource;
			if (re)
			{
				this.clauseKind = ResolveMode.Join;
			}
			PredicateNode i = base.RewriteCondition(d);
			if (i != null && (this.clauseKind == ResolveMode.Join || this.clauseKind == ResolveMode.Where))
			{
				bool u;
				if (i is BinaryExpression)
				{
					u = this.rules.HasEqualNames((BinaryExpression)i);
				}
				else
				{
					PropertyDictionary<string, object> iy = new PropertyDictionary<string, object>();
					u = this.IsUnsatisfiable(i, iy);
				}
				if (u)
				{
					return BinaryExpression.M;
				}
			}
			this.clauseKind = ranature;
			return i;
		}
		/// <summary>
		/// The dictionary is shared across both sides of an AND and keyed by the column's m()
		/// passed through Ct, so comparisons anywhere in the chain meet one another. OR nodes
		/// return false, and so does a VariableExpression unless its scope value has
		/// ValueKind.Boolean and yc(true) is false.
		/// </summary>
		private bool IsUnsatisfiable(Expression d, PropertyDictionary<string, object> i)
		{
			if (d is VariableExpression)
			{
				VariableExpression bv = (VariableExpression)d;
				if (bv.HasScope())
				{
					SqlValue ho = bv.GetScope();
					return ho.c() == ValueKind.Boolean && ho.yc(true) == false;
				}
			}
			else if (d is BinaryExpression)
			{
				BinaryExpression m = (BinaryExpression)d;
				if (m.G() == ConditionOperator.Never)
				{
					return true;
				}
				Expression n = m.U();
				if (n is ColumnReference)
				{
					Expression o = m.N();
					if (o is VariableExpression || o is ArgumentHolder)
					{
						string q = StringUtil2.Ct(((ColumnReference)n).m());
						// Per key, the entry goes from nothing to one BinaryExpression to a
						// ResultList<BinaryExpression>. A stored predicate that fails
						// IsNullComparable is replaced. Otherwise each new comparable predicate is
						// checked with CompareDefault against every stored one, and a single true
						// makes the chain unsatisfiable.
						object qd = i.Y(q);
						if (qd == null)
						{
							i.W(q, m);
						}
						else if (qd is BinaryExpression)
						{
							BinaryExpression qc = (BinaryExpression)qd;
							if (!this.rules.IsNullComparable(qc))
							{
								i.W(q, m);
							}
							else if (this.rules.IsNullComparable(m))
							{
								if (this.rules.CompareDefault(m, qc))
								{
									return true;
								}
								ResultList<BinaryExpression> sd = new ResultList<BinaryExpression>(2);
								sd.Add(qc);
								sd.Add(m);
								i.W(q, sd);
							}
						}
						else if (this.rules.IsNullComparable(m))
						{
							ResultList<BinaryExpression> oh = (ResultList<BinaryExpression>)qd;
							using (RowEnumerator<BinaryExpression> c0 = oh.c())
							{
								while (c0.MoveNext())
								{
									BinaryExpression qc = c0.get_Current();
									if (this.rules.CompareDefault(m, qc))
									{
										return true;
									}
								}
							}
							oh.Add(m);
						}
					}
				}
			}
			else if (d is LogicalCondition)
			{
				LogicalCondition pi = (LogicalCondition)d;
				if (pi.GetKind() == LogicalOperator.And)
				{
					return this.IsUnsatisfiable(pi.GetLeft(), i) || this.IsUnsatisfiable(pi.GetRight(), i);
				}
			}
			return false;
		}
	}
}
