/*
 * Runs a script keyword that calls an operation once per execution and feeds each item the
 * operation yields through the element's child statements. The constructor turns the element's
 * attributes into RED expressions and rejects bad combinations. IM files child elements away as
 * handler sections. Lb wraps the static U, which runs n to evaluate those expressions into HTTP
 * settings, paging and pushed items, calls the operation, and then runs the after-sections, saves
 * the feed and restores the context. Items come back through yb, which applies the paging window
 * and either buffers them or runs T on them. LV writes equivalent calling code for three writer
 * types.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;


using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace fendavel
{
/// <summary>
/// Per-run fields such as cwv, cws, cwr, E and the paging values are reset at the start of n, so
/// the values left by one run do not carry into the next.
/// </summary>
internal sealed class RRt : Rks, RkZ, UGn
  {
    /// <summary>
    /// Set by yb whenever an item arrives and cleared in n. After the operation, U runs i when it
    /// is true and R when it is false.
    /// </summary>
    protected internal bool cwr;
    /// <summary>
    /// RRk handlers added by IM in element order. HandleException runs them in this order until one
    /// reports the error caught.
    /// </summary>
    protected internal Rhk cwn;
    /// <summary>
    /// The source element. The constructor reads its attributes, k runs its children, and error
    /// messages cite it.
    /// </summary>
    protected internal REE cwz;
    protected internal RED y;
    protected internal REs F;
    protected internal RED cwu;
    protected internal RED D;
    /// <summary>
    /// Section run by R when no item reached yb during the run.
    /// </summary>
    protected internal Rks g = null;
    /// <summary>
    /// Makes l run only for the first processed item of a run. It is cleared in n and set in T.
    /// </summary>
    protected internal bool cws = false;
    protected internal RED w;
    /// <summary>
    /// Feed name from the cache or save attribute. When cwq is set and this is null, n sets it to
    /// "feed".
    /// </summary>
    protected internal string b = null;
    protected internal RMM V = null;
    protected internal RUY I = null;
    protected internal RED A = null;
    protected internal bool cwt = false;
    protected internal string e = null;
    protected internal string f = null;
    /// <summary>
    /// Number of yb calls in this run, null items and items outside the page included. It drives
    /// the paging window and the _index value.
    /// </summary>
    protected internal int cwv = 0;
    protected internal RGh o = null;
    /// <summary>
    /// Copied from the element in the constructor and passed to context.nm at the start of every
    /// Lb.
    /// </summary>
    protected internal int cww = 1;
    protected internal RED cwm = null;
    protected internal RME cwo = null;
    /// <summary>
    /// Holds _op and, when RUR.C(10) is true, _index. n merges it into the output item cxa through
    /// IP.
    /// </summary>
    protected internal REs S = new REs("rsb:call magicattrs", false, false);
    /// <summary>
    /// When non-null, yb buffers items through O instead of running them. U's finally then stores
    /// the cache key t under this name in S and replays cxa once through yb.
    /// </summary>
    public string cwq = null;
    protected internal RED C;
    protected internal RED h;
    public RED cxd;
    protected internal bool E = false;

    /// <summary>
    /// Name passed to context.nn in n to get the meta item name e.
    /// </summary>
    public string cwx = "_meta";
    public Rkc cxb = null;

    protected internal string cxc = null;

    protected internal RED cxe;
    /// <summary>
    /// Name passed to context.nn in n to get the output item name f, and from it cxa.
    /// </summary>
    public string cxf = "_out";

    private bool passThrough = false;
    /// <summary>
    /// Page number, 1 unless page or pagesize sets it. With J it bounds the items that yb lets
    /// through.
    /// </summary>
    protected internal int cxg = 1;
    protected internal RED L;
    protected internal REs cwy;

    private string keywordName = null;
    private string ignorePrefix;

    protected internal REs Q;
    protected internal REs W;
    protected internal RED cxi;

    /// <summary>
    /// Page size. It stays -1 unless paging is configured, and defaults to 10 when no positive
    /// pagesize is given.
    /// </summary>
    protected internal int J = -1;
    /// <summary>
    /// True when page or pagesize turned paging on in n. It also makes O buffer items and n build
    /// the cache key.
    /// </summary>
    protected internal bool cxh = false;
    protected internal RED u;
    protected internal REs cxa;
    protected internal RED m;
    protected internal bool c;
    protected internal RkB cxm = null;

    /// <summary>
    /// This flag and c, cxk and cxl record which context calls n got through. U's finally undoes
    /// only those, so a failure early in n leaves the rest untouched.
    /// </summary>
    protected internal bool cxj;
    protected internal Rhk cxn = null;


    protected internal bool cxk;
    protected internal bool cxl;
    protected internal string t = null;
    /// <summary>
    /// context.g.cup as captured at the start of n. U's finally writes it back, so an authtoken
    /// attribute affects only this call.
    /// </summary>
    private string savedAuthToken = null;
    private RUp httpSettings = new RUp();
    private bool hasHttpSettings = false;
    private RED separator = null;
    private string workingDirectory = null;
    private string fileBeingParsed = null;
    private RED proxyHost = null;
    private RED proxyPort = null;
    private RED proxyUser = null;
    private RED proxyPassword = null;
    private RED proxyAuthType = null;
    private RED proxySslType = null;
    private RED sslEnabledProtocols = null;
    /// <summary>
    /// This and the next three delegates, when non-null, run instead of the section taken from the
    /// element's children.
    /// </summary>
    private RRD execFirstHandler = null;
    private RRD execLastHandler = null;
    private RRD execElseHandler = null;
    private RRD execChildrenHandler = null;
    /// <summary>
    /// When non-null, HandleException uses it instead of the RRk list cwn.
    /// </summary>
    private RRn exceptionHandler = null;

    public RRt(REE element)
    {
      cwr = false;
      cwz = element;
      // Fixed from the element here and returned by SZ in every error message and in generated
      // code.
      keywordName = P.k(element);
      cww = cwz.U;

      workingDirectory = cwz.W.daq;
      fileBeingParsed = cwz.W.dap;
      cwn = new Rhk();
      // Meta defaults to the expression "_meta", so n always has a meta name unless a meta
      // attribute replaces it.
      w = new RED("_meta", cwz);
      RhG attributes = element.I.q();
      while (attributes.KW())
      {
        REU attribute = (REU)attributes.QZ();
        string name = attribute.B();
        string value = attribute.R();
        // Attributes for which Rtn.G(value) is true are skipped before the name is looked at, so
        // even an unknown name raises no error then.
        if (!Rtn.G(value))
        {
          // op is matched by prefix on Rtn.n(name), so "op" and "operation" both land here. It is
          // tested before the exact-name checks.
          if (Rtn.n(name).StartsWith("op"))
          {
            cxd = new RED(value, cwz);
          }
          else
            if (Rho.G(name, "in") || Rho.G(name, "input"))
          {
            cwu = new RED(value, cwz);
          }
          else
              if (Rho.G(name, "out") || Rho.G(name, "output"))
          {
            u = new RED(value, cwz);
          }
          else
                if (Rho.G(name, "meta"))
          {
            w = new RED(value, cwz);
          }
          else
                    if (Rho.G(name, "return") || Rho.G(name, "diff"))
          {
            y = new RED(value, cwz);
          }
          else
                        if (Rho.G(name, "format"))
          {
            A = new RED(value, cwz);
          }
          else
                            if (Rho.G(name, "cache") || Rho.G(name, "save"))
          {
            // The cache/save value must parse through Rtn.nI with neither cud nor cue set. Only
            // its e part is kept as the feed name.
            Rtl feedName = Rtn.nI(value);
            if (feedName == null || feedName.cud || feedName.cue)
            {
              throw new RkY(SZ(), "Invalid attribute name in feed parameter of " + SZ() + " Name used :" + b, cwz);
            }
            b = feedName.e;
          }

                            else
                                if (Rho.G(name, "page"))
          {
            D = new RED(value, cwz);
          }
          else
                                    if (Rho.G(name, "ignoreprefix"))
          {
            ignorePrefix = value;
          }
          else
                                        if (Rho.G(name, "user"))
          {
            L = new RED(value, cwz);
          }

          else
                                            if (Rho.G(name, "authtoken"))
          {
            m = new RED(value, cwz);
          }
          else
                                                if (Rho.G(name, "httpMethod"))
          {
            h = new RED(value, cwz);
          }
          else
                                                    if (Rho.G(name, "password"))
          {
            cxi = new RED(value, cwz);
          }
          else
                                                        if (name.StartsWith("sep"))
          {
            separator = new RED(value, cwz);
          }
          else
                                                            if (Rho.G(name, "http_headers"))
          {
            cxe = new RED(value, cwz);
          }
          else
                                                                if (Rho.G(name, "authtype"))
          {
            cwm = new RED(value, cwz);
            // When cwm.f() is true the scheme is not checked here; n checks the evaluated value
            // again at run time.
            if (!cwm.f() && !Rho.G(value, "basic") && !Rho.G(value, "digest"))
              throw new RkY("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", cwz);

          }
          else
                                                                    if (Rho.G(name, "pagesize"))
          {
            C = new RED(value, cwz);
          }
          else
                                                                        if (Rho.G(name, "item"))
          {
            // item sets in and out to the same expression. It fails only if in or out came
            // earlier; an in or out attribute after it silently replaces the one it set.
            if (cwu != null || u != null)
              throw new RkY(SZ(), "Either parameters in & out or parameter item can be specified, not both.", cwz);
            cwu = new RED(value, cwz);
            u = new RED(value, cwz);
          }
          else
                                                                            if (Rho.G(name, "proxyHost"))
          {
            proxyHost = new RED(value, cwz);
          }
          else
                                                                                if (Rho.G(name, "proxyPort"))
          {
            proxyPort = new RED(value, cwz);
          }
          else
                                                                                    if (Rho.G(name, "proxyuser"))
          {
            proxyUser = new RED(value, cwz);
          }
          else
                                                                                        if (Rho.G(name, "proxyPassword"))
          {
            proxyPassword = new RED(value, cwz);
          }
          else
                                                                                            if (Rho.G(name, "proxyAuthType"))
          {
            proxyAuthType = new RED(value, cwz);
            if (!proxyAuthType.f() && !Rho.G(value, "basic") && !Rho.G(value, "digest"))
              throw new RkY("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", cwz);
          }
          else
                                                                                                if (Rho.G(name, "proxySSLType"))
          {
            proxySslType = new RED(value, cwz);
            value = Rtn.n(value);
            // The evaluated value is tested by prefix, so "automatic" passes as "auto". n maps
            // these four prefixes to the codes 0 to 3.
            if (!proxySslType.f() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel"))
              throw new RkY("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", cwz);

          }
          else
                                                                                                    if (Rho.G(name, "sslEnabledProtocols"))
          {
            sslEnabledProtocols = new RED(value, cwz);
          }
          else
            throw new RkY(SZ(), "Unknown keyword parameter " + name + ".", cwz);
        }
      }
      // cxb is still null here from its initializer, so in effect an op attribute is required.
      if (cxb == null && cxd == null)
        throw new RkY(SZ(), "The parameter op must be specified.", cwz);

      if (h != null && cwu == null)
        throw new RkY("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", cwz);
      // The three HTTP auth attributes go together or not at all. For example, user and password
      // without authtype throws.
      if (!((L == null && cxi == null && cwm == null) || (L != null && cxi != null && cwm != null)))
        throw new RkY("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", cwz);
      if (!((proxyUser == null && proxyPassword == null && proxyAuthType == null) || (proxyUser != null && proxyPassword != null && proxyAuthType != null)))
        throw new RkY("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", cwz);
    }


    /// <summary>
    /// Buffers the current context item for a saved feed while b is set or paging is on (and cwt is
    /// false), until E is set. The first call puts the item from context.q() at index 0 as feed
    /// meta, and later calls append a new REs filled through cF from context.k(). Any exception
    /// while filling is swallowed, so that item is left out and the run continues.
    /// </summary>
    protected internal void O(RMD context)
    {
      if ((b != null || (cxh && !cwt)) && !E)
      {
        if (cxn.e() == 0)
        {
          REs meta = new REs(SZ() + " saved feed - meta");
          meta.cF(context.q(), false);
          cxn.B(0, meta);
        }
        try
        {
          REs saved = new REs(SZ() + " saved_feed");
          saved.cF(context.k(), false);
          cxn.Add(saved);
        }
        catch (System.Exception) { }
      }
    }

    /// <summary>
    /// Besides affecting k, passThrough is written into every generated call form in LV.
    /// </summary>
    public void T(bool value)
    {
      passThrough = value;
    }
    /// <summary>
    /// Writes the formatter's head output, using the _op value from S. It does this only when a
    /// format was set (I) and n obtained the stream cxm.
    /// </summary>
    protected internal void q(RMD context)
    {
      if (I != null && cxm != null)
      {
        REs current = context.q();
        // "operation" is set only for the I.Jo call. The finally clears it so the attribute does
        // not stay on context.q() after the header is written.
        current.cd("operation", S.ch("_op", true));
        try
        {
          string output = I.Jo(new RGU(context.q()), null);
          if (!Rtn.G(output))
          {
            cxm.Iu(REf.e(output));
          }
        }
        catch (System.IO.IOException ex)
        {
          throw new WY(SZ(), "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + RRl.O(ex));
        }
        finally
        {
          current.cd("operation", (Rhk)null);
        }
      }
    }

    /// <summary>
    /// Writes the formatter's closing output. U calls it from a finally block, so it runs even when
    /// the operation failed.
    /// </summary>
    protected internal void a()
    {
      if (I != null && cxm != null)
      {
        try
        {
          string output = I.SK();
          if (!Rtn.G(output))
          {
            cxm.Iu(REf.e(output));
          }
        }
        catch (System.IO.IOException)
        {
          throw new WY(SZ(), "Unable to write feed formatter output to template stream.");
        }
      }
    }



    /// <summary>
    /// context.B(this) and context.m(this) bracket the whole run, and m runs even on failure. A WY
    /// is first reported through context.U before it propagates.
    /// </summary>
    public void Lb(RMD context)
    {
      context.nm(cww);


      context.B(this);
      try
      {
        RRt.U(this, context);
      }
      catch (WY ex)
      {
        context.U(this, ex);
        throw;
      }
      finally
      {
        context.m(this);
      }



    }

    /// <summary>
    /// Fixed order: n evaluates and pushes state, q writes the formatter head, then the operation
    /// runs. After that come the formatter tail, the last or else section, feed saving, the cwq
    /// replay and finally the restoration of context state.
    /// </summary>
    public static void U(RRt keyword, RMD context)
    {
      // Set when an error escapes. It suppresses the after-sections and ET, but not the cwq replay
      // or the context restoration.
      bool failed = false;
      try
      {
        keyword.n(context);
        keyword.q(context);
        WY[] rethrow;
        try
        {
          // A return or diff attribute (y) replaces the operation call with the EO path.
          if (keyword.y != null)
          {
            keyword.EO(context);
          }
          else
          {
            if (keyword.cxh)
            {
              keyword.H(context);
            }
            if (!keyword.cwt)
              keyword.cxb.Jr(context, false);
          }
        }
        catch (Rkq)
        {

        }
        catch (WY ex)
        {
          rethrow = new WY[1];
          // HandleException returns true when a handler caught the error. If a handler threw
          // instead, rethrow[0] carries that exception and replaces the original.
          failed = !keyword.HandleException(ex, context, rethrow);
          if (failed)
            if (rethrow[0] == null)
              throw;
            else
              throw rethrow[0];
        }
        catch (System.Exception ex)
        {
          // Other exceptions are wrapped with the op name. With _op "x.rsb" the message reads
          // "Operation x.rsb failed with the error: " followed by the cause; with no _op the name
          // and its space are left out.
          failed = true;
          string operation = keyword.S.ch("_op", true);
          if (operation == null)
            operation = "";
          else
            operation += " ";
          throw new RkY(keyword.SZ(), "Operation " + operation + "failed with the error: " + RRl.O(ex), keyword.cwz);
        }
        finally
        {
          keyword.a();
          try
          {
            // Exactly one of i and R runs in the normal case. Errors from them go through the same
            // handler logic as errors from the operation.
            if (!failed)
            {
              if (keyword.cwr)
                keyword.i(context);
              if (!keyword.cwr)
                keyword.R(context);
            }
          }
          catch (WY ex)
          {
            rethrow = new WY[1];
            failed = !keyword.HandleException(ex, context, rethrow);
            if (failed)
              if (rethrow[0] == null)
                throw;
              else
                throw rethrow[0];
          }
          finally
          {
            // The feed is stored only after a run without failure. With paging alone ET still
            // runs, but stores nothing because b is null.
            if (!failed && (keyword.b != null || (keyword.cxh && !keyword.cwt)))
              keyword.ET(context);
            // E is set before the replay so that yb passes cxa to T instead of buffering it again
            // through O.
            if (keyword.cwq != null)
            {
              keyword.S.cP(keyword.cwq, keyword.t);
              keyword.E = true;
              keyword.yb(context, keyword.cxa);
            }
          }




        }
      }
      finally
      {
        // Each undo step is guarded by the flag n set when it reached that step, so a failure part
        // way through n restores only what was done.
        if (keyword.cxj)
          context.i();
        if (keyword.cxk)
          context.e();
        if (keyword.c)
          context.l();
        if (keyword.f != null)
          context.s().Remove(keyword.f);
        if (keyword.e != null)
          context.s().Remove(keyword.e);
        if (keyword.cxl)
          context.a();
        context.g.cup = keyword.savedAuthToken;
        if (keyword.hasHttpSettings)
          context.n(keyword.httpSettings);
        // Puts the item saved in Q back under the out name, so the caller sees the original item
        // after the call. The meta name gets the same treatment below.
        if (keyword.u != null && keyword.Q != null)
        {
          string itemName = Rtn.nk(keyword.u.f(context));
          context.s().k(itemName, keyword.Q);
        }
        if (keyword.w != null && keyword.W != null)
        {
          string itemName = Rtn.nk(keyword.w.f(context));
          context.s().k(itemName, keyword.W);
        }
      }
    }
    /// <summary>
    /// l, i and R follow the same rule: the delegate wins if set, otherwise the element section
    /// runs, and nothing happens if neither exists.
    /// </summary>
    protected internal void l(RMD context)
    {
      if (execFirstHandler != null)
      {
        execFirstHandler(context);
      }
      else
        if (V != null)
      {
        V.Lb(context);
      }
    }
    protected internal void i(RMD context)
    {
      if (execLastHandler != null)
      {
        execLastHandler(context);
      }
      else
          if (this.o != null)
      {
        this.o.Lb(context);
      }
    }
    protected internal void R(RMD context)
    {
      if (execElseHandler != null)
      {
        execElseHandler(context);
      }
      else
              if (g != null)
      {
        g.Lb(context);
      }
    }



    /// <summary>
    /// Runs the statement attached to each child element in order and skips children whose dbb is
    /// null. With passThrough, context.k() is then handed to context.nI.
    /// </summary>
    protected internal void k(RMD context)
    {
      if (execChildrenHandler != null)
      {
        execChildrenHandler(context);
      }
      else
      {
        if (cwz != null)
        {
          Rhk children = cwz.x();
          for (int index = 0; index < children.e(); index++)
          {
            REE child = (REE)children.T(index);
            Rks statement = (Rks)child.dbb;
            if (statement != null)
            {
              statement.Lb(context);
            }
          }
        }
        if (passThrough)
          context.nI(context.k());
      }
    }



    /// <summary>
    /// cwv and cwr change before any filter, so skipped and null items still count toward the page.
    /// With cxg=3 and J=10, cwv 1 to 20 return at the first test and cwv 31 and up at the second,
    /// so only items 21 to 30 go on.
    /// </summary>
    public void yb(RMD context, REs item)
    {

      cwv++;
      cwr = true;

      if (cxh && ((cwv <= (cxg - 1) * J) || (cwv > cxg * J)))
        return;

      if (item == null)
        return;

      // While cwq is pending, items are buffered rather than run. The buffer is filled from
      // context state by O, not from item.
      if (cwq != null && !E)
      {
        O(context);
        return;
      }

      T(context, item);
    }




    /// <summary>
    /// Pushes the item through context.nc and context.no, then runs the first section (once per
    /// run), the children, the per-item formatter output and the feed buffering.
    /// </summary>
    protected internal void T(RMD context, REs item)
    {
      if (RUR.C(10))
        S.cP("_index", cwv.ToString());

      try
      {
        context.nc(item);

        context.no(item);
        if (!cws)
        {
          l(context);
        }
        cws = true;

        k(context);

        if (I != null && cxm != null)
        {
          s(item);
        }

        O(context);

      }
      catch (RRJ)
      {

      }
      catch (WY ex)
      {
        WY[] rethrow = new WY[1];

        if (!HandleException(ex, context, rethrow))
          if (rethrow[0] == null)
            throw;
          else
            throw rethrow[0];
      }
      finally
      {
        try
        {
          // The finally section runs for every item, even one whose processing threw.
          if (cwo != null)
          {
            cwo.Lb(context);
          }
        }
        finally
        {
          // The item gets Id("*") unless context.g is non-null with a set and RUR.C(40) is false.
          // Then e and l follow nc and no, the same pairing U's finally uses for cxk and c.
          if (context.g == null || !context.g.a || RUR.C(40))
            item.Id("*");
          context.e();
          context.l();
        }
      }
    }
    protected internal void s(REs item)
    {
      if (I != null && cxm != null)
      {
        try
        {
          // Formats a new REs built from item with REs.C(item, false), so the formatter gets that
          // result rather than item itself.
          string output = I.LA(new RGU(REs.C(item, false)));
          if (!Rtn.G(output))
          {
            cxm.Iu(REf.e(output));
          }
        }
        catch (System.IO.IOException ex)
        {
          throw new WY(SZ(), "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + RRl.O(ex));
        }
      }
    }

    /// <summary>
    /// Returns true when the error is handled. It returns false with rethrow[0] set when a handler
    /// threw, and false with rethrow[0] null when nothing caught the error, so the caller rethrows
    /// the original. With no delegate and an empty cwn, every error propagates.
    /// </summary>
    private bool HandleException(WY error, RMD context, WY[] rethrow)
    {
      if (exceptionHandler != null)
      {
        try
        {
          return exceptionHandler(error, context);
        }
        catch (WY ex)
        {
          rethrow[0] = ex;
          return false;
        }
      }
      {
        bool caught = false;



        try
        {
          for (int index = 0; index < cwn.e(); index++)
          {
            RRk handler = (RRk)cwn.C(index);
            // Each handler gets the error and runs; the first one whose k() is true stops the
            // loop.
            handler.e(error);
            handler.Lb(context);
            if (caught = handler.k())
              break;
          }
        }
        catch (WY ex)
        {
          rethrow[0] = ex;
          return false;
        }
        return caught;
      }
    }


    protected internal void n(RMD context)
    {
      // Captured before the authtoken attribute can replace context.g.cup, so U can restore it.
      savedAuthToken = context.g.cup;
      cws = false;
      cwr = false;
      cwv = 0;
      E = false;
      cxh = false;
      J = -1;
      cxg = 1;
      c = false;
      cxk = false;
      cxl = false;
      cxj = false;
      string operation;
      hasHttpSettings = false;
      operation = cxd.f(context);
      try
      {
        S.cd("_op", operation);
        // The operation is loaded relative to the directory of the file being parsed, and load
        // errors are reported with the op name.
        cxb = Rtn.R(context, workingDirectory, operation);
      }
      catch (WY ex)
      {
        throw new RkY(SZ(), "Unable to load the operation " + operation + "." + ex.w(), cwz);
      }


      if (b == null && cwq != null)
        b = "feed";
      httpSettings.w = cxd.f(context);
      if (L != null)
        httpSettings.n = L.f(context);
      if (cxi != null)
        httpSettings.J = cxi.f(context);
      if (m != null)
      {
        httpSettings.a = m.f(context);
        context.g.cup = httpSettings.a;
      }
      if (h != null)
        httpSettings.S = h.f(context);
      if (cwm != null)
      {
        string authType = cwm.f(context);
        // basic maps to 0 and digest to 1; anything else throws at run time.
        if (Rho.G(authType, "basic"))
          httpSettings.B = 0;
        else
            if (Rho.G(authType, "digest"))
          httpSettings.B = 1;
        else
          throw new RkY("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", cwz);


      }

      if (cxe != null)
        httpSettings.t = cxe.f(context);

      if (proxyHost != null)
        httpSettings.C = proxyHost.f(context);

      // The proxy port text is turned into a number through Rtn.U.
      if (proxyPort != null)
        httpSettings.cva = Rtn.U(proxyPort.f(context));

      if (proxyUser != null)
        httpSettings.h = proxyUser.f(context);

      if (proxyPassword != null)
        httpSettings.e = proxyPassword.f(context);

      if (proxyAuthType != null)
      {
        string authType = proxyAuthType.f(context);
        if (Rho.G(authType, "basic"))
          httpSettings.G = 0;
        else
            if (Rho.G(authType, "digest"))
          httpSettings.G = 1;
        else
          throw new RkY("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", cwz);


      }

      if (proxySslType != null)
      {
        string sslType = proxySslType.f(context);
        sslType = Rtn.n(sslType);

        // Prefix match on the Rtn.n form: auto gives 0, always 1, never 2, tunnel 3.
        if (sslType.StartsWith("auto"))
          httpSettings.q = 0;
        else if (sslType.StartsWith("always"))
          httpSettings.q = 1;
        else if (sslType.StartsWith("never"))
          httpSettings.q = 2;
        else if (sslType.StartsWith("tunnel"))
          httpSettings.q = 3;

        else
          throw new RkY("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", cwz);
      }

      // W starts from context.g.cuq, and an sslEnabledProtocols attribute replaces it.
      if (context.g != null)
        httpSettings.W = context.g.cuq;
      if (sslEnabledProtocols != null)
        httpSettings.W = Rtn.nU(sslEnabledProtocols.f(context));



      context.G(httpSettings);
      // Lets U's finally pass httpSettings to context.n only when context.G was reached.
      hasHttpSettings = true;
      if (D != null)
      {
        string page = D.f(context);
        // When Rtn.nc(page) is false, paging stays off unless pagesize is set. cxh is set even
        // when the page number is not positive.
        if (Rtn.nc(page))
        {
          cxg = Rtn.U(page);
          if (cxg > 0)
          {
            J = 10;
            if (C != null)
            {
              string pageSizeText = C.f(context);
              int pageSize = Rtn.U(pageSizeText);
              if (pageSize > 0)
                J = pageSize;
            }
          }
          cxh = true;
        }
      }

      // pagesize recomputes cxg and J, with page defaulting to "1" and size defaulting to 10. For
      // example, pagesize "5" without page gives cxg 1 and J 5, so items 1 to 5 pass.
      if (C != null)
      {
        string page = D != null ? D.f(context) : "1";
        if (Rtn.nc(page))
          cxg = Rtn.U(page);
        else
          cxg = 1;

        string pageSizeText = C.f(context);
        int pageSize = Rtn.U(pageSizeText);
        if (pageSize > 0)
          J = pageSize;
        else
          J = 10;
        cxh = true;
      }

      if (A != null)
        I = context.x(A.f(context));
      context.nf(this);

      // Set right after context.nf(this), so U's finally calls context.i only when this point was
      // reached.
      cxj = true;
      cxm = context.x();
      f = context.nn(cxf);
      cxa = context.U(f);
      if (ignorePrefix != null)
      {
        // ignorePrefix is split on commas, and cxa.H gets the list only when it is not empty.
        Rhk prefixes = Rtn.co(ignorePrefix, ",");
        if (prefixes.e() > 0)
        {
          cxa.H(prefixes);
        }
      }
      cxa.QF();



      cxa.IP(S);

      e = context.nn(cwx);
      cwy = context.U(e);

      if (cwu != null)
      {
        Rhk inputNames = Rtn.co(cwu.f(context), null);
        F = new REs(SZ() + " input_reference");
        // Names are walked from last to first, and each attribute of each named item is put into F
        // through cd. A missing item throws, quoting the whole in value.
        for (int index = inputNames.e() - 1; index >= 0; index--)
        {
          REs input = context.l((string)inputNames.C(index));
          if (input == null)
          {
            throw new RkY(SZ(), "Item " + cwu.f(context) + " used as an input item does not exist.", cwz);
          }
          Rhk attributeNames = input.co("*", true);
          for (int attributeIndex = 0; attributeIndex < attributeNames.e(); attributeIndex++)
          {
            string attributeName = (string)attributeNames.C(attributeIndex);
            Rhk values = input.cE(attributeName, true);
            F.cd(attributeName, values);
          }
        }
      }

      if (u != null)
      {
        string itemName = Rtn.nk(u.f(context));
        // The item currently bound to the out name is kept in Q and merged into cxa, then the name
        // is rebound to cxa for the run. Meta does the same with W and cwy.
        Q = context.U(itemName);
        cxa.IP(Q);
        context.s().k(itemName, cxa);

      }
      if (w != null)
      {
        string itemName = Rtn.nk(w.f(context));
        W = context.U(itemName);
        cwy.IP(W);
        context.s().k(itemName, cwy);
      }

      if (b != null || cxh)
      {
        cxn = new Rhk();
        // With b "feed", op "x.rsb" and query "a=1", t becomes "feed/x.rsb?a=1", then gets the
        // prefix after passing through Rtn.Y. With b null the string starts with "/".
        t = b + "/" + cxd.f(context);
        string query = Rtn.m(context.w());
        if (!query.Equals(""))
        {
          int queryStart = t.IndexOf('?');
          t = t + (queryStart == -1 ? "?" : "&") + query;
        }
        t = "rsbcache://local/mem/" + Rtn.Y(t);
      }

      if (F != null)
      {
        context.nc(F);
        cxk = true;
      }
      if (cxa != null)
      {
        context.no(cxa);
        c = true;

      }
      if (cwy != null)
      {
        context.nk(cwy);
        cxl = true;
      }
      // Merges context.w() into cxa after the pushes above.
      cxa.IP(context.w());
    }


    /// <summary>
    /// U calls this when paging is on, and it does nothing.
    /// </summary>
    protected internal void H(RMD context)
    {
    }


    /// <summary>
    /// The diff path runs an RMt built from the file being parsed and the op value. Rows from index
    /// 1 to H()-1 are each merged into cxa, passed to context.nD and followed by cxa.Id("*"); index
    /// 0 is never delivered.
    /// </summary>
    protected internal void EO(RMD context)
    {
      RMt diff = new RMt(Rtn.a(fileBeingParsed), cxd.f(context));
      diff.u = RMt.d;
      diff.R = RMt.J;
      diff.E = Rtn.cU(context, y.f(context));
      diff.dcd = true;
      diff.U(context);
      for (int index = 1; index < diff.H(); index++)
      {
        cxa.cF(diff.p(index), false);
        context.nD(cxa);
        cxa.Id("*");
      }
    }
    /// <summary>
    /// Sorts a child element by the type of its dbb. RRk handlers accumulate. Each REo, RMM or RGh
    /// replaces the previous one, so the last wins. A second RME throws. Elements of other types
    /// are not touched here.
    /// </summary>
    public void IM(REE element)
    {
      if (element.dbb is RRk)
      {
        cwz.Y(element);
        cwn.B(element.dbb);
      }
      else
                      if (element.dbb is REo)
      {
        cwz.Y(element);
        g = (REo)element.dbb;
      }
      else
                        if (element.dbb is RMM)
      {
        cwz.Y(element);
        V = (RMM)element.dbb;
      }
      else
                            if (element.dbb is RGh)
      {
        cwz.Y(element);
        o = (RGh)element.dbb;
      }
      else
                                if (element.dbb is RME)
      {
        if (cwo == null)
        {
          cwo = (RME)element.dbb;
        }
        else
        {
          throw new RkY(RGW.G(SZ(), "script"), RGW.G(SZ(), "finally") + " can not be repeated within a " + RGW.G(SZ(), "script") + " section.", cwz);
        }
        cwz.Y(element);
      }
    }

    /// <summary>
    /// Records the cache key t in the _feeds item under feedName.H, and stores the buffered list
    /// cxn under t through context.V.k.
    /// </summary>
    protected internal void ET(RMD context)
    {
      if (b != null)
      {
        Rtl feedName = Rtn.nI(b);
        REs feeds = context.U("_feeds");

        feeds.cA(feedName.H, t);
        context.V.k(t, cxn);

      }
    }

    /// <summary>
    /// Returns the name fixed in the constructor from P.k(element).
    /// </summary>
    public string SZ()
    {
      string name = keywordName;
      return name;
    }


    public void LV(RtJ writer)
    {
      if (writer is Rtc)
        EmitCallKeyword((Rtc)writer);
      else
                            if (writer is Rto)
        EmitPascalCaseCall((Rto)writer);
      else
                                if (writer is RtB)
        EmitCamelCaseCall((RtB)writer);
      else
        writer.H(SZ());
    }


    /// <summary>
    /// Emits an RSBCallKeyWord.Exec call carrying every configured expression. When any section
    /// exists, a body follows with five slots in a fixed order: first, children, last, else and
    /// exception. Each missing slot becomes a null marker so positions stay aligned, and five nulls
    /// are written at once when there are no sections.
    /// </summary>
    private void EmitCallKeyword(Rtc writer)
    {
      if (cwz != null)
        writer.q(cwz).w();
      writer.O("RSBCallKeyWord.Exec(");
      writer.T("RSBCallKeyWord", SZ(), cxd, cwu, u, w, y, A, b, D, ignorePrefix, L, m, h, cxi, separator, cxe, cwm, C, "getWorkingDirectory()", "getFileBeingParsed()", proxyHost, proxyPort, proxyUser, proxyPassword, proxyAuthType, proxySslType, passThrough, sslEnabledProtocols);
      Rhk children = cwz.x();
      if (V != null || children.e() > 0 || o != null || g != null || cwn.e() > 0)
      {
        writer.i(1).O("/*@*/) {/*@*/").w().H();
        if (V != null)
        {
          writer.O("/*@*/protected void execFirst/*@*//*#, delegate#*/(RSBIntContext ").O(writer.C()).O(") throws RSBException {").w().H();
          V.LV(writer);
          writer.e().O("}").w();
          writer.q();
        }
        else
          writer.O("/*#, null#*/");
        if (children.e() > 0)
        {
          writer.O("/*@*/protected void execChildren/*@*//*#, delegate#*/(RSBIntContext ").O(writer.C()).O(") throws RSBException {").w().H();
          RhG enumerator = children.q();
          while (enumerator.KW())
          {
            REE child = (REE)enumerator.QZ();
            Rks statement = (Rks)child.dbb;
            if (statement != null)
            {
              statement.LV(writer);
            }
          }
          writer.e().O("}").w();
          writer.q();
        }
        else
          writer.O("/*#, null#*/");
        if (o != null)
        {
          writer.O("/*@*/protected void execLast/*@*//*#, delegate#*/(RSBIntContext ").O(writer.C()).O(") throws RSBException {").w().H();
          o.LV(writer);
          writer.e().O("}").w();
          writer.q();
        }
        else
            writer.O("/*#, null#*/");
        if (g != null)
        {
          writer.O("/*@*/protected void execElse/*@*//*#, delegate#*/(RSBIntContext ").O(writer.C()).O(") throws RSBException {").w().H();
          g.LV(writer);
          writer.e().O("}").w();
          writer.q();
        }
        else
               writer.O("/*#, null#*/");
        if (cwn.e() > 0)
        {
          // The exception slot runs the handlers in cwn order inside conditional markers and
          // returns caughtEx, mirroring the loop in HandleException.
          writer.O("/*@*/protected boolean processException/*@*//*#, delegate#*/(RSBException " + writer.k("exr") + ", RSBIntContext ").O(writer.C()).O(") throws RSBException {").w().H();
          writer.O("boolean ").O(writer.k("caughtEx")).O(" = false").T();
          writer.O("/*##if !OFFICE365#*/").w();
          for (int index = 0; index < cwn.e(); index++)
          {
            RRk handler = (RRk)cwn.C(index);
            handler.LV(writer);
          }
          writer.O("/*##endif#*/").w();
          writer.O("return caughtEx").T();
          writer.e().O("}").w().w();
          writer.s("caughtEx");
          writer.s("exr");
          writer.q();
        }
        else
          writer.O("/*#, null#*/");
        writer.e().O("/*@*/}/*@*//*#)#*/");
      }
      else
      {
        writer.i(1).O("/*#, null, null, null, null, null#*/)");
      }
      writer.O(", ").O(writer.D()).O(")").T();
    }
    /// <summary>
    /// When cxd.f() is false the op value is written as a quoted literal; otherwise cxd.ToString()
    /// is wrapped in Eval. passThrough is written as lower-case true or false. EmitCamelCaseCall
    /// does the same with call and eval.
    /// </summary>
    private void EmitPascalCaseCall(Rto writer)
    {
      if (!cxd.f())
        writer.O(writer.D()).O(".Call(\"").O(cxd.f((RMD)null)).O("\", " + passThrough.ToString().ToLower() + ")").T();
      else
        writer.O(writer.D()).O(".Call(").O(writer.D()).O("Eval(").O(cxd.ToString()).O("), " + passThrough.ToString().ToLower()).O(")").T();
    }
    private void EmitCamelCaseCall(RtB writer)
    {
      if (!cxd.f())
        writer.O(writer.D()).O(".call(\"").O(cxd.f((RMD)null)).O("\", " + passThrough.ToString().ToLower() + ")").T();
      else
        writer.O(writer.D()).O(".call(").O(writer.D()).O("eval(").O(cxd.ToString()).O("), " + passThrough.ToString().ToLower()).O(")").T();
    }


    /// <summary>
    /// Supplies the keyword name through P.k and the section names used in IM's error message.
    /// </summary>
    internal static RGW P = new RGW("call", "rsb:call", "api:call", "arc:call");


  }
}
