/*
 * Builds the argument list for a call on a handle. The handle comes first, with a UOg.L(4)
 * descriptor. Then comes one entry per query parameter in index order, typed by Ulz.U from the
 * parameter's type code, with dfc taken from UYM.B of the window's G, and carrying the parameter's
 * value.
 */
namespace ruo220N {
    internal sealed class UlD {
        private object handle;
        private Rbt q;
        private UHn win;
        public UlD(object inputStatement, Rbt q, UHn win) {
            this.handle = inputStatement;
            this.q = q;
            this.win = win;
        }

        public RMS<UOQ> R() {
            RMS<UOQ> lst = new RMS<UOQ>();
            
            UOQ uOQ = new UOQ();
            uOQ.U = UOg.L(4);
            uOQ.F = this.handle;
            lst.Add(uOQ);
            
            for (int index = 0; index < this.q.P(); index++) {
                UOQ uOQ2 = new UOQ();
                
                RbX rbX = this.q.h(index);
                uOQ2.U = Ulz.U(rbX.x());
                uOQ2.U.dfc = UYM.B(this.win.G);
                uOQ2.F = rbX.q();
                lst.Add(uOQ2);

            }
            
            return lst;
        }
    }
}
