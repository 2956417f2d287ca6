/*
 * Rewrites COUNT_BIG function nodes as COUNT: xf picks out SiZ nodes named count_big, and xK
 * builds a new SiZ named COUNT from the same parts.
 */
using dbo230h;

namespace dbo230h {
  internal sealed class Aggregation : Sbv {

    public SiS xK(Sih c) {
      SiZ countBig = (SiZ)c;
      SiS count = new SiZ("COUNT", ((Sih)countBig).c(), countBig.X(), countBig.uS(), countBig.c());
      return count;
    }

    public bool xf(Sih c) {
      return c is SiZ && aa.PV(c.A(), "count_big");
    }
  }
}
