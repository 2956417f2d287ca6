/*
 * Base for platform-specific SQL builders. Each instance wraps a Cmn built with itself and
 * forwards most of its methods to it, and pw names the platform. A static registry keyed by
 * upper-cased platform name holds one prototype per platform. K looks a name up case-insensitively
 * and returns a fresh copy through py, falling back to Sqlite.
 */
using eo160m;
using System;

namespace eo160m {
  internal abstract class CoU
{
    protected Cmn bjt;
    protected CCJ p;

    public abstract CoU py();

    /// <summary>
    /// The op_map field initializer runs before this body, which replaces the map and then
    /// registers Coo as SQLITE and CoJ as MYSQL.
    /// </summary>
    static CoU()
    {
        op_map = new ClW<string, CoU>();
        j(new Coo());
        j(new CoJ());
    }

    protected CoU(CCJ pa)
    {
       this.bjt = new Cmn(this);
      this.p = pa;
      // A parent query's pT() setting is applied here. The platform subclasses pass null, so they
      // apply their own preset instead.
      if (this.p != null)
      {
        if (null != this.p.pT())
        {
          this.bjt.mG(this.p.pT());
        }
      }
    }
    
    public virtual string pw()
    {
       string rv = "Sqlite";
      return rv;
    }
    
    public static void j(CoU o)
    {
       if (o != null)
      {
        string platform = o.pw().ToUpper();
        op_map.m(platform, o);
      }
    }
    
    public static CoU F()
    {
       CoU rv = K("Sqlite");
      return rv;
    }
    
    public static CoU K(string platform)
    {
       // Null becomes "" and is looked up like any other name. An unregistered name such as
       // "oracle" retries with "Sqlite", which is found as Coo's entry, so the recursion stops
       // after one step.
       string platu = platform != null ? platform.ToUpper() : "";
      CoU rv;
      if (op_map.ContainsKey(platu))
      {
        CoU ct = op_map.K(platu);
        rv = ct.py();
      }
      else
      {
        rv = K("Sqlite");
      }
      return rv;
    }
    
    /// <summary>
    /// Ignores the registry and always builds a CoI, substituting CJH.v() for a null query.
    /// </summary>
    public static CoU O(CCJ q)
    {
       CoU rv;
      if ((null == q))
      {
        q = CJH.v();
      }
      rv = new CoI(q);
      return rv;
    }
    
    public void I(Cod<CmI> n)
    {
       bjt.N(n);
    }
    
    public void g(CoC c)
    {
       bjt.m(c);
    }
    
    public void Y(CJy j)
    {
       bjt.x(j);
    }
    
    public void m(CmJ k)
    {
       bjt.e(k);
    }
    
    public void x(CJS fs)
    {
       bjt.TU(fs);
    }
    
    public void b(Cor c)
    {
       bjt.Tj(c);
    }
    
    public void F(Cod<Con> c)
    {
       bjt.TA(c);
    }
    
    public void c(Cod<Con> c)
    {
       bjt.TW(c);
    }
    
    public void q(Cod<CoG> c)
    {
       bjt.TP(c);
    }
    
    public void P(Cod<Con> c)
    {
       bjt.Tx(c);
    }
    
    public void R(CmI d)
    {
       bjt.TY(d);
    }

    public void l(CIF odbcLiteral)
    {
       bjt.mG(odbcLiteral);
    }

    public CIF x()
    {
       CIF rv = bjt.c();
      return rv;
    }
    
    public string U (Cod<Con> x)
    {
       string rv = bjt.mU(x);
      return rv;
    }

    public string Z(Cor b)
    {
       string rv = bjt.di(b);
      return rv;
    }
    
    public string Kj(Cov val)
    {
       string rv = bjt.mP(val);
      return rv;
    }
    
    public string KK(CmI val)
    {
       string rv = bjt.dT(val);
      return rv;
    }

    public string Kw(Cod<CJr> val)
    {
       string rv = bjt.mN(val);
      return rv;
    }

    public string KO(Cod<Cov> val)
    {
       string rv = bjt.mV(val);
      return rv;
    }
    
    public string W ()
    {
       string rv = bjt.R();
      return rv;
    }

    public string KI(CoC val)
    {
       string rv = bjt.mT(val);
      return rv;
    }
    
    public CCJ j ()
    {
       CCJ rv = this.p;
      return rv;
    }
    
    private static ClW<string, CoU> op_map = new ClW<string, CoU>();
}
}
