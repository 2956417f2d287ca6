/*
 * Gives IDoc operations a client: e gets it from h with iSY.IDoc and this operation, keeps it in B
 * and returns it. Most callbacks do nothing; ZH passes B.i().l() back to B.V.
 */
namespace rys250J
{
    /// <summary>
    /// Base class for an IDoc operation.
    /// </summary>
    internal class iSo : iAZ, inZ, inc {
        
        protected internal iLB B = null;
        
        public iSo() {
        }
        
        public iLB e(iej context) {
            this.B = ((iLB)(h(context, iSY.IDoc, this)));
            iLB client ;
            client = this.B;
            return client;
        }
        
        public void aD(System.String name, System.String value) {
        }
        
        public void Zm(System.String name) {
        }
        
        public void au(System.String name, System.String value) {
        }
        
        public void ZH(System.String name) {
            string value;
            // Does nothing until e has stored a client in B.
            if ((this.B != null)) {
                value = this.B.i().l();
                this.B.V(value, null);
            }
        }
        
        public void St() {
        }
    }
}
