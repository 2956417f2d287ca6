/*
 * Forwards nearly every call to o; RAT runs the base step before o.RAT, and RBc first hands any
 * nonzero O to kfo.h, D.u and o.RBp, calls o.o, then forwards.
 */
#nullable enable
#nullable disable warnings
namespace sx230X;

internal sealed class YFo : YFU , YFN {
    public void RBK(bool c) {
        o.RBK(c);
    }
    public void RBH(bool c) {
        o.RBH(c);
    }
    public override void RAT() {
        base.RAT();
        o.RAT();
    }
    public void RBc(YFl c) {
        bool e = O != 0L;
        if (e) {
            kfo.h(O);
            D.u(O);
            o.RBp(O);
            o.o();
            // Resetting to zero makes a later RBc skip these steps unless O changes.
            O = 0L;
        }
        o.RBc(c);
    }
    public void ye(byte[] c, int e, int i) {
        o.ye(c, e, i);
    }
    public void pH(int c) {
        o.pH(c);
    }
    public void RBF(int c) {
        o.RBF(c);
    }
    public void ROp() {
        o.ROp();
    }
    public void ROZ() {
        o.ROZ();
    }
    public void RBV(string c) {
        o.RBV(c);
    }
    public void RBp(long c) {
        o.RBp(c);
    }
}
