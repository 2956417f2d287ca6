/*
 * Removes comparisons from a query block's NE condition that test a column against a single-column
 * subquery over the same table, where that subquery has no condition, no joins and no positions.
 * SimplifyCondition walks nested B-connected binary expressions, drops such comparisons and
 * collapses each parent that lost a side. Rewrite stores the result only when a different object
 * comes back.
 */
namespace Archiving {
internal sealed class OuterJoinSimplifier : RewriteRule {
	public OuterJoinSimplifier(RewriteRule a, ItemList2<System.Exception> d) : base(a, d) {
	}
	public 
	override void Rewrite(SqlStatement2 a, IVisitContext d) {
		Condition e = a.NE();
		var f = this.SimplifyCondition(e, a.NN());
		// Reference comparison: an unchanged tree comes back as the same object, so nothing is
		// written; a fully removed condition comes back null and is written.
		var g = f == e;
		if (!g) {
			a.uF(f);
		}
	}
	private Condition SimplifyCondition(Condition a, ObjectName d) {
		BinaryExpression e;
		Expression f, g, h, j;
		bool m;
		var p = !(a is BinaryExpression);
		if (!p) {
			e = (BinaryExpression)a;
			// Only B-connected expressions are descended into; any other binary expression, and
			// everything below it, is returned untouched.
			p = !(e.U() == LogicalConnector.B);
			if (!p) {
				f = e.A();
				g = e.b();
				h = f;
				j = g;
				p = !(f is Condition);
				if (!p) {
					h = this.SimplifyCondition((Condition)f, d);
				}
				p = !(g is Condition);
				if (!p) {
					j = this.SimplifyCondition((Condition)g, d);
				}
				m = false;
				p = h == f;
				if (!p) {
					m = true;
				}
				p = j == g;
				if (!p) {
					m = true;
				}
				if (m) {
					// Example: in (X B Y), if X is redundant then h = null and j = Y unchanged, so
					// Y is returned alone; if Y were also removed, the whole node becomes null.
					if (h == null && j == null) {
						return null;
					}
					if (h == null) {
						return (Condition)j;
					}
					if (j == null) {
						return (Condition)h;
					}
					return new BinaryExpression(h, e.U(), j);
				}
			}
		} else {
			p = !(a is Comparison);
			if (!p) {
				p = !this.IsRedundantSubquery((Comparison)a, d);
				if (!p) {
					return null;
				}
			}
		}
		return a;
	}
	private bool IsRedundantSubquery(Comparison a, ObjectName d) {
		ColumnExpression e;
		ColumnInfoSource f;
		QueryBlock g;
		BufferList<Clause> h;
		var m = a != null && a.Ql() == ComparisonOperator.C;
		if (!m) {
			return false;
		}
		m = !(a.Qi() is ColumnExpression) || !(a.Qg() is ColumnInfoSource);
		if (m) {
			return false;
		}
		e = (ColumnExpression)a.Qi();
		f = (ColumnInfoSource)a.Qg();
		g = f.G();
		if (g.NE() != null) {
			return false;
		}
		if (g.GetJoins() != null && g.GetJoins().L() > 0) {
			return false;
		}
		if (g.StartPosition() > 0) {
			return false;
		}
		if (g.EndPosition() > 0) {
			return false;
		}
		h = g.NQ();
		m = h != null && h.L() == 1;
		if (!m) {
			return false;
		}
		m = StringUtil.Nu(e.D(), h.w(0).D());
		if (!m) {
			return false;
		}
		return this.IsSameTable(d, g.NN());
	}
	/// <summary>
	/// Matches only when both names exist and all three parts V, n and H compare equal under
	/// StringUtil.Nu.
	/// </summary>
	private bool IsSameTable(ObjectName a, ObjectName d) {
		bool e;
		var f = a != null && d != null;
		if (!f) {
			e = false;
		} else {
			f = StringUtil.Nu(a.V(), d.V());
			if (!f) {
				e = false;
			} else {
				f = StringUtil.Nu(a.n(), d.n());
				if (!f) {
					e = false;
				} else {
					f = StringUtil.Nu(a.H(), d.H());
					if (!f) {
						e = false;
					} else {
						e = true;
					}
				}
			}
		}
		return e;
	}
}
}
