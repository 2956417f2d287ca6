/*
 * QTx owns a GIs component created with itself as event receiver and exposes it through thin
 * accessors, which convert GRe into Tsm wherever they catch it. The virtual event methods forward
 * to an optional Gv parser, set in the constructor or by b, and subclasses override them; QTZ
 * overrides yZ and yd to react to elements. Dispose releases the component.
 */
using MelmeTro;

using System;

namespace dwo230R {
  internal class QTx : QTO, IDisposable {
    private GIs component = null;
    private Gv parser = null;

    public QTx() : this(null) {
    }
    public QTx(Gv l) : this(l, null) { }
    public QTx(Gv l, object f) {
      parser = l;
      try {
        // Without an explicit second argument, the component uses this instance in that role too.
        // Any GRe raised while creating or configuring the component is caught and discarded, so
        // construction does not fail on it.
        component = new GIs(this, f == null ? this : f);
        component.RV(true);
        component.Ry(true);
        component.RI(true);
        component.Rz("");
      } catch (GRe) {}
    }
    public void Dispose() {
      // Nulling the field makes a second Dispose call do nothing.
      if (null != component) {
        component.Dispose();
        component = null;
      }
    }
    public void b(Gv l) {
      parser = l;
    }
    public void H(bool m) {
      try {
        component.RV(m);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    /// <summary>
    /// Counts and indexed readers come in groups over three component lists: X, g and W read OT();
    /// S, o, Q, F and C read OW(); L, X, J, k and Y read OE(). Each indexed reader casts its entry
    /// to that list's element type. QTv.cl scans S() and o(i) and returns C(i) on a match.
    /// </summary>
    public int X() {
      int n = component.OT().Count;
      return n;
    }
    public string g(int i) {
      string s = ((GmG) component.OT()[i]).R();
      return s;
    }
    public string W(int i) {
      string s = ((GmG) component.OT()[i]).F();
      return s;
    }
    public void v(bool m) {
      try {
        component.RI(m);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    public int S() {
      int n = component.OW().Count;
      return n;
    }
    public string o(int i) {
      string s = ((GmB) component.OW()[i]).Q();
      return s;
    }
    public string Q(int i) {
      string s = ((GmB) component.OW()[i]).H();
      return s;
    }
    public string F(int i) {
      string s = ((GmB) component.OW()[i]).M();
      return s;
    }
    public string C(int i) {
      string s = ((GmB) component.OW()[i]).D();
      return s;
    }
    public int L() {
      int n = component.OE().Count;
      return n;
    }
    public string X(int i) {
      string s = ((GmQ) component.OE()[i]).E();
      return s;
    }
    public string J(int i) {
      string s = ((GmQ) component.OE()[i]).D();
      return s;
    }
    public string k(int i) {
      string s = ((GmQ) component.OE()[i]).g();
      return s;
    }
    public string Y(int i) {
      string s = ((GmQ) component.OE()[i]).o();
      return s;
    }
    public string u() {
      string s = component.VW();
      return s;
    }
    public string Y() {
      string s = component.VE();
      return s;
    }
    public string C() {
      string s = component.VT();
      return s;
    }
    /// <summary>
    /// s() and s(string) form a get/set pair on the component's current path; QTW saves the value
    /// before a search and restores it after each pushed match.
    /// </summary>
    public string s() {
      string s = component.mS();
      return s;
    }
    public void s(string m) {
      try {
        component.Rz(m);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    public string F() {
      string s = component.VI();
      return s;
    }
    public string o() {
      string s = component.Vg();
      return s;
    }
    public string n() {
      string s = component.Vz();
      return s;
    }
    public void g(char[] c, int s, int i) {
      try {
        component.o(c, s, i);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    public string I(string l) {
      try {
        return component.RF(l);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    public string U(string l) {
      try {
        return component.cB(l);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    public void I() {
      try {
        component.jjK();
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    public bool n(string m) {
      try {
        return component.RG(m);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    public void z(string m) {
      try {
        component.jlO(m);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    public void rb(string m) {
      try {
        component.RM(m);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    /// <summary>
    /// QTZ calls rH(false) right after pushing its match.
    /// </summary>
    public void rH(bool m) {
      try {
        component.Rt(m);
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }
    public void J() {
      try {
        component.jju();
      } catch (GRe e) {
        throw new Tsm(e);
      }
    }

    /// <summary>
    /// Every event callback below forwards to the parser only when one is set; with none, events
    /// are ignored unless a subclass overrides them.
    /// </summary>
    public virtual void nc(string Jp) {
      if (null != parser)
        parser.yr(Jp);
    }
    public virtual void nf(string Jp) {
      if (null != parser)
        parser.yG(Jp);
    }
    public virtual void yd(string I, string M, string L, bool E) {
      if (null != parser)
        parser.G(I, M, L, E);
    }
    public virtual void nt(string k) {
      if (null != parser)
        parser.yV(k);
    }
    public virtual void V(int l, string O) {
      if (null != parser)
        parser.js(l, O);
    }
    public virtual void qO(string I, string[] I_1) {
      if (null != parser)
        parser.jn(I, I_1);
    }
    public virtual void nx(string k) {
      if (null != parser)
        parser.yi(k);
    }
    public virtual void nd(string k) {
      if (null != parser)
        parser.yq(k);
    }
    public virtual void nZ(string q) {
      if (null != parser)
        parser.yh(q);
    }
    public virtual void qa(string I, string O) {
      if (null != parser)
        parser.jc(I, O);
    }
    public virtual void yZ(string i, string C, string t, bool Q) {
      if (null != parser)
        parser.V(i, C, t, Q);
    }
    public virtual void qr(string E, string R) {
      if (null != parser)
        parser.jf(E, R);
    }
  }
}
