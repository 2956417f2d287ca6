/*
 * Groups five helper types: two error factories that build RSBException instances through Hc.N, an
 * HTTP receiver that decodes a response body and writes it to a writer, a per-key value holder for
 * an Nc store, and an IComparer over its own instances. The receiver dUt passes itself to its qy
 * transport through aj and hands itself to the HE decoder as its av callback. K feeds incoming
 * body bytes to that decoder, and w copies character buffers to the writer R. Errors raised while
 * decoding are parked in O and are reported or thrown only after the request has finished.
 */
namespace dwo200f
{
  using System;
  using System.Collections;

  using MelmeTro;

  #region Rest.Error
  internal class dUE : d
  {
    /// <summary>
    /// Maps message templates to translated text; l looks messages up here.
    /// </summary>
    private qpy<string, string> messages;

    private dUE()
    {
      this.messages = new qpy<string, string>();
      this.messages.b("Column {0} is required", "");
      this.messages.b("Operator {0} not supported", "");
    }

    /// <summary>
    /// Creates an RSBException for the code, message and format arguments through Hc.N, passing the
    /// shared instance as the d provider.
    /// </summary>
    public static MelmeTro.RSBException L(string code, string message, params object[] args)
    {
      MelmeTro.RSBException error = Hc.N((d)instance, code, message, args);
      return error;
    }

    /// <summary>
    /// Returns the translation only when language equals Hc.t exactly (case-sensitive) and Hv.xz
    /// rejects nothing about the looked-up text; otherwise the original message comes back
    /// unchanged. A null language throws NullReferenceException.
    /// </summary>
    public string l(string language, string message)
    {
      string result = message;
      string translated;
      bool skip = !language.Equals(Hc.t);
      if (!skip)
      {
        translated = messages.D(message);
        skip = Hv.xz(translated);
        if (!skip)
        {
          result = translated;
        }
      }
      return result;
    }

    /// <summary>
    /// Static initializer, so the instance that L passes to Hc.N exists before L's first call.
    /// </summary>
    private static dUE instance = new dUE();
  }
  #endregion

  #region HeaderReceiver
  internal class dUt : qU, qH, av
  {
    protected internal qy csu;
    protected internal dp csv;
    protected internal dS R;
    protected internal dUi csw;
    private HE decoder;
    /// <summary>
    /// Holds the exception caught in K. Once it is set, K stops decoding, and h hands it to
    /// HandleError after the request returns normally.
    /// </summary>
    protected internal System.Exception O = null;
    /// <summary>
    /// Raw body bytes kept for error reporting. The size is checked before a whole chunk is added,
    /// so the total can pass maxLoggedBytes by up to one chunk: with 1000 bytes kept, a 500-byte
    /// chunk still goes in (1500), and later chunks are skipped.
    /// </summary>
    protected internal HU csx = new HU();
    private int maxLoggedBytes = 1024;

    /// <summary>
    /// The decoder starts with the encoding name from client.f(). A Content-Type header carrying a
    /// charset can replace it in u(name, value).
    /// </summary>
    public dUt(dp client, dS writer)
    {
      csv = client;
      csu = new qy(client);
      csu.aj((qU)this);
      decoder = new HE(client.f(), (av)this);
      R = writer;
    }

    public void r()
    {
      h("GET");
    }

    public void m()
    {
      h("POST");
    }

    /// <summary>
    /// Sends the request with the given method. If aK throws, that error goes to HandleError;
    /// otherwise the deferred O (possibly null) does. Because failed is set first, the error is
    /// never handled twice, and csu.w() runs in every case, even when HandleError throws.
    /// </summary>
    public void h(string method)
    {
      bool failed = false;
      try
      {
        try
        {
          csu.aK(method);
        }
        catch (System.Exception error)
        {
          failed = true;
          this.HandleError(error);
        }
      }
      finally
      {
        // Runs after a normal finish, so a decode failure stored in O still surfaces.
        if (!failed) this.HandleError(O);
        csu.w();
      }
    }

    /// <summary>
    /// A null error wraps to nothing. An RSBException is passed through as is, and any other
    /// exception is wrapped by dUN.c under code ExecuteRequest. With a csw receiver set, the result
    /// is reported to it instead of thrown; without one, only a non-null wrapped error is thrown.
    /// </summary>
    private void HandleError(System.Exception error)
    {
      MelmeTro.RSBException wrapped = null;
      bool skip = error == null;
      if (!skip)
      {
        skip = !((object)error is MelmeTro.RSBException);
        if (!skip)
        {
          wrapped = (MelmeTro.RSBException)(object)error;
        }
        else
        {
          wrapped = dUN.c("ExecuteRequest", Hv.bi(error));
        }
      }
      skip = csw == null;
      if (!skip)
      {
        // Called even when wrapped is null, with the status from csu.ao() and the logged bytes, so
        // csw sees successful and failed requests alike.
        csw.R(csu.ao(), csx.p(), wrapped);
      }
      else
      {
        skip = (object)wrapped == null;
        if (!skip)
        {
          throw wrapped;
        }
      }
    }

    public qy p()
    {
      qy http = csu;
      return http;
    }

    public void Y(string body)
    {
      csu.aQ(body);
    }

    public void C(int code, string text)
    {
    }

    public void e(string text, int code, string detail)
    {
    }

    public void t(int code, string text)
    {
    }

    public void u(int code)
    {
    }

    public void P(int code, string text)
    {
    }

    /// <summary>
    /// For a Content-Type header, forwards the value to csw and, when it names a charset, rebuilds
    /// the decoder for that charset.
    /// </summary>
    public virtual void u(string name, string value)
    {
      string charset;
      bool skip = !Hv.of(name, "Content-Type");
      if (!skip)
      {
        skip = csw == null;
        if (!skip)
        {
          csw.B(value);
        }
        skip = !value.ToLower().Contains("charset");
        if (!skip)
        {
          // Skips the seven letters of charset plus the equals sign. For text/html; charset=UTF-8;
          // x=y this yields UTF-8; x=y, which the cut at the next semicolon reduces to UTF-8.
          charset = qyo.D(value, value.ToLower().IndexOf("charset") + 8);
          skip = !charset.Contains(";");
          if (!skip)
          {
            charset = qyo.b(charset, 0, charset.IndexOf(";"));
          }
          skip = !Hv.of(charset, "windows-31j");
          if (!skip)
          {
            charset = "shift_jis";
          }
          // If HE rejects the charset name, the exception is swallowed and the previous decoder
          // stays in use.
          try
          {
            decoder = new HE(charset, (av)this);
          }
          catch (System.Exception)
          {
          }
        }
      }
    }

    public void M(int code, string text, string detail)
    {
    }

    public void F(string text, bool[] flags)
    {
    }

    public void Q(string first, string second, string third, string fourth, string fifth, bool flag)
    {
    }

    public void V(string text, int code, string detail)
    {
    }

    /// <summary>
    /// Only type 1 events are treated as body data. Bytes keep being logged after a decode error,
    /// but decoding stops once O holds an exception.
    /// </summary>
    public void K(int type, long position, int count, byte[] data)
    {
      bool skip = !(type == 1);
      if (!skip)
      {
        try
        {
          skip = csx.f() >= maxLoggedBytes;
          if (!skip)
          {
            csx.r(data);
          }
          skip = !(O == null);
          if (!skip)
          {
            decoder.x(data, 0, data.Length);
          }
        }
        catch (System.Exception error)
        {
          O = error;
        }
      }
    }

    public void I(int code)
    {
    }

    public void F(string text)
    {
    }

    public void K(byte[] data, string first, string second, string third, bool[] flags)
    {
    }

    /// <summary>
    /// Decoded characters are dropped when no writer was supplied.
    /// </summary>
    public void w(char[] buffer, int offset, int count)
    {
      bool skip = R == null;
      if (!skip)
      {
        R.g(buffer, offset, count);
      }
    }

    public void U()
    {
      csu.I();
    }

    public void f()
    {
      csu.w();
    }
  }
  #endregion

  #region Rest.Exception
  /// <summary>
  /// Same lookup pattern as dUE, but the messages table starts empty, so l always returns the
  /// message unchanged; f is the shared provider used by c and J.
  /// </summary>
  internal class dUN : d
  {
    private qpy<string, string> messages = null;

    protected internal dUN()
    {
      messages = new qpy<string, string>();
    }

    /// <summary>
    /// Shorthand for J with no format arguments.
    /// </summary>
    public static MelmeTro.RSBException c(string code, string message)
    {
      MelmeTro.RSBException error = J(code, message, new object[0]);
      return error;
    }

    public static MelmeTro.RSBException J(string code, string message, object[] args)
    {
      MelmeTro.RSBException error = Hc.N((d)f, code, message, args);
      return error;
    }

    public string l(string language, string message)
    {
      string result = message;
      string translated;
      bool skip = !language.Equals(Hc.t);
      if (!skip)
      {
        translated = messages.D(message);
        skip = Hv.xz(translated);
        if (!skip)
        {
          result = translated;
        }
      }
      return result;
    }

    public static dUN f = new dUN();
  }
  #endregion

  #region SVT
  /// <summary>
  /// Static get and set over an Nc store, keeping each value inside a ta holder under its key.
  /// </summary>
  internal class dUv
  {
    /// <summary>
    /// Returns null both for a missing key and for a holder whose value is null, so callers cannot
    /// tell the two apart.
    /// </summary>
    public static object p(Nc store, string key)
    {
      dUv.ta holder = (dUv.ta)(object)store.ne(key);
      object value;
      bool missing = holder == null;
      if (!missing)
      {
        value = holder.H;
      }
      else
      {
        value = null;
      }
      return value;
    }

    /// <summary>
    /// Reuses an existing holder and overwrites its value; the holder is stored again with QV
    /// whether it is new or not.
    /// </summary>
    public static void G(Nc store, string key, object value)
    {
      dUv.ta holder = (dUv.ta)(object)store.ne(key);
      bool exists = !(holder == null);
      if (!exists)
      {
        holder = new dUv.ta();
      }
      holder.H = value;
      store.QV(key, holder);
    }

    /// <summary>
    /// Holder for one stored value; ny clears it to null.
    /// </summary>
    public sealed class ta : Wm
    {
      public object H;

      public void ny()
      {
        this.H = null;
      }
    }

    private static ax shared = new ax();
  }
  #endregion

  #region UriComparer
  internal class dUZ : System.Collections.IComparer
  {
    private readonly bool preferred;
    private readonly string uri;

    /// <summary>
    /// Preferred instances sort first; ties are ordered by lower-cased uri through Hv.DC. For
    /// example, (preferred, b) against (not preferred, a) gives -1. Operands that are not both dUZ
    /// compare as equal, returning 0.
    /// </summary>
    public int Compare(object a, object b)
    {
      dUZ left, right;
      string leftUri, rightUri;
      int result;
      bool comparable = (a is dUZ) && (b is dUZ);
      if (comparable)
      {
        left = (dUZ)a;
        right = (dUZ)b;
        if (left.preferred && !right.preferred)
        {
          result = -1;
        }
        else if (!left.preferred && right.preferred)
        {
          result = 1;
        }
        else
        {
          leftUri = left.A().ToLower();
          rightUri = right.A().ToLower();
          result = Hv.DC(leftUri, rightUri);
        }
      }
      else
      {
        result = 0;
      }
      return result;
    }

    public string A()
    {
      string value = uri;
      return value;
    }
  }
  #endregion
}
