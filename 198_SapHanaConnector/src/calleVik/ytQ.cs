/*
 * Passes each call straight on to k. zN runs the base zN before k.zN. jww first handles a nonzero
 * mjk, then passes on its value.
 */
namespace calleVik {
  internal sealed class ytQ : yti, ytd {
    public void jwf(bool value) {
      k.jwf(value);
    }

    public void jwT(bool value) {
      k.jwT(value);
    }

    public override void zN() {
      base.zN();
      k.zN();
    }
    
    public void jww(ytg value) {
      // A nonzero mjk goes through r.O, W.d and k.jwN, then k.a runs and mjk is set to zero. A
      // later jww call therefore skips these steps until mjk is set again.
      bool noHandle = mjk == 0L; if (!noHandle) { r.O(mjk); W.d(mjk); k.jwN(mjk); k.a(); mjk = 0L; }
      k.jww(value);
    }
    
    public void hL(byte[] buffer, int offset, int count) {
      k.hL(buffer, offset, count);
    }
    
    public void Lq(int value) {
      k.Lq(value);
    }
    
    public void jwq(int value) {
      k.jwq(value);
    }
    
    public void jfL() {
      k.jfL();
    }
    
    public void jfX() {
      k.jfX();
    }
    
    public void jwK(string value) {
      k.jwK(value);
    }
    
    public void jwN(long value) {
      k.jwN(value);
    }
  }
}
