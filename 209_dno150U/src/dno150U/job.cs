/*
 * Plain field holders, in which PvY can copy itself, following its chain of J links, into another
 * PvY.
 */
namespace dno150U {
  class PvY {
    /// <summary>
    /// M copies every PvY field into target, then recurses along J. A null target.J is first
    /// created as a PvK if J is a PvK, else a PrK if J is a PrK, else a plain PvY. If J is null,
    /// target.J is left unchanged, and PvK's r and F are never copied.
    /// </summary>
    public void M(PvY target) {
      if (target.J == null && J != null) {
        if (J is PvK)
          target.J = new PvK();
        else if (J is PrK)
          target.J = new PrK();
        else
          target.J = new PvY();
      }

      if (target.J != null && J != null)
        J.M(target.J);
      target.A = this.A;
      target.u = u;
      target.R = R;
      target.cag = cag;
      target.B = B;
      target.V = V;
      target.n = this.n;
      target.D = this.D;
      target.P = this.P;
      target.I = I;
      target.g = g;
      target.O = O;
    }

    public PvY J = null;
    public string A = "";
    public string u = "";
    public string R = "";
    public string cag = "";
    public string B = "";
    public string V = "";
    public string n = "";
    public string D = "";
    public string P = "";
    public string I = "";
    public string g = "";
    public bool O = false;
  }

  class PvK : PvY {
    public Pes r = new Pes();
    public Pes F = new Pes();
  }

  internal sealed class PvU {
    public PeT<PvU> N = new PeT<PvU>();
    public PeZ<string, string> L = new PeZ<string, string>();
    public PeZ<string, string> I = new PeZ<string, string>();
    public string U = null;
    public string p = "";
    public string q = "";
    public PvU J = null;
  }
}
