namespace dno150U {

  using System;
  using System.IO;

  abstract class Prq : Prm {
    protected internal PnY H;
    /// <summary>
    /// Every verb method calls qK after setting D, and X when a URL is given, and before reading
    /// aD(), so an override sees the verb already in place.
    /// </summary>
    protected internal abstract void qK();

    public abstract void pt( string name, string value );

    public abstract string GN();

    public abstract string aV();

    public abstract int Gz();

    public abstract string ab();

    public abstract string aD();

    public abstract byte[] ai();

    public abstract Stream ap();

    /// <summary>
    /// X stays null until a URL-taking verb method or qb sets it; the parameterless verb methods
    /// reuse whatever X already holds.
    /// </summary>
    protected internal string X = null;

    public void pp( string name, string value ) {
      Q.v( name, value );
    }

    protected internal Pej P = new Pej();

    public void ax( UL listener ) {
      ccb = listener;
    }

    protected internal string[] d = null;

    protected internal string[] W = null;

    protected internal string[] M = null;

    protected internal string y = null;

    protected internal string l = null;

    public void pG( string name, string value ) {
      this.P.v( name, value );
    }

    protected internal string V = "";

    protected internal string h = "";

    protected internal string j = "";

    protected internal string m = "";

    protected internal string B = null;

    protected internal string c = "false";

    protected internal int T = -1;

    protected internal string p = null;

    public string Gw() {
      this.D = "get";
      qK();
      string result = aD();
      return result;
    }

    public string aO( string url ) {
      this.X = url;
      this.D = "get";
      qK();
      string result = aD();
      return result;
    }

    public string Gx() {
      this.D = "post";
      qK();
      string result = aD();
      return result;
    }

    public string ay( string url ) {
      this.X = url;
      this.D = "post";
      qK();
      string result = aD();
      return result;
    }

    public string GO() {
      this.D = "put";
      qK();
      string result = aD();
      return result;
    }

    public string aJ( string url ) {
      this.X = url;
      this.D = "put";
      qK();
      string result = aD();
      return result;
    }

    public string Gy() {
      this.D = "delete";
      qK();
      string result = aD();
      return result;
    }

    public string @as( string url ) {
      this.X = url;
      this.D = "delete";
      qK();
      string result = aD();
      return result;
    }

    public string GJ() {
      this.D = "head";
      qK();
      string result = aD();
      return result;
    }

    public string aN( string url ) {
      this.X = url;
      this.D = "head";
      qK();
      string result = aD();
      return result;
    }

    /// <summary>
    /// az has no parameterless form and sets D to upload, which is not one of the HTTP method names
    /// the other verb methods use.
    /// </summary>
    public string az( string url ) {
      this.X = url;
      this.D = "upload";
      qK();
      string result = aD();
      return result;
    }

    public void Gs() {
      this.P = new Pej();
      d = null;
      W = null;
      s = new Pej();
      I = null;
      Q = new Pej();
    }

    public Pej at() {
      Pej result = cby;
      return result;
    }

    public Pej aG() {
      Pej result = f;
      return result;
    }

    public string aa() {
      string result = yV;
      return result;
    }

    public string aq() {
      string result = yh;
      return result;
    }

    public string aK() {
      string result = o;
      return result;
    }

    protected internal string E = null;

    protected internal string a = null;

    protected internal Pej s = new Pej();

    public void pa( string name, string value ) {
      s.v( name, value );
    }

    protected internal int L = 60;

    protected internal string q = null;

    protected internal string I = null;

    protected internal string G = null;

    protected internal string D = null;

    protected internal string K = null;

    /// <summary>Sets the HTTP protocol version to use: "1.0" (or "1") or "1.1"; null selects "1.1".</summary>
    public void qV( string version ) {
      if ( version == null ) {
        o = "1.1";
      } else if ( version.Equals( "1.0" ) || version.Equals( "1" ) ) {
        o = "1.0";
      } else if ( version.Equals( "1.1" ) ) {
        o = "1.1";
      } else {
        // Matching uses exact, case-sensitive Equals, so values such as "HTTP/1.1" or "1.1 " throw
        // PcK. Because the throw comes first, o, which aK reads back, keeps its previous value.
        throw new PcK( "Unknown HTTP Protocol version: " + version );
      }
    }

    public int qD() {
      int result = this.L;
      return result;
    }

    /// <summary>
    /// L starts at 60 and is stored here without a range check. The parameterless qD() reads it,
    /// while the qD(Pej) overload replaces P instead.
    /// </summary>
    public void qx( int value ) {
      this.L = value;
    }

    public string ac() {
      string result = this.X;
      return result;
    }

    public void qb( string value ) {
      this.X = value;
    }

    public void qD( Pej formValues ) {
      this.P = formValues;
    }

    public Pej au() {
      Pej result = this.P;
      return result;
    }

    public string ah() {
      string result = y;
      return result;
    }

    public void qi( string value ) {
      y = value;
    }

    public string aF() {
      string result = l;
      return result;
    }

    public void qp( string value ) {
      l = value;
    }

    /// <summary>
    /// The parameterless qi returns q, while the qi(string) overload writes y, which ah reads.
    /// </summary>
    public string qi() {
      string result = this.q;
      return result;
    }

    public string al() {
      string result = V;
      return result;
    }

    public void qt( string value ) {
      V = value;
    }

    public string aE() {
      string result = B;
      return result;
    }

    public void qG( string value ) {
      B = value;
    }

    /// <summary>
    /// T starts at -1 and is read by aR(). The parameterless qa overload reads the bool v instead,
    /// which qs writes and which starts true.
    /// </summary>
    public void qa( int value ) {
      this.T = value;
    }

    public int aR() {
      int result = this.T;
      return result;
    }

    public string qp() {
      string result = I;
      return result;
    }

    public void qO( string value ) {
      qy( value );
    }

    public void qq( string value ) {
      p = value;
    }

    /// <summary>
    /// Keys are taken in the order the Per enumerator from values.e() yields them and written
    /// unchanged, while each value passes through Pcg.IT. An &amp; goes in only when builder.g() is
    /// above zero, so pairs a→1 and b→2 give a=IT(1)&amp;b=IT(2), and an empty collection gives an
    /// empty string.
    /// </summary>
    protected internal string Y( Pej values ) {
      PHU builder = new PHU();
      Per keys = values.e();
      while ( keys.Gl() ) {
        string key = (string)keys.GF();
        if ( builder.g() > 0 ) {
          builder.ac( "&" );
        }
        builder.ac( key );
        builder.ac( "=" );
        builder.ac( Pcg.IT( (string)values.H( key ) ) );
      }
      return builder.ToString();
    }

    public string qt() {
      string result;
      if ( I != null && !I.Equals( "" ) || Q.r() <= 0 ) {
        result = I;
      } else {
        result = this.Y( Q );
      }
      return result;
    }

    public string am() {
      string result = p;
      return result;
    }

    public void qy( string value ) {
      if ( !Pcg.IY( value ) ) {
        if ( value.StartsWith( "file://" ) ) {
          I = Pcg.U( PHX.W( value, "file://".Length ) );
        } else {
          I = value;
        }
      }
    }

    /// <summary>
    /// This overload only stores S, which aw reads back. The parameterless abstract qK is the one
    /// the verb methods call.
    /// </summary>
    public void qK( string value ) {
      S = value;
    }

    public void qJ( string value ) {
      G = value;
    }

    public string aw() {
      string result = S;
      return result;
    }

    public string qG() {
      string result = G;
      return result;
    }

    public void qc( string value ) {
      t = value;
    }

    public string ax() {
      string result = t;
      return result;
    }

    public void qs( bool value ) {
      this.v = value;
    }

    public void qu( string value ) {
      cbv = value;
    }

    public string aO() {
      string result = cbv;
      return result;
    }

    public bool qa() {
      bool result = this.v;
      return result;
    }

    public void qh( string value ) {
      this.F = value;
    }

    public string ay() {
      string result = this.F;
      return result;
    }

    protected internal string S = null;

    protected internal string t = null;

    protected internal string cbv = null;

    public void qF( string value ) {
      r = value;
    }

    public string aJ() {
      string result = r;
      return result;
    }

    public void ql( int value ) {
      cbw = value;
    }

    public int @as() {
      int result = cbw;
      return result;
    }

    public void qE( string value ) {
      U = value;
    }

    public string aN() {
      string result = U;
      return result;
    }

    /// <summary>
    /// F starts as auto, is written by qh and read by the parameterless ay, which shares its name
    /// with the post overload ay(string).
    /// </summary>
    protected internal string F = "auto";

    protected internal string r = null;

    protected internal int cbw = -1;

    protected internal string U = null;

    public void qR( string value ) {
      E = value;
    }

    public string az() {
      string result = E;
      return result;
    }

    public string qV() {
      string result = a;
      return result;
    }

    public void qm( string value ) {
      a = value;
    }

    public Pej qb() {
      Pej result = s;
      return result;
    }

    public void qw( Pej newCookies ) {
      s = newCookies;
    }

    protected internal byte[] cbx = null;

    protected internal bool v = true;

    protected internal Pej cby = new Pej();

    protected internal Pej f = new Pej();

    protected internal byte[] u = new byte[ 0 ];

    protected internal byte[] cbz = new byte[ 0 ];

    protected internal Pej Q = new Pej();

    protected internal string N = null;

    protected internal byte[] cca = null;

    /// <summary>
    /// o starts at 1.1, the same value qV(null) sets.
    /// </summary>
    protected internal string o = "1.1";

    protected internal string z = "URL";

    protected internal string yX = null;

    protected internal bool J = true;

    protected internal string yy = "utf-8";

    protected internal string yl = null;

    /// <summary>
    /// yl starts null and is reached only through qN and the parameterless qq.
    /// </summary>
    public void qN( string value ) {
      yl = value;
    }

    public string qq() {
      string result = yl;
      return result;
    }

    protected internal string yV = "";

    protected internal string yh = "";

    protected internal string yj = null;

    protected internal UL ccb = null;

    protected internal string ym = null;

    protected internal int w = 1;

    protected internal string yB = null;

    protected internal string yc = null;

    protected internal bool ccc = false;

  }
}
