/*
 * Rewrites the conditions of a query block through an ibs helper. A ColumnTracker first visits the
 * block. Then its NE condition, its end expression and every join condition along the
 * derived-table chain of its source name go through the same helper. Chain links that changed are
 * rebuilt from the innermost outward.
 */
namespace Archiving {
internal sealed class ColumnReferenceRewriter : RewriteRule {
	public ColumnReferenceRewriter(RewriteRule a, ItemList2<System.Exception> d) : base(a, d) {
	}
	public 
	override void Rewrite(SqlStatement2 a, IVisitContext d) {
		ColumnNode e;
		ColumnTracker f;
		ibs g;
		Condition h, j;
		ObjectName m;
		DerivedTableNode n;
		var o = a is QueryBlock;
		if (!o) {
			return;
		}
		o = !(a is LimitNode);
		if (!o) {
			// A LimitNode holds two statements, Ql and QS; each gets the full rewrite, and the
			// LimitNode itself is left unchanged.
			this.Rewrite(((LimitNode)a).Ql(), d);
			this.Rewrite(((LimitNode)a).QS(), d);
		} else {
			e = (ColumnNode)a;
			f = new ColumnTracker(this, A, d);
			e.uY(f);
			// One ibs serves both conditions; after each n call its D result is written back,
			// whether or not n reported a change.
			g = new ibs();
			h = e.NE();
			o = h == null;
			if (!o) {
				g.n(h);
				e.uF((Condition)g.D());
			}
			j = e.GetEndExpression();
			o = j == null;
			if (!o) {
				g.n(j);
				e.P((Condition)g.D());
			}
			m = e.NN();
			o = m == null || m.U() == null;
			if (!o) {
				// A null result means no link in the chain changed, so the source name is rebuilt
				// only when something did.
				n = this.RewriteDerivedTable(m.U(), g);
				o = n == null;
				if (!o) {
					e.uv(ObjectName.O(m).CT(n).QT());
				}
			}
		}
	}
	private DerivedTableNode RewriteDerivedTable(DerivedTableNode a, ibs d) {
		ObjectName e;
		bool f;
		DerivedTableNode g;
		bool h;
		Condition j;
		// Null marks the end of the chain and doubles as the "nothing changed" answer to the
		// caller.
		var n = a == null;
		if (n) {
			return null;
		}
		e = a.I();
		f = false;
		n = e == null || e.U() == null;
		if (!n) {
			g = this.RewriteDerivedTable(e.U(), d);
			n = g == null;
			if (!n) {
				f = true;
				e = ObjectName.O(e).CT(g).QT();
			}
		}
		h = false;
		n = a.c() == null;
		if (!n) {
			j = a.c();
			h = d.n(j);
		}
		// Returning null lets each caller keep its original objects untouched.
		n = !h && !f;
		if (n) {
			return null;
		}
		// The helper's result is read only when this node's own condition was rewritten, since the
		// nested call has used the same helper.
		return new DerivedTableNode(a.j(), e, h ? (Condition)d.D() : a.c(), a.r(), a.w());
	}
}
}
