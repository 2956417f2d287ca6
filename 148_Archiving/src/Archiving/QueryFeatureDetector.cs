/*
 * Visitor that records three flags while walking a statement: IWrapping conditions set hasJoin,
 * IAliased conditions set hasAggregate, and a QueryBlock with GetDistinct set sets hasSubquery.
 * Flags only move from false to true and are never reset, so one instance accumulates results over
 * every visit.
 */
namespace Archiving {
internal sealed class QueryFeatureDetector : QueryVisitor {
	private bool hasJoin = false;
	private bool hasAggregate = false;
	private bool hasSubquery = false;
	
	public void Visit(ObjectName c) {
		DerivedTableNode f;
		var g = c == null;
		if (!g) {
			var h = c.nn();
			if (h) {
				try {
					c.t().uY(this);
				}
				catch (System.Exception d) {
					throw ExceptionFactory.WrapException(d);
				}
			}
			var j = c.nd();
			if (j) {
				this.Visit(c.K());
			}
			// Follows the chain of derived tables through U().I(), visiting each linked name.
			while (c.nX()) {
				f = c.U();
				this.Visit(f.I());
				c = f.I();
			}
		}
	}

	public void Visit(SqlStatement2 c) {
		var d = c is QueryBlock && ((QueryBlock)c).GetDistinct();
		if (d) {
			this.hasSubquery = true;
		}
	}
	public void Visit(Clause c) {
	}

	public void Visit(Condition c) {
		var d = c is IWrapping;
		if (d) {
			this.hasJoin = true;
		}
		d = c is IAliased;
		if (d) {
			this.hasAggregate = true;
		}
	}
	public void Visit(ColumnReference c) {
		this.Visit(ObjectName.q(c.Qd()).Cg(c.QW()).A());
	}
	public bool HasJoin() {
		var c = this.hasJoin;
		return c;
	}
	public bool HasAggregate() {
		var c = this.hasAggregate;
		return c;
	}
	public bool HasSubquery() {
		var c = this.hasSubquery;
		return c;
	}
}
}
