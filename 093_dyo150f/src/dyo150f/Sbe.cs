/*
 * Holds the body of an rsb:default element, which the constructor accepts only as a child of
 * rsb:select, after SHS.S is applied to the parent. qI applies R and then id with the node's cho
 * to the context, then runs each child's handler in order, skipping children that have none.
 */
namespace dyo150f {
    internal sealed class Sbe : Srr {
        private SFv node;

        public Sbe(SFv element) {
            this.node = null;
            this.node = element;
            SHS.S(this.node.D());
            bool valid = this.node.D().x().Equals("rsb:select");
            if (!valid) {
                throw new SrY("rsb:default", "rsb:default cannot be a child of " + this.node.D().x() + ".", this.node);
            }
        }

        public void qI(SiM context) {
            context.R();
            context.id(this.node.cho);
            SbO children = this.node.v();
            Sue items = children.B();
            while (items.qf()) {
                SFv child = (SFv)items.qV();
                Srr runner = (Srr)child.chr;
                bool skip = runner == null;
                if (!skip) {
                    runner.qI(context);
                }
            }
        }
    }
}
