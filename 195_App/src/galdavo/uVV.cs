/*
 * Forwards every call to t; ZO also runs the base ZO first, and ExD first hands off a nonzero q.
 */
using galdavo;

namespace galdavo {
  internal sealed class uVV: uVl, uVS {
    public void Exi(bool i) {
      t.Exi(i);
    }

    public void ExC(bool i) {
      t.ExC(i);
    }

    public override void ZO() {
      base.ZO();
      t.ZO();
    }

    public void ExD(uVr i) {
      bool isClear = q == 0L;
      // Zeroing q after T.c, O.Q, t.ExJ and t.B keeps a later ExD from repeating them; t.ExD(i)
      // runs either way.
      if (!isClear) {
        T.c(q);
        this.O.Q(q);
        t.ExJ(q);
        t.B();
        q = 0L;
      }
      t.ExD(i);
    }

    public void nW(byte[] i, int p, int ae) {
      t.nW(i, p, ae);
    }

    public void Ub(int i) {
      t.Ub(i);
    }

    public void Exb(int i) {
      t.Exb(i);
    }

    public void EmJ() {
      t.EmJ();
    }

    public void EmZ() {
      t.EmZ();
    }

    public void ExU(string i) {
      t.ExU(i);
    }

    public void ExJ(long i) {
      t.ExJ(i);
    }
  }
}
