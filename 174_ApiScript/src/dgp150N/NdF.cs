/*
 * Abstract base for HTTP request objects that keeps per-request settings in protected fields and
 * exposes them through getter and setter pairs. Each verb method stores the verb name in y,
 * optionally the URL in b, then runs the subclass's ML and returns the result of XR. The body
 * comes from MM, which prefers raw text set through Mb and otherwise form-encodes the parameters
 * added with Yn. Xo clears parameter and body state between requests and leaves the URL, headers
 * and other settings as they are.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace dgp150N
{
  /// <summary>
  /// Base class for HTTP requests.
  /// </summary>
  internal abstract class NdF : NdI
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public NdF()
    {
    }

    /// <summary>
    /// Connection params.
    /// </summary>
    protected internal NaF p = null;

    /// <summary>
    /// Abstract method.
    /// </summary>
    protected internal abstract void ML();

    public abstract void YL(string key, string value);

    public abstract string Xw();

    public abstract string Xc();

    public abstract int Xa();

    public abstract string XY();

    public abstract string XR();

    public abstract byte[] Xg();

    public abstract System.IO.Stream XX();

    /// <summary>
    /// Target URL. It is written by Mc and by each verb overload that takes a url, and read back by
    /// XI.
    /// </summary>
    protected internal string b = null;
    /// <summary>
    /// Parameter collection. YI adds to it, MY replaces it, and Xo swaps it for a new empty NYC.
    /// </summary>
    protected internal NYC n = new NYC();
    protected internal string[] r = null;
    protected internal string[] Q = null;
    protected internal string[] j = null;
    protected internal string T = null;
    protected internal string A = null;
    protected internal string cmk = "";
    protected internal string m = "";
    protected internal string P = "";
    protected internal string cml = "";
    protected internal string D = null;
    protected internal string J = "false";
    protected internal int o = -1;
    protected internal string O = null;
    protected internal string cmm = null;
    protected internal string f = null;
    protected internal string K = null;
    protected internal string w = "auto";
    protected internal string E = null;
    protected internal int cmn = -1;
    protected internal string x = null;
    protected internal string U = null;
    protected internal string i = null;
    protected internal NYC cmo = new NYC();
    protected internal int a = 60;
    protected internal string V = null;
    /// <summary>
    /// Raw body text, set only through Mb or ME, cleared by Xo and returned by MX. MM uses cmr
    /// instead only while this is null or empty.
    /// </summary>
    protected internal string h = null;
    protected internal string s = null;
    /// <summary>
    /// Verb name, written in lower case by every invoker before ML runs, for example "get" or
    /// "upload".
    /// </summary>
    protected internal string y = null;
    protected internal string c = null;
    protected internal byte[] t = null;
    protected internal bool cmp = true;
    protected internal NYC u = new NYC();
    protected internal NYC C = new NYC();
    protected internal byte[] cmq = new byte[0];
    protected internal byte[] F = new byte[0];
    /// <summary>
    /// Body parameters added through Yn. MM form-encodes them with d when no raw body is set, and
    /// Xo replaces them with an empty NYC.
    /// </summary>
    protected internal NYC cmr = new NYC();
    protected internal string G = null;
    protected internal byte[] S = null;
    /// <summary>
    /// Version text, which Ma keeps to "1.0" or "1.1".
    /// </summary>
    protected internal string L = "1.1";
    protected internal string Z = "URL";
    protected internal string Tb = null;
    protected internal bool cms = true;
    protected internal string TT = "utf-8";
    protected internal string TA = null;
    protected internal string TQ = "";
    protected internal string Tm = "";
    protected internal string TP = null;
    protected internal GZ cmt = null;
    protected internal string Tr = null;
    protected internal int cmu = 1;
    protected internal string TD = null;
    protected internal string TJ = null;
    protected internal bool cmv = false;

    /// <summary>
    /// Convert vector to string.
    /// </summary>
    /// <param name="values"></param>
    /// <returns>string</returns>
    protected internal string d(NYC values)
    {
      NEE builder = new NEE();

      // Walks the keys from values.t() and writes key=value pairs joined by &. The key is written
      // as is, and the value is cast to string and passed through NSQ.Pt. With entries a->x and
      // b->y, the result has the form "a=Pt(x)&b=Pt(y)". Every value must be a string or null, or
      // the cast throws InvalidCastException.
      for (NYJ iterator = values.t(); iterator.gK(); )
      {
        String key = (string)iterator.gj();

        if (builder.C() > 0)
        {
          builder.XP("&");
        }

        builder.XP(key);
        builder.XP("=");
        builder.XP(NSQ.Pt((string)values.Q(key)));
      }

      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Set an additional body parameter.
    /// </summary>
    /// <param name="key">string - the parameter's name.</param>
    /// <param name="value">string - the parameter's value.</param>
    public void Yn(string key, string value)
    {
      cmr.Q(key, value);
    }

    /// <summary>
    /// Set configuration.
    /// </summary>
    /// <param name="cfg">GZ - the configuration.</param>
    public void Xu(GZ cfg)
    {
      cmt = cfg;
    }

    /// <summary>
    /// Set additional parameters.
    /// </summary>
    /// <param name="key">string - the parameter's name.</param>
    /// <param name="value">string - the parameter's value.</param>
    public void YI(string key, string value)
    {
      n.Q(key, value);
    }

    /// <summary>
    /// Invoke GET.
    /// </summary>
    /// <returns>string</returns>
    public string gu()
    {
      // The verb is stored before ML runs. This overload reuses whatever URL b already holds from
      // Mc or an earlier call.
      y = "get";
      ML();
      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke GET.
    /// </summary>
    /// <param name="url"></param>
    /// <returns>string</returns>
    public string XE(string url)
    {
      // Overwrites b, so this URL also stays in place for later calls to the no-argument verb
      // methods.
      b = url;
      y = "get";
      ML();

      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke POST.
    /// </summary>
    /// <returns>string</returns>
    public string gE()
    {
      y = "post";
      ML();

      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke POST.
    /// </summary>
    /// <param name="url">string - the URL address.</param>
    /// <returns>string</returns>
    public string Xb(string url)
    {
      b = url;
      y = "post";
      ML();
      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke PUT.
    /// </summary>
    /// <returns>string</returns>
    public string gb()
    {
      y = "put";
      ML();
      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke PUT.
    /// </summary>
    /// <param name="url">string - the URL address.</param>
    /// <returns>string</returns>
    public string Xq(string url)
    {
      b = url;
      y = "put";
      ML();
      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke DELETE.
    /// </summary>
    /// <returns>string</returns>
    public string gq()
    {
      y = "delete";
      ML();

      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke DELETE.
    /// </summary>
    /// <param name="url">string - the URL address.</param>
    /// <returns>string</returns>
    public string Xz(string url)
    {
      b = url;
      y = "delete";
      ML();

      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke HEAD method.
    /// </summary>
    /// <returns>string</returns>
    public string gz()
    {
      y = "head";
      ML();

      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke HEAD method.
    /// </summary>
    /// <param name="url">string - the URL address.</param>
    /// <returns>string</returns>
    public string Mo(string url)
    {
      b = url;
      y = "head";
      ML();

      String q = XR();
      return q;
    }

    /// <summary>
    /// Invoke UPLOAD method.
    /// </summary>
    /// <param name="url">string - the URL address.</param>
    /// <returns>string</returns>
    public string Mw(string url)
    {
      b = url;
      // The only invoker that uses the verb "upload". It has no no-argument counterpart.
      y = "upload";
      ML();

      String q = XR();
      return q;
    }

    /// <summary>
    /// Setup the GET/POST/PUT/DELETE request.
    /// </summary>
    public void Xo()
    {
      // Clears the parameters n, the arrays r and Q, the cmo entries, the raw body h and the body
      // parameters cmr. The URL, verb, u and C collections, timeout and all other fields keep
      // their values into the next request.
      n = new NYC();
      this.r = null;
      this.Q = null;
      cmo = new NYC();
      h = null;
      cmr = new NYC();
    }

    /// <summary>
    /// Input HTTP headers.
    /// </summary>
    /// <returns></returns>
    public NYC XM()
    {
      NYC r = this.u;
      return r;
    }

    /// <summary>
    /// Output HTTP headers.
    /// </summary>
    /// <returns></returns>
    public NYC XD()
    {
      NYC r = this.C;
      return r;
    }

    /// <summary>
    /// HTTP protocol.
    /// </summary>
    /// <returns></returns>
    public string XP()
    {
      string r = TQ;
      return r;
    }

    /// <summary>
    /// HTTP protocol description.
    /// </summary>
    /// <returns></returns>
    public string Xn()
    {
      string r = Tm;
      return r;
    }

    /// <summary>
    /// HTTP version.
    /// </summary>
    /// <returns></returns>
    public string XL()
    {
      string r = L;
      return r;
    }

    public void Ma(string version)
    {
      // Normalizes the version. null gives "1.1", "1" or "1.0" gives "1.0", and "1.1" stays. Any
      // other text, such as "2", throws NSF and leaves L unchanged.
      if (version == null)
      {
        L = "1.1";
      }
      else if (version.Equals("1.0") || version.Equals("1"))
      {
        L = "1.0";
      }
      else if (version.Equals("1.1"))
      {
        L = "1.1";
      }
      else
      {
        throw new NSF("Unknown HTTP Protocol version: " + version);
      }
    }

    /// <summary>
    /// Url.
    /// </summary>
    /// <returns></returns>
    public string XI()
    {
      string r = b;
      return r;
    }

    public void Mc(string url)
    {
      b = url;
    }

    public void MY(NYC values)
    {
      n = values;
    }

    public NYC Xj()
    {
      NYC r = n;
      return r;
    }

    public string XK()
    {
      string r = T;
      return r;
    }

    public void MR(string value)
    {
      T = value;
    }

    public string XH()
    {
      string r = A;
      return r;
    }

    public void Mg(string value)
    {
      A = value;
    }

    public string Xf()
    {
      string r = cmk;
      return r;
    }

    public void MX(string value)
    {
      cmk = value;
    }

    public string XT()
    {
      string r = D;
      return r;
    }

    public void MM(string message)
    {
      D = message;
    }

    public void MD(int value)
    {
      o = value;
    }

    public int XS()
    {
      int r = o;
      return r;
    }

    public void MP(string x)
    {
      O = x;
    }

    public string XV()
    {
      string q = O;
      return q;
    }

    public void Mn(string s)
    {
      cmm = s;
    }

    public string Xu()
    {
      string q = cmm;
      return q;
    }

    public void ML(string s)
    {
      f = s;
    }

    public string XE()
    {
      string q = f;
      return q;
    }

    public void MI(string s)
    {
      K = s;
    }

    public string Xb()
    {
      string q = K;
      return q;
    }

    public void Mj(string s)
    {
      w = s;
    }

    public string Xq()
    {
      string q = w;
      return q;
    }

    public void MK(string s)
    {
      E = s;
    }

    public string Xz()
    {
      string q = E;
      return q;
    }

    public void MH(int i)
    {
      cmn = i;
    }

    public int Mo()
    {
      int q = cmn;
      return q;
    }

    public void Mf(string s)
    {
      x = s;
    }

    public string Mw()
    {
      string q = x;
      return q;
    }

    public void MT(string s)
    {
      U = s;
    }

    public string Ma()
    {
      string r = this.U;
      return r;
    }

    public string Mc()
    {
      string r = i;
      return r;
    }

    public void MS(string s)
    {
      i = s;
    }

    public NYC MY()
    {
      NYC r = cmo;
      return r;
    }

    public void MV(NYC props)
    {
      cmo = props;
    }

    public void Yj(string key, string value)
    {
      // Adds to whichever collection cmo currently holds; after MV, that is the one passed there.
      cmo.Q(key, value);
    }

    public int MR()
    {
      int r = a;
      return r;
    }

    public void Mu(int timeout)
    {
      a = timeout;
    }

    public string Mg()
    {
      string r = V;
      return r;
    }

    public string MX()
    {
      string r = h;
      return r;
    }

    public void ME(string d)
    {
      Mb(d);
    }

    public string MM()
    {
      String body;

      // Raw text wins whenever h has content. Only when h is null or empty and cmr has at least
      // one entry is the body built by d. With both empty, the result is h itself, which may be
      // null or "".
      if ((h == null || h.Equals("")) && cmr.W() > 0)
      {
        body = d(cmr);
      }
      else
      {
        body = h;
      }

      return body;
    }

    public void Mb(string d)
    {
      // Input for which NSQ.Pa is true leaves h unchanged, so an earlier body is kept.
      if (!NSQ.Pa(d))
      {
        if (d.StartsWith("file://"))
        {
          h = NSQ.O(NEm.Q(d, "file://".Length));
        }
        else
        {
          h = d;
        }
      }
    }

    public void Mq(string s)
    {
      this.s = s;
    }

    public string MD()
    {
      string r = s;
      return r;
    }

    public bool MP()
    {
      bool r = cmp;
      return r;
    }

    public void Mz(bool f)
    {
      cmp = f;
    }

    public string Mn()
    {
      string r = TA;
      return r;
    }

    public void Do(string value)
    {
      TA = value;
    }
  }
}
