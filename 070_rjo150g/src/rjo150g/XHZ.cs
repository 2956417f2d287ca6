/*
 * Implements the rsb:else element. The constructor passes the node from element.m() to XaD.K. It
 * then checks that this node's J holds one of four allowed kinds and that the element has no
 * attributes, throwing XHe otherwise. iJ calls con.I() and con.mQ with the element's k value, then
 * runs iJ on each child's J object in order.
 */
namespace rjo150g {
    
    
    internal sealed class XHZ : rjo150g.XGC {
        
        private rjo150g.XFa element;
        
        public XHZ(rjo150g.XFa head) {
            this.element = head;
            rjo150g.XaD.K(this.element.m());
            if (!((((this.element.m().J is rjo150g.Xsu) 
                        || (this.element.m().J is rjo150g.XaB)) 
                        || (this.element.m().J is rjo150g.XGp)) 
                        || (this.element.m().J is rjo150g.Xea))) {
                throw new rjo150g.XHe("rsb:else", "rsb:else can not be used here.", this.element);
            }
            if (((head.cax != null) 
                        && (head.cax.f() != 0))) {
                throw new rjo150g.XHe("rsb:else", "rsb:else should not have any attributes.", this.element);
            }
        }
        
        public void iJ(Xay con) {
            con.I();
            con.mQ(this.element.k);
            rjo150g.Xms children = this.element.E();
            rjo150g.Xmr clist = children.q();
            while (clist.QB()) {
                rjo150g.XFa je = ((rjo150g.XFa)(clist.Qh()));
                // Each child's J is cast to XGC, and a null J is skipped.
                rjo150g.XGC obj1 = ((rjo150g.XGC)(je.J));
                if ((obj1 != null)) {
                    obj1.iJ(con);
                }
            }
        }
    }
}
