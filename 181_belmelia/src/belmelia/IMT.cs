/*
 * Forwards each public call to the object held in U, adding its own steps in only two places. ffC
 * runs the base version before U's. fgB first clears any pending handle kept in kop.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using EvdeFen;

namespace belmelia {
internal sealed class IMT : IMQ, IMO {
    public void fgO(bool enabled) {
        this.U.fgO(enabled);
    }

    public void fgm(bool enabled) {
        this.U.fgm(enabled);
    }

    public override void ffC() {
        base.ffC();
        this.U.ffC();
    }

    public void fgB(IMv target) {
        // Zero in kop means no handle is pending. Otherwise the handle goes to base.U.q, kpa.s and
        // U.fgl, then kop is reset so a later fgB skips this.
        bool noPendingHandle = kop == 0L;
        if (!noPendingHandle) {
            base.U.q(kop);
            kpa.s(kop);
            this.U.fgl(kop);
            this.U.r();
            kop = 0L;
        }
        this.U.fgB(target);
    }

    public void UU(byte[] buffer, int offset, int count) {
        this.U.UU(buffer, offset, count);
    }

    public void HQ(int value) {
        this.U.HQ(value);
    }

    public void fgQ(int value) {
        this.U.fgQ(value);
    }

    public void fgP() {
        this.U.fgP();
    }

    public void fgv() {
        this.U.fgv();
    }

    public void fgy(string text) {
        this.U.fgy(text);
    }

    public void fgl(long handle) {
        this.U.fgl(handle);
    }
}
}
