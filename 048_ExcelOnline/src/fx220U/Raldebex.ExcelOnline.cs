/*
 * Exposes the aTo interface by forwarding each call to Y when Y implements it, and otherwise
 * returns an empty sMz array or null. Before forwarding, di and mN call m.E(l, 3, 1) whenever m is
 * set.
 */
namespace fx220U {
    using cA;
    using cv;
    using dM;
    using eG;
    using FlXEMt;
    using fx;
    using lp;
    using nC;
    using pD;
    using qp;
    using rZ;
    using sH;
    using uo;
    using vX;
    using xu;
    using yA;
    using yQ;
    using zi;
    using zn;
    using System.Data.Common;
    using System.Diagnostics.CodeAnalysis;
    internal sealed class syP : syU , aTo {
        
        /// <summary>
        /// Passes all three arguments unchanged to the syU base constructor.
        /// </summary>
        protected internal syP(ajN owner, ara inner, sGv settings) : 
                base(owner, inner, settings) {
        }
        #region aT
        public sMz[] Yo() {
            sMz[] result;
            if ((this.Y is aTo)) {
                result = ((aTo)(this.Y)).Yo();
            }
            else {
                // This is a zero-length array rather than null, so callers can iterate the result
                // without checking.
                result = new sMz[0];
            }
            return  result;
        }
        public object di(string name, int index) {
            object result;
            if ((this.Y is aTo)) {
                // This runs only on the forwarding path, before the inner lookup.
                if ((this.m != null)) {
                    this.m.E(l, 3, 1);
                }
                result = ((aTo)(this.Y)).di(name, index);
            }
            else {
                // A caller cannot tell this null apart from a null returned by Y.
                result = null;
            }
            return  result;
        }
        public object mN(int ordinal) {
            object result;
            if ((this.Y is aTo)) {
                if ((this.m != null)) {
                    this.m.E(l, 3, 1);
                }
                result = ((aTo)(this.Y)).mN(ordinal);
            }
            else {
                result = null;
            }
            return  result;
        }
        #endregion
    }
}
