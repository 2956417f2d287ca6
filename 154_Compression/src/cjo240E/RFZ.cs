/*
 * Passes each of its calls on to the object held in p, adding only ordering logic: mFF runs the
 * base step before p's, and mLA first hands any nonzero F to other helpers and p before passing
 * the target on.
 */
using System.Data.Common;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace cjo240E {
  internal sealed class RFZ : RFb, RFp {
    public void mLm(bool value) {
      this.p.mLm(value);
    }
    public void mLK(bool value) {
      this.p.mLK(value);
    }
    public override void mFF() {
      base.mFF();
      this.p.mFF();
    }
    public void mLA(RFN target) {
      if (this.F != 0L) {
        kxp.q(this.F); 
        kxu.M(this.F);
        this.p.mLv(this.F);
        this.p.w();
        // Clearing F keeps a later mLA call from handing the same value over again.
        this.F = 0L;
      }
      this.p.mLA(target); 
    }
    public void JK(byte[] buffer, int offset, int count) {
      this.p.JK(buffer, offset, count);
    }
    public void IF(int value) {
      this.p.IF(value);
    }
    public void mLF(int value) {
      this.p.mLF(value);
    }
    public void mpd() {
      this.p.mpd();
    }
    public void mpT() {
      this.p.mpT();
    }
    public void mLb(string text) {
      this.p.mLb(text);
    }
    public void mLv(long value) {
      this.p.mLv(value);
    }
  }
}
