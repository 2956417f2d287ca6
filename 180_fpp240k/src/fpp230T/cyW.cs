/*
 * Forwards its calls to the inner object n, and before passing a message on, it first hands any
 * pending nonzero g to lbt, w and n.
 */
namespace fpp230T 
{
  sealed class cyW: cyT, cyu 
  {
    public void YDx(bool value) {
      n.YDx(value);
    }

    public void YDb(bool value) {
      n.YDb(value);
    }

    public override void Ybp() {
      // The base class's work runs before n is called.
      base.Ybp();
      n.Ybp();
    }

    public void YDY(cym message) {
      // Zeroing g afterwards makes this a one-time hand-off, so later messages skip it until g is
      // set again.
      if(g != 0) {
        lbt.G(g);
        w.s(g);
        n.YDW(g);

        n.k();
        g = 0;
      }
      n.YDY(message);
    }

    public void uW(byte[] buffer, int offset, int count) {
      n.uW(buffer, offset, count);
    }

    public void fz(int value) {
      n.fz(value);
    }

    public void YMz(int value) {
      n.YMz(value);
    }

    public void YDe() {
      n.YDe();
    }

    public void YDg() {
      n.YDg();
    }

    public void YDp(string value) {
      n.YDp(value);
    }

    public void YDW(long value) {
      n.YDW(value);
    }

  }
}
