/*
 * Specializes the chX tree rewriter. Table references lose their e() part unless y is set and
 * their V() part unless t is set. Union and table items are rebuilt around those changed
 * references. Column definitions get their type replaced from the candidates that q.ty returns.
 */
using System;

namespace eg220n {
// For MariaDB data translation
internal class chT : chX {
  protected internal cSP q = null;

  /// <summary>
  /// When false, Q drops the e() part of each ERZ it sees.
  /// </summary>
  private bool y = false;
  //What to do with database references
  private bool t = false;
  public chT (cSP _q, bool _y, bool _t) {
    this.q = _q;
    y = _y;
    t = _t;
  }

  /// <summary>
  /// EqI is tested before Eow because the cast shows that EqI is an Eow; in the other order, EqI
  /// items would be rebuilt as plain Eow.
  /// </summary>
  protected override EIJ JI(EIJ a) {
    // translata union and get table name
    if (a is EqI) {
      Eow p = (EqI)a;
      return new EqI(Q(p.PC()));
    } else if (a is Eow) {
      Eow p = (Eow)a;
      if (p.PT()) {
        return new Eow(Q(p.PC()), p.K(), p.V(), p.PI());
      } else {
        return new Eow(Q(p.PC()), p.K(), p.PI());
      }
    } else {
      return base.JI(a);
    }
  }
  protected override ERZ JI(ERZ a) {
    var ret = base.JI(Q(a));
    return ret;
  }
  /// <summary>
  /// Changes p in place and returns the same instance, so a caller comparing references sees no
  /// change.
  /// </summary>
  protected override EIn JI(EIn a) {
    EIn p = a;
    if (!cwn.sH(p.R)) {
      string[] newType = this.a(p.R, p.d, p.o, p.u);
      p.R = newType[0];
      p.d = newType[1];
      p.o = newType[2];
    }
    return base.JI(a);
  }

  protected virtual String[] a(string a, string t, string e, bool r) {
    bZw d = q.ty(a);
    if (d == null || d.Sd() == 0) {
      throw cnD.j("SQLServerDataAccess", "The data type {0} is not supported in DDL statement.", a);
    }
    // -1 is widened so that only a candidate whose P is int.MaxValue can hold it.
    int newLength = cwn.ii(t, -2);
    if (newLength == -1) {
      newLength = int.MaxValue;
    }
    // Picks the candidate with the smallest P that is at least newLength, or else the first one.
    // For newLength 300 and P values 255, 65535 and 16777215, 65535 replaces 255 and 16777215 is
    // skipped.
    cnS type = null;
    for (int i = 0; i < d.Sd(); i++) {
      if (type == null) {
        type = (cnS)d.N(i);
        continue;
      }
      cnS newType = (cnS)d.N(i);
      if (newLength <= newType.P) {
        if (newLength <= type.P && newType.P >= type.P) {
          continue;
        }
        type = newType;
      }
    }
    return cSP.K(type, t, e);
  }
  private ERZ Q(ERZ a) {
    if (a != null) {
      string part1 = a.e();
      string part2 = a.V();
      if (!y) {
        part1 = null;
      }
      if (!t) {
        part2 = null;
      }
      // A new ERZ is built only when a part was cleared, so untouched references keep their
      // identity.
      if (!cwn.@is(part1, a.e()) || !cwn.@is(part2, a.V())) {
        return new ERZ(part1, part2, a.x(), a.i(), a.L(), a.j(), a.t(), a.O(), a.f(), a.Y());
      }
    }
    return a;
  }
}
}
