/*
 * Rewrites the GZZ entries of each GZj after a GEM visit so that RightOuter joins become LeftOuter
 * joins with the sides swapped. we recurses through GZF into both branches and runs GEM on each
 * GZj. It then passes every entry of query.i() in which W finds a RightOuter join through G and
 * then d, and writes the list back with t only when some entry qualified.
 */
using System;

namespace ixberia {
  internal sealed class GNK : GMP {
    public GNK(GMP gMP, GqI<System.Exception> gqI) : base(gMP, gqI) {
    }

    public override void we(GFH gFH, BU bU) {
      bool flag = !(gFH is GZP);
      if (flag) {
        return;
      }
      flag = gFH is GZF;
      if (flag) {
        this.we(((GZF)gFH).W(), bU);
        this.we(((GZF)gFH).K(), bU);
        return;
      }
      GZj query = (GZj)gFH;
      GEM gEM = new GEM(this, this.s, bU);
      query.Xs(gEM);
      GBL<GZZ> tables = query.i();
      bool flag2 = false;
      for (int i = 0; i < tables.F(); i++) {
        GZZ gZZ = tables.H(i);
        flag = !GNK.W(gZZ);
        if (!flag) {
          flag2 = true;
          // G runs first, so d gets the folded chain; each rewritten entry replaces the old one at
          // the same index.
          gZZ = GNK.G(gZZ);
          gZZ = GNK.d(gZZ);
          tables.Q(i, gZZ);
        }
      }
      flag = !flag2;
      if (!flag) {
        query.t(tables);
      }
    }

    /// <summary>
    /// Folds a chain, in which each joined GZZ carries the next join in IC(), into successive GEV.K
    /// calls on an accumulator. Example: A joins to B and B joins to C. The first pass folds A and
    /// B, the second folds that result with C, then B's successor C has a null IC() and the loop
    /// ends.
    /// </summary>
    private static GZZ G(GZZ zZZ) {
      bool flag = zZZ == null || zZZ.IC() == null;
      GZZ gZZ;
      if (flag) {
        gZZ = zZZ;
      } else {
        bool flag2 = zZZ.IP();
        GZZ gZZ2;
        if (flag2) {
          gZZ2 = zZZ.IV();
        } else {
          bool flag3 = zZZ.IA();
          if (flag3) {
            gZZ2 = GZZ.c(zZZ.If()).j(zZZ.Ik()).G();
          } else {
            gZZ2 = GZZ.G(zZZ.Ih(), zZZ.IB(), zZZ.Iw()).i(zZZ.Ik()).i();
          }
        }
        GXM join = zZZ.IC();
        do {
          GZZ zZZ2 = join.K();
          // The right-hand side is copied with v(null), so its own join is not carried into the
          // fold.
          GZZ gZZ3 = GZZ.G(zZZ2.Ih(), zZZ2.IB(), zZZ2.Iw()).i(zZZ2.Ik()).v(null).x(zZZ2.IV()).d(zZZ2.If()).p(zZZ2.Ie()).a(zZZ2.IT()).c(zZZ2.IN()).i();
          // When Il() is true on the accumulator, it is wrapped with GZZ.y before the next fold.
          bool flag4 = gZZ2.Il();
          if (flag4) {
            gZZ2 = GZZ.y(gZZ2).i();
          }
          gZZ2 = GEV.K(gZZ2, gZZ3, join.n(), join.t(), join.r(), join.Q());
          join = zZZ2.IC();
        } while (join != null);
        gZZ = gZZ2;
      }
      return gZZ;
    }

    /// <summary>
    /// Only the first join of each level is examined, along with nested IV() sources and the chain
    /// through join.K(); a RightOuter type anywhere on that path returns true.
    /// </summary>
    private static bool W(GZZ zZZ) {
      bool flag = false;
      bool flag2 = zZZ == null || (!zZZ.Il() && !zZZ.IP());
      bool result;
      if (flag2) {
        result = flag;
      } else {
        bool flag3 = zZZ.IP();
        if (flag3) {
          flag = GNK.W(zZZ.IV());
        }
        flag3 = (flag || !zZZ.Il());
        if (flag3) {
          result = flag;
        } else {
          GXM join = zZZ.IC();
          bool flag4 = GFd.RightOuter == join.n();
          if (flag4) {
            result = true;
          } else {
            flag = GNK.W(join.K());
            result = flag;
          }
        }
      }
      return result;
    }

    private static GZZ d(GZZ zZZ) {
      bool flag = zZZ == null || (!zZZ.Il() && !zZZ.IP());
      GZZ result;
      if (flag) {
        result = zZZ;
      } else {
        bool flag2 = zZZ.IP();
        if (flag2) {
          GZZ zZZ2 = zZZ.IV();
          GZZ zZZ3 = GNK.d(zZZ2);
          flag2 = (zZZ2 != zZZ3);
          if (flag2) {
            zZZ = GZZ.G(zZZ.Ih(), zZZ.IB(), zZZ.Iw()).i(zZZ.Ik()).v(zZZ.IC()).x(zZZ3).d(zZZ.If()).p(zZZ.Ie()).a(zZZ.IT()).c(zZZ.IN()).i();
          }
        }
        flag2 = (zZZ.IC() != null);
        if (flag2) {
          GXM join = zZZ.IC();
          // Example: A RightOuter B with some condition becomes B carrying a LeftOuter join to A
          // with the same Q(), r() and t().
          flag2 = (GFd.RightOuter == join.n());
          if (flag2) {
            GZZ zZZ4 = join.K();
            flag2 = zZZ4.IP();
            if (flag2) {
              zZZ4 = GNK.d(zZZ4);
            }
            GZZ gZZ = zZZ4;
            flag2 = zZZ.IP();
            GZZ gZZ2;
            if (flag2) {
              GZZ inner = zZZ.IV();
              gZZ2 = GZZ.y(inner).i();
            } else {
              flag2 = zZZ.IA();
              if (flag2) {
                gZZ2 = GZZ.n(zZZ.Iw()).d(zZZ.If()).i(zZZ.Ik()).i();
              } else {
                flag2 = zZZ.IU();
                if (flag2) {
                  Wss reference = zZZ.Ie();
                  gZZ2 = GZZ.n(reference.d()).p(reference).i();
                } else {
                  gZZ2 = GZZ.G(zZZ.Ih(), zZZ.IB(), zZZ.Iw()).i(zZZ.Ik()).v(null).x(zZZ.IV()).d(zZZ.If()).p(zZZ.Ie()).a(zZZ.IT()).c(zZZ.IN()).i();
                }
              }
            }
            join = new GXM(GFd.LeftOuter, gZZ2, join.Q(), join.r(), join.t());
            zZZ = GZZ.G(gZZ.Ih(), gZZ.IB(), gZZ.Iw()).i(gZZ.Ik()).v(join).x(gZZ.IV()).d(gZZ.If()).p(gZZ.Ie()).a(gZZ.IT()).c(gZZ.IN()).i();
          }
        }
        GZZ result2 = zZZ;
        result = result2;
      }
      return result;
    }
  }
}
