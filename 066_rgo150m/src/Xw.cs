using System;

namespace rgo150m {
  /// <summary>
  /// Holds paging and output settings and a list of XH handlers (agk). Reads go to the handler at
  /// index agi, or to the default handler o if that slot is empty.
  /// </summary>
  internal class Xw : Xe {
    public Xw(object owner,
              object context)
        : base(context) {
      o = new XH(owner,
                 context,
                 this);
      agk.Clear();
      try {
        // Failures here are swallowed; maxResults still starts at -1 and the raw-output flags
        // start false.
        ResetState();
        maxResults = -1;
        returnRawString = false;
        agj = false;
      }
      catch (Exception) {}
    }

    private void ResetState() {
      agi = 0;
      storedValue = 0;
      N.j(0);
    }

    public int R() {
      int value = maxResults;
      return value;
    }

    public void s(int value) {
      maxResults = value;
    }

    public virtual void KE() {
      ResetState();
    }

    public void F() {
      XH handler = Kl();
      handler.Kt();
    }

    protected internal virtual XH Kl() {
      XH handler = GetHandler(agi);
      if (handler != null) {
        return handler;
      }
      return o;
    }

    private XH GetHandler(int index) {
      if (index < agk.N()) {
        return (XH) agk.s(index);
      }
      return null;
    }

    /// <summary>
    /// Broadcast helpers stop at the first empty slot and never go past index 9, so handlers after
    /// a gap or beyond ten get nothing.
    /// </summary>
    public void p(string value) {
      for (int index = 0; index < 10; index++) {
        XH handler = GetHandler(index);
        if (handler == null) {
          break;
        }
        handler.u(value);
      }
    }

    public void Q(string path) {
      // An empty path is ignored, so the current XPath stays unchanged.
      if (((XL) this).o(path) != 0) {
        XH handler = Kl();
        handler.e(path);
      }
    }

    public string p() {
      XH handler = Kl();
      string value = handler.p();
      return value;
    }

    public JM j() {
      JM children = Kl().G();
      return children;
    }

    public MF v() {
      MF value = Kl().FX();
      return value;
    }

    public void e(MF value) {
      for (int index = 0; index < 10; index++) {
        XH handler = GetHandler(index);
        if (handler == null) {
          break;
        }
        handler.wp(value);
      }
    }

    public int s() {
      int value = storedValue;
      return value;
    }

    public override void Z(int value) {
      storedValue = value;
    }

    public bool G() {
      bool value = returnRawString;
      return value;
    }

    public void k(string value) {
      XH handler = Kl();
      handler.D(value);
    }

    public string D() {
      XH handler = Kl();
      string value = handler.I();
      return value;
    }

    public string Q() {
      XH handler = Kl();
      string value = handler.e();
      return value;
    }

    public string u() {
      XH handler = Kl();
      string value = handler.N();
      return value;
    }

    public string c() {
      XH handler = Kl();
      string value = handler.T();
      return value;
    }

    /// <summary>
    /// Every existing entry whose name matches is updated, and a new entry is still appended
    /// afterwards, so the same name can end up in N more than once. A null name is stored as "".
    /// </summary>
    public void W(string name,
                  string value) {
      if (name == null) {
        name = "";
      }
      for (int index = 0; index < N.N(); index++) {
        LX existing = (LX) N.s(index);
        if (r(name,
              existing.k()) == 0) {
          existing.s(value);
        }
      }
      LX added = new LX();
      added.e(name);
      added.s(value);
      N.Add(added);
    }

    /// <summary>
    /// Get requests return the value as text. Set requests update the value and return "".
    /// XElement, XParent, XSubTree, XText and the child properties are read-only, so setting them
    /// does nothing.
    /// </summary>
    protected internal override string P(Ye property) {
      if (property.W("MaxResults")) {
        if (property.j()) {
          return R() + "";
        }
        s(property.k());
      }
      else if (property.W("IncludeQueryParams")) {
        if (property.j()) {
          return agj + "";
        }
        agj = property.u();
      }
      else if (property.W("ReturnRawString")) {
        if (property.j()) {
          return returnRawString + "";
        }
        returnRawString = property.u();
      }
      else if (property.W("XPath")) {
        if (property.j()) {
          return p();
        }
        Q(property.H());
      }
      else if (property.W("XElement")) {
        if (property.j()) {
          return D();
        }
      }
      else if (property.W("XParent")) {
        if (property.j()) {
          return Q();
        }
      }
      else if (property.W("XSubTree")) {
        if (property.j()) {
          return u();
        }
      }
      else if (property.W("XText")) {
        if (property.j()) {
          return c();
        }
      }
      else if (property.W("XChildCount")) {
        if (property.j()) {
          return j().N() + "";
        }
      }
      else if (property.W("XChildName")) {
        if (property.j()) {
          int index = property.Q();
          // A child index outside 0..count-1 gives "" rather than an exception.
          if (index >= 0 && index < j().N()) {
            vS child = (vS) j().s(index);
            return child.L();
          }
          return "";
        }
      }
      else if (property.W("XChildXText")) {
        if (property.j()) {
          int index = property.Q();
          if (index >= 0 && index < j().N()) {
            vS child = (vS) j().s(index);
            return child.a();
          }
          return "";
        }
      }
      else {
        // Unknown properties are read from the active handler. They are written to every handler
        // and then to the base, and any error from the base is swallowed.
        if (property.j()) {
          return Kl().P(property);
        }
        for (int index = 0; index < 10; index++) {
          XH handler = GetHandler(index);
          if (handler == null) {
            break;
          }
          handler.P(property);
        }
        try {
          base.P(property);
        }
        catch (Exception) {}
      }
      return "";
    }

    protected internal virtual void I(Fu buffer) {
    }

    public virtual void KM(int code) {
    }

    public virtual void B(int code,
                          string text) {
    }

    public virtual void d(int code,
                          string text) {
    }

    public virtual void KE(int code) {
    }

    public override void U(int code,
                           string text) {
    }

    public virtual void C(string name,
                          string value) {
    }

    public virtual void w(string first,
                          string second,
                          string third,
                          string fourth,
                          string fifth,
                          bool flag) {
    }

    public virtual void Kl(int code) {
    }

    public virtual void t(string name,
                          int code,
                          string text) {
    }

    public virtual void J(int code,
                          long offset,
                          int length,
                          byte[] data) {
    }

    public virtual void Kq(string text) {
    }

    public virtual void q(byte[] data,
                          string first,
                          string second,
                          string third,
                          bool[] flags) {
    }

    protected internal int agi;
    protected internal XH o;
    protected internal JM N = new JM();
    protected internal JM agk = new JM();
    protected internal bool agj;
    private int storedValue;
    private int maxResults;
    private bool returnRawString;
  }

}
