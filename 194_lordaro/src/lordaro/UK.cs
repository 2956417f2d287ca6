/*
 * Declares an abstract base holding many protected internal string, bool and int fields, all left
 * at their defaults except the comparer zy, plus abstract members that subclasses implement. The
 * static method y is the only concrete method and returns a new UC whatever argument it gets.
 */
namespace lordaro {
  using System;
  using System.Collections.Generic;

  internal abstract class UK {
    protected internal bool A;

    protected internal string yt;

    /// <summary>
    /// Each instance starts with a case-insensitive ordinal comparer; the field is not readonly, so
    /// a subclass may replace it.
    /// </summary>
    protected System.StringComparer zy = System.StringComparer.OrdinalIgnoreCase;

    protected internal bool g;

    protected internal string W;

    protected internal string G;

    protected internal int M;

    protected internal string yv;

    protected internal string r;

    protected internal string f;

    protected internal string x;

    protected internal bool J;

    protected internal string L;

    protected internal int yx;

    protected internal string V;

    protected internal string p;

    protected internal string c;

    protected internal string j;

    protected internal bool yz;

    protected internal string b;

    protected internal int l;

    protected internal string a;

    protected internal string H;

    protected internal string T;

    protected internal bool h;

    protected internal bool q;

    protected internal bool s;

    protected internal string za;

    protected internal int zb;

    protected internal string o;

    protected internal string i;

    protected internal string u;

    protected internal bool Y;

    protected internal bool N;

    protected internal string zc;

    protected internal bool zh;

    protected internal int e;

    protected internal int k;

    protected internal string d;

    protected internal int F;

    protected internal string zi;

    protected internal string Q;

    protected internal string zj;

    protected internal string z;

    protected internal string Wy;

    protected internal string WW;

    protected internal string WG;

    protected internal string WE;

    protected internal string Wr;

    protected internal string Wf;

    protected internal string Wx;

    protected internal string WL;

    protected internal string WV;

    protected internal string Wp;

    protected internal string Wc;

    protected internal bool zk;

    protected internal string Wj;

    protected internal int zn;

    protected internal string Wb;

    protected internal bool zo;

    protected internal string Wa;

    protected internal string WH;

    protected internal int v;

    protected internal string WT;

    protected internal string Wm;

    protected internal string Wo;

    protected internal string Wi;

    protected internal bool zq;

    protected internal int zr;

    protected internal string Wu;

    protected internal string Wn;

    protected internal bool zs;

    protected internal string Wd;

    protected internal string WS;

    protected internal string WQ;

    protected internal int zt;

    protected internal string Wk;

    protected internal bool zu;

    protected internal bool zv;

    protected internal string Wz;

    protected internal bool w;

    protected internal bool zw;

    protected internal bool zx;

    protected internal string Gy;

    protected internal string GW;

    protected internal string GG;

    protected internal string GE;

    protected internal string Gr;

    public abstract void S();

    /// <summary>
    /// R is overloaded by parameter count; the one-argument and two-argument forms are separate
    /// abstract members that a subclass must each implement.
    /// </summary>
    public abstract bool R(string value);

    public abstract System.Collections.Generic.List<string> E();

    public abstract bool m(string p0);

    public abstract bool n(string name, out object schemaTable);

    public abstract bool R(string p0, object p1);

    public abstract string B(string p0);

    public abstract void X(VgJ p0);

    /// <summary>
    /// The argument t is not read; every call returns a fresh UC instance, so callers share no
    /// state through this method.
    /// </summary>
    public static UK y(string t) {
      return new UC();
    }
  }
}
