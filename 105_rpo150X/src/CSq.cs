/*
 * Implements an else operation. The constructor requires the operation on the node returned by the
 * element's a() to be one of four types and the element to have no attributes; DC runs the
 * element's child operations in order after two context calls.
 */
namespace rpo150X {
	internal sealed class CSq : Cql {

		private CyH element;

		public CSq(CyH a) : base() {
			this.element = a;
			Cad.d(this.element.a());
			bool allowed = this.element.a().b is CSJ || this.element.a().b is Cag || this.element.a().b is CoC || this.element.a().b is CvT;
			if (!allowed) {
				throw new Coy("rsb:else", "rsb:else can not be used here.", this.element);
			}
			bool noAttributes = a.clg == null || a.clg.N() == 0;
			if (!noAttributes) {
				throw new Coy("rsb:else", "rsb:else should not have any attributes.", this.element);
			}
		}
		public void DC(Caa a) {
			a.u();
			a.OX(this.element.clj);
			CHM children = this.element.r();
			CHi iterator = children.g();
			while (iterator.Do()) {
				CyH child = (CyH)iterator.DL();
				Cql operation = (Cql)child.b;
				// Children without an operation are skipped.
				if (operation != null) {
					operation.DC(a);
				}
			}
		}
	}
}
