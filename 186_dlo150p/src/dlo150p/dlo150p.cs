/*
 * Runs a configured call statement with a per-row body, plus a catch block for coded errors. Can's
 * constructor turns element attributes into fields and rejects unknown or incomplete combinations.
 * jO drives each run: c resets per-run state and sets up HTTP settings, paging, output, meta and
 * input items and a cache key. The operation then runs through Q or l.Ra, followed by w, the row
 * or no-row child, cache publishing and optional replay. Ri pages the rows it receives and passes
 * them to r or S. Errors go to the Cav handlers gathered by jU; an unhandled one waits in bvn and
 * is rethrown after the finally blocks undo the context changes.
 */
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;

namespace dlo150p
{
  internal class Can : Cot, CaP, Coa
  {
    /// <summary>
    /// Cav catch handlers in the order jU met them; e(context, error) tries them in this order.
    /// </summary>
    protected internal ObjectList B;
    protected internal CJa h;
    protected internal CJa i;
    protected internal CJa C;
    /// <summary>
    /// Set by Ri as soon as any row arrives, even one outside the requested page. After the
    /// operation, jO uses it to run buz (rows seen) or M (no rows).
    /// </summary>
    protected internal bool K;
    protected internal Cat buw;
    protected internal CJa bux;
    protected internal Cat Y;
    protected internal CJa bvc;
    protected internal CJa bvd;
    protected internal Cxe bve;
    protected internal Cat E;
    protected internal Cat bvf;
    protected internal Cat bvg;
    protected internal CJa bvh;
    public CJa a;
    protected internal CJa G;
    protected internal CJa bvm;
    /// <summary>
    /// Name returned for the meta item in c. The finally block in jO passes it to context.K().K, so
    /// it is only non-null after c got that far.
    /// </summary>
    protected internal string bur = null;
    protected internal string W = null;
    protected internal CJa s = null;
    protected internal CJr J = null;
    private bool echoRow = false;
    /// <summary>
    /// When non-null, incoming rows are saved into the feed instead of running the body. After the
    /// call, the cache key is stored in bva under this name and the rows are replayed through Ri.
    /// </summary>
    public string t = null;
    /// <summary>
    /// Marks the replay phase, so Ri sends rows to r instead of saving them again through S.
    /// </summary>
    protected internal bool D = false;
    protected internal Cot M = null;
    protected internal bool bus = false;
    protected internal string but = null;
    protected internal CJG buu = null;
    protected internal Cfl R = null;
    protected internal CJa f = null;
    protected internal bool buv = false;
    /// <summary>
    /// Counts every row passed to Ri, in or out of the page; r also exposes it as _index.
    /// </summary>
    protected internal int buy = 0;
    protected internal Chi buz = null;
    protected internal bool x, m, F, bvo;
    protected internal CJa bvr, y;
    /// <summary>
    /// Copied from the element in the constructor and handed to context.@is at the start of each
    /// run.
    /// </summary>
    protected internal int A = 1;
    /// <summary>
    /// Carries the _op, _index and _separator attributes; c attaches it to the output item bvg.
    /// </summary>
    protected internal Cat bva = new Cat("rsb:call magicattrs");
    public string bvb = "_meta";
    public Cow l = null;
    protected internal string bvi = null;
    public string bvj = "_out";
    /// <summary>
    /// Requested page, 1-based; reset to 1 in c.
    /// </summary>
    protected internal int bvk = 1;
    /// <summary>
    /// Page size; stays -1 unless c finds a usable page or pagesize value.
    /// </summary>
    protected internal int bvl = -1;
    /// <summary>
    /// True when paging applies; it also makes S save rows into bvp even without a cache name.
    /// </summary>
    protected internal bool U = false;
    /// <summary>
    /// Error waiting to be rethrown, set by e when no handler took it or when a handler itself
    /// threw.
    /// </summary>
    protected internal CodedException bvn = null;
    protected internal Col H = null;
    /// <summary>
    /// Saved rows for the cache: index 0 is a meta snapshot, the rest are row snapshots. c creates
    /// it only when caching or paging.
    /// </summary>
    protected internal ObjectList bvp = null;
    /// <summary>
    /// Cache key built in c and used both to store bvp and to register the feed in _feeds.
    /// </summary>
    protected internal string bvq = null;
    private string savedAuthToken = null, ignorePrefix;
    private Cfm httpSettings = new Cfm();
    private bool hasHttpSettings = false;
    private CJa separatorAttr = null;
    private CJa proxyHostAttr = null, proxyPortAttr = null, proxyUserAttr = null, proxyPasswordAttr = null;
    private CJa proxyAuthTypeAttr = null, proxySslTypeAttr = null;

    public Can() { }

    public Can(Cxe element)
    {
      bool check;

      K = false;
      bve = element;
      // Passed to context.@is in c each time the call runs.
      A = bve.B;

      B = new ObjectList();
      // Default meta item name; a meta attribute below replaces it.
      bvc = new CJa("_meta", bve);

      ListEnumerator attrs = element.cpf.L();
      while (attrs.jW())
      {
        Cxh attr = (Cxh)attrs.ji();
        string name = attr.r();
        string value = attr.X();

        // Attributes whose value makes Cff.r true are skipped, so they count as absent in the
        // checks below.
        check = Cff.r(value);
        if (check)
          continue;

        // Any name starting with "op" in any case selects the operation. Most other keywords go
        // through Cuo.S, and "sep" is a case-sensitive prefix.
        check = name.ToLower().StartsWith("op");
        if (check)
          this.a = new CJa(value, bve);
        else
          if (Cuo.S(name, "in") || Cuo.S(name, "input"))
          bux = new CJa(value, bve);
        else
            if (Cuo.S(name, "out") || Cuo.S(name, "output"))
          bvh = new CJa(value, bve);
        else
              if (Cuo.S(name, "meta"))
          bvc = new CJa(value, bve);
        else
                if (Cuo.S(name, "return") || Cuo.S(name, "diff"))
          h = new CJa(value, bve);
        else
                  if (Cuo.S(name, "format"))
          f = new CJa(value, bve);
        else
                    if (Cuo.S(name, "cache") || Cuo.S(name, "save"))
        {
          // The cache/save value must parse as a feed name; if the parsed name has neither flag b
          // nor d, the constructor throws. Only its t part is kept.
          Cfa feedName = Cff.cc(value);
          check = feedName != null && !feedName.b && !feedName.d;
          if (check)
            throw new Cad("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, bve);
          but = feedName.t;
        }
        else
                      if (Cuo.S(name, "page"))
          i = new CJa(value, bve);
        else
                        if (Cuo.S(name, "ignoreprefix"))
          ignorePrefix = value;
        else
                          if (Cuo.S(name, "user"))
          bvr = new CJa(value, bve);
        else
                            if (Cuo.S(name, "authtoken"))
          y = new CJa(value, bve);
        else
                              if (Cuo.S(name, "httpMethod"))
          bvd = new CJa(value, bve);
        else
                                if (Cuo.S(name, "password"))
          bvm = new CJa(value, bve);
        else
                                  if (name.StartsWith("sep"))
          separatorAttr = new CJa(value, bve);
        else
                                    if (Cuo.S(name, "http_headers"))
          this.G = new CJa(value, bve);
        else
                                      if (Cuo.S(name, "authtype"))
        {
          s = new CJa(value, bve);
          // A literal value other than basic or digest is rejected here unless s.S() holds; c
          // checks the evaluated value again.
          check = !(s.S() || Cuo.S(value, "basic") || Cuo.S(value, "digest"));
          if (check)
            throw new Cad("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bve);
        }
        else
                                        if (Cuo.S(name, "pagesize"))
          this.C = new CJa(value, bve);
        else
                                          if (Cuo.S(name, "item"))
        {
          // item fills both input and output. It conflicts only with in/out attributes read before
          // it.
          check = bux != null || bvh != null;
          if (check)
            throw new Cad("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", bve);
          bux = new CJa(value, bve);
          bvh = new CJa(value, bve);
        }
        else
                                            if (Cuo.S(name, "proxyHost"))
          proxyHostAttr = new CJa(value, bve);
        else
                                              if (Cuo.S(name, "proxyPort"))
          proxyPortAttr = new CJa(value, bve);
        else
                                                if (Cuo.S(name, "proxyuser"))
          proxyUserAttr = new CJa(value, bve);
        else
                                                  if (Cuo.S(name, "proxyPassword"))
          proxyPasswordAttr = new CJa(value, bve);
        else
                                                    if (Cuo.S(name, "proxyAuthType"))
        {
          proxyAuthTypeAttr = new CJa(value, bve);
          check = !(proxyAuthTypeAttr.S() || Cuo.S(value, "basic") || Cuo.S(value, "digest"));
          if (check)
            throw new Cad("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bve);
        }
        else
                                                      if (Cuo.S(name, "proxySSLType"))
        {
          proxySslTypeAttr = new CJa(value, bve);
          value = value.ToLower();
          check = !(proxySslTypeAttr.S() || value.StartsWith("auto") || value.StartsWith("always") || value.StartsWith("never") || value.StartsWith("tunnel"));
          if (check)
            throw new Cad("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bve);
        }
        else
          throw new Cad("rsb:call", "Unknown keyword parameter " + name + ".", bve);
      }

      // l is not set by this constructor, so in practice op is required.
      if (this.l == null && this.a == null)
        throw new Cad("rsb:call", "The parameter op must be specified.", bve);

      check = bvd != null && bux == null;
      if (check)
        throw new Cad("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", bve);

      // user, password and authtype must be all present or all absent; for example user and
      // password without authtype throws.
      check = !((bvr == null && bvm == null && s == null) || (bvr != null && bvm != null && s != null));
      if (check)
        throw new Cad("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", bve);

      // Proxy user, password and auth type follow the same all-or-none rule as the HTTP
      // credentials.
      check = !((proxyUserAttr == null && proxyPasswordAttr == null && proxyAuthTypeAttr == null) || (proxyUserAttr != null && proxyPasswordAttr != null && proxyAuthTypeAttr != null));
      if (check)
        throw new Cad("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", bve);
    }

    protected internal void S(ChJ context)
    {
      Cat saved;
      // Saving happens only outside replay, and only when a cache name is set or paging is on
      // without buv.
      bool skip = but == null && (!U || buv) || D;
      if (!skip)
      {
        // The first saved row is preceded by a snapshot of the meta item at index 0, so the cache
        // list starts with its metadata.
        skip = !(bvp.t() == 0);
        if (!skip)
        {
          saved = new Cat("rsb:call saved feed - meta");
          saved.Rz(context.VB(), false);
          bvp.S(0, saved as object);
        }

        try
        {
          saved = new Cat("rsb:call saved_feed");
          // A failure while snapshotting the current row drops that row from the cache and lets
          // the rest continue.
          saved.Rz(context.VD(), false);
          bvp.Add(saved as object);
        }
        catch (Exception) { }
      }
    }

    public void u(bool enabled)
    {
      echoRow = enabled;
    }

    protected internal void p(ChJ context)
    {
      Cat meta;

      // Formatter output needs both the formatter R and the stream H from c; without either,
      // nothing is written.
      bool skip = R == null || H == null;
      if (!skip)
      {
        meta = context.VB();
        // The operation name is put on the meta item only while R.Rj runs, and the finally block
        // removes it again.
        meta.Oj("operation", bva.OR("_op", true));
        try
        {
          string output = R.Rj(new Chd(context.VB()), null);
          skip = Cff.r(output);
          if (!skip)
          {
            H.jE(CxS.p(output));
          }
        }
        catch (System.IO.IOException ex)
        {
          throw new CodedException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + CxP.p(ex));
        }
        finally
        {
          meta.Oj("operation", (ObjectList)null);
        }
      }
    }

    protected internal void w()
    {
      bool skip = R == null || H == null;
      if (!skip)
      {
        try
        {
          // jO calls this once after the operation; the text from R.bW goes to the same stream as
          // the per-row output.
          string output = R.bW();
          skip = Cff.r(output);
          if (!skip)
            H.jE(CxS.p(output));
        }
        catch (System.IO.IOException)
        {
          throw new CodedException("rsb:call", "Unable to write feed formatter output to template stream.");
        }
      }
    }

    public virtual void jO(ChJ context)
    {
      bool check;
      try
      {
        // c must run first: it loads the operation, sets up all items and flags, and the finally
        // below undoes only what c reached.
        c(context);
        p(context);

        try
        {
          // With a return/diff attribute, Q runs the operation and bypasses Ri. Those results
          // therefore get no paging, body run or caching, and K stays false.
          check = h != null;
          if (check)
          {
            Q(context);
          }
          else
          {
            check = U;
            if (check)
            {
              L(context);
            }
            check = buv;
            if (!check)
            {
              this.l.Ra(context, false);
            }
          }
        }
        catch (Cax)
        {
        }
        catch (CodedException error)
        {
          check = error is Cax;
          if (!check)
          {
            // Coded errors go to the catch handlers; if none handles one, it waits in bvn.
            e(context, error);
          }
        }
        catch (System.Exception ex)
        {
          // Other exceptions become a Cad naming the operation, e.g. "Operation list failed with
          // the error: ..." for op list, or "Operation failed ..." when no _op is set.
          string operation = bva.OR("_op", true);
          check = operation == null;
          if (!check)
          {
            operation += " ";
          }
          else
          {
            operation = "";
          }
          throw new Cad("rsb:call", "Operation " + operation + "failed with the error: " + CxP.p(ex), bve);
        }
        this.w();

        try
        {
          // The row and no-row children run only when no error is pending.
          check = bvn == null;
          if (check)
          {
            check = K && buz != null;
            if (check)
            {
              buz.jO(context);
            }
            check = K == false && M != null;
            if (check)
            {
              M.jO(context);
            }
          }
        }
        catch (CodedException error)
        {
          e(context, error);
        }
        // Same condition as S's save test without the replay flag: cached rows are published only
        // when something could have been saved and no error is pending.
        check = but == null && (!U || buv) || bvn != null;
        if (!check)
        {
          e(context);
        }
        check = t != null;
        if (check)
        {
          // Replay: the cache key goes into bva under the name in t. Setting D makes Ri use r, and
          // the output item bvg is passed as the row.
          bva.Ob(t, bvq);
          D = true;
          Ri(context, bvg);
        }
      }
      finally
      {
        // Each flag was set in c right after its matching context change, so only the changes c
        // actually made are undone here.
        check = x;
        if (check)
        {
          context.Vp();
        }
        check = m;
        if (check)
        {
          context.VQ();
        }
        check = bvo;
        if (check)
        {
          context.Vn();
        }
        check = W != null;
        if (check)
        {
          context.K().K(W);
        }
        check = bur != null;
        if (check)
        {
          context.K().K(bur);
        }
        check = F;
        if (check)
        {
          context.VK();
        }

        // Puts back the token c saved, which y may have replaced for this call.
        context.bxw.A = savedAuthToken;
        check = hasHttpSettings;
        if (check)
        {
          context.B(httpSettings);
        }

        // c rebound the output name to bvg after keeping the earlier item in bvf; this puts bvf
        // back under that name.
        check = bvh != null && bvf != null;
        if (check)
        {
          string itemName = Cff.cN(bvh.J(context));
          context.K().r(itemName, bvf);
        }

        // Same restore for the meta name: c bound it to Y, and E holds the earlier item.
        check = bvc != null && E != null;
        if (check)
        {
          string itemName = Cff.cN(bvc.J(context));
          context.K().r(itemName, E);
        }
        // Thrown last, after all restoring, so the context is reset even when the call fails.
        check = bvn != null;
        if (check)
        {
          throw bvn;
        }
      }
    }

    public void Ri(ChJ context, Cat row)
    {
      buy++;
      K = true;
      // Outside paging every row passes. With page 2 and size 10 it checks buy > 10 and not buy >
      // 20, so rows 11 to 20 run.
      bool inPage = !U || buy > (bvk - 1) * bvl && !(buy > bvk * bvl);
      if (inPage && row != null)
      {
        // Before replay, rows with t set are only saved; otherwise the body runs.
        if (t != null && !D)
          S(context);
        else
          r(context, row);
      }
    }

    protected internal void r(ChJ context, Cat row)
    {
      // The running row number is exposed to the body as _index.
      bva.Ob("_index", buy + "");
      try
      {
        string separator = ",";
        bool check = separatorAttr != null;
        if (check)
        {
          separator = separatorAttr.J(context);
        }
        context.Vn(row);
        context.iV(row);
        // On the first row bus is false: buu runs once and the separator is blanked. Row 1 sees ""
        // and later rows see "," or the sep value.
        check = bus;
        if (!check)
        {
          check = buu != null;
          if (check)
          {
            buu.jO(context);
          }
          separator = "";
        }

        bus = true;

        bva.Oj("_separator", separator);
        // Runs each child statement of the element in order for this row.
        ObjectList children = bve.w();
        ListEnumerator childIter = children.L();
        while (childIter.jW())
        {
          Cxe child = (Cxe)childIter.ji();
          Cot statement = (Cot)child.N;
          bool hasStatement = statement != null;
          if (hasStatement)
          {
            statement.jO(context);
          }
        }

        bool echo = echoRow;
        if (echo)
        {
          context.Vr(context.VD());
        }
        echo = R != null && H != null;
        if (echo)
        {
          this.v(row);
        }

        // Saves the row after the body, so cached rows reflect any changes the body made.
        S(context);
      }
      catch (Car) { }
      catch (CodedException error)
      {
        e(context, error);
      }
      finally
      {
        try
        {
          // J, the rsb:finally child, runs for every row, even after an error.
          bool hasFinally = J != null;
          if (hasFinally)
          {
            J.jO(context);
          }
        }
        finally
        {
          // The row is emptied and the two context changes from the start of r are undone before
          // any pending error is rethrown.
          row.jT("*");
          context.VQ();
          context.Vn();
          bool hasError = bvn != null;
          if (hasError)
          {
            // The field is cleared before throwing, so the error leaves through Ri and later
            // checks of bvn do not find it again.
            CodedException pending = bvn;
            bvn = null;
            throw pending;
          }
        }
      }
    }

    protected internal void v(Cat row)
    {
      bool skip = R == null || H == null;
      if (!skip)
      {
        try
        {
          // Formats one row with R.bN and writes any non-empty text to H, in row order between p's
          // and w's output.
          string output = R.bN(new Chd(Cat.S(row, false)));
          skip = Cff.r(output);
          if (!skip)
            H.jE(CxS.p(output));
        }
        catch (System.IO.IOException ex)
        {
          throw new CodedException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + CxP.p(ex));
        }
      }
    }

    protected internal void e(ChJ context, CodedException error)
    {
      bool handled = false;
      try
      {
        // Each handler is given the error with w before jO runs it; the first that reports handled
        // through p stops the loop.
        for (int index = 0; index < B.t(); index++)
        {
          Cav handler = (Cav)B.u(index);
          handler.w(error);
          handler.jO(context);
          handled = handler.p();

          if (handled)
            break;
        }
      }
      catch (CodedException handlerError)
      {
        bvn = handlerError;
        handled = true;
      }

      if (!handled)
        bvn = error;
    }

    protected internal void c(ChJ context)
    {
      // Saved first, so the finally block can restore the caller's token even when loading
      // the operation fails.
      savedAuthToken = context.bxw.A;
      // Everything below is per-run state, so one instance gives the same result on every run.
      context.D();
      context.@is(A);
      bus = false;
      K = false;
      bvn = null;
      buy = 0;
      bvo = false;
      m = false;
      F = false;
      x = false;
      D = false;
      U = false;
      bvl = -1;
      bvk = 1;

      hasHttpSettings = false;
      string operation = a.J(context);
      try
      {
        bva.Oj("_op", operation);
        // The operation is looked up by name; a CodedException while loading becomes a Cad that
        // names the operation.
        this.l = Cff.c(context, bve.cpk.cqi, operation);
      }
      catch (CodedException)
      {
        throw new Cad("rsb:call", "Unable to load the operation " + operation + ".", bve);
      }

      // Replay through t needs saved rows, so a missing cache name defaults to "feed".
      bool bm = t == null || but != null;
      if (!bm)
      {
        but = "feed";
      }

      httpSettings.J = a.J(context);

      bm = bvr == null;
      if (!bm)
      {
        httpSettings.i = bvr.J(context);
      }

      bm = bvm == null;
      if (!bm)
      {
        httpSettings.B = bvm.J(context);
      }

      bm = y == null;
      if (!bm)
      {
        httpSettings.o = y.J(context);
        // The token is also put on the context for this call; jO's finally restores the saved one.
        context.bxw.A = httpSettings.o;
      }

      bm = bvd == null;
      if (!bm)
      {
        httpSettings.e = bvd.J(context);
      }

      bm = s == null;
      if (!bm)
      {
        // basic maps to 0 and digest to 1; any other evaluated value throws.
        string authType = s.J(context);
        bm = !Cuo.S(authType, "basic");
        if (!bm)
        {
          httpSettings.M = 0;
        }
        else
          if (Cuo.S(authType, "digest"))
        {
          httpSettings.M = 1;
        }
        else
        {
          throw new Cad("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bve);
        }
      }

      bm = this.G == null;
      if (!bm)
      {
        httpSettings.H = this.G.J(context);
      }

      bm = proxyHostAttr == null;
      if (!bm)
      {
        // Proxy host and port are copied as given; the port is converted with Cff.v.
        httpSettings.belvilor = proxyHostAttr.J(context);
      }

      bm = proxyPortAttr == null;
      if (!bm)
      {
        httpSettings.A = Cff.v(proxyPortAttr.J(context));
      }

      bm = proxyUserAttr == null;
      if (!bm)
      {
        httpSettings.L = proxyUserAttr.J(context);
      }

      bm = proxyPasswordAttr == null;
      if (!bm)
      {
        httpSettings.m = proxyPasswordAttr.J(context);
      }

      bm = proxyAuthTypeAttr == null;
      if (!bm)
      {
        string authType = proxyAuthTypeAttr.J(context);
        bm = !Cuo.S(authType, "basic");
        if (!bm)
        {
          httpSettings.K = 0;
        }
        else
          if (Cuo.S(authType, "digest"))
        {
          httpSettings.K = 1;
        }
        else
        {
          throw new Cad("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bve);
        }
      }

      bm = proxySslTypeAttr == null;
      if (!bm)
      {
        string sslType = proxySslTypeAttr.J(context);
        // Lowercased and checked by prefix: "Automatic" gives 0, "always" 1, "never" 2 and
        // "tunnel" 3.
        sslType = sslType.ToLower();
        bm = !sslType.StartsWith("auto");
        if (!bm)
        {
          httpSettings.bth = 0;
        }
        else if (sslType.StartsWith("always"))
        {
          httpSettings.bth = 1;
        }
        else if (sslType.StartsWith("never"))
        {
          httpSettings.bth = 2;
        }
        else if (sslType.StartsWith("tunnel"))
        {
          httpSettings.bth = 3;
        }
        else
        {
          throw new Cad("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bve);
        }
      }
      // hasHttpSettings is set only after context.g succeeds, so jO calls context.B only for
      // settings that were applied.
      context.g(httpSettings);
      hasHttpSettings = true;

      bm = i == null;
      if (!bm)
      {
        string page = i.J(context);
        // A page value that fails Cff.m leaves paging off unless pagesize is given. Page 3 with no
        // usable pagesize gives bvk 3 and bvl 10, i.e. rows 21 to 30.
        bm = !Cff.m(page);
        if (!bm)
        {
          bvk = Cff.v(page);
          bm = bvk <= 0;
          if (!bm)
          {
            bvl = 10;
            bm = C == null;
            if (!bm)
            {
              string pageSizeText = C.J(context);
              int pageSize = Cff.v(pageSizeText);
              bm = pageSize <= 0;
              if (!bm)
              {
                bvl = pageSize;
              }
            }
          }
          U = true;
        }
      }

      // pagesize always turns paging on and decides both values again. A missing or non-numeric
      // page means page 1, and a size of zero or less means 10; page "x" with pagesize 25 gives
      // rows 1 to 25.
      bm = C == null;
      if (!bm)
      {
        string page = i != null ? i.J(context) : "1";
        bm = !Cff.m(page);
        if (!bm)
        {
          bvk = Cff.v(page);
        }
        else
        {
          bvk = 1;
        }
        string pageSizeText = C.J(context);
        int pageSize = Cff.v(pageSizeText);
        bm = pageSize <= 0;
        if (!bm)
        {
          bvl = pageSize;
        }
        else
        {
          bvl = 10;
        }
        U = true;
      }

      bm = f == null;
      if (!bm)
      {
        // The formatter comes from the evaluated format value; R and H together enable p, v and w.
        R = context.p(f.J(context));
      }

      context.VK((Coa)this);

      x = true;

      H = context.F();

      // W holds the name returned for bvj ("_out"), and bvg is the output item fetched by it. Both
      // are used by the body, by Q and by the replay.
      W = context.Vp(bvj);
      bvg = context.F(W);
      bm = ignorePrefix == null;
      if (!bm)
      {
        // ignoreprefix is split on commas, and only a non-empty list is passed to bvg.v.
        ObjectList prefixes = Cff.Iy(ignorePrefix, ",");
        bm = prefixes.t() <= 0;
        if (!bm)
        {
          bvg.v(prefixes);
        }
      }

      bvg.jV();
      bvg.ja(bva);

      bur = context.Vp(bvb);
      Y = context.F(bur);

      bm = bux == null;
      if (!bm)
      {
        // Input names are lowercased and split. Each named item must exist, and every attribute of
        // each one is copied into buw.
        ObjectList inputNames = Cff.Iy(bux.J(context).ToLower(), null);
        buw = new Cat("rsb:call input_reference");
        for (int inputIndex = inputNames.t() - 1; inputIndex >= 0; inputIndex--)
        {
          Cat input = context.Vg((string)inputNames.u(inputIndex));
          bm = input != null;
          if (!bm)
          {
            throw new Cad("rsb:call", "Item " + bux.J(context) + " used as an input item does not exist.", bve);
          }

          ObjectList attrNames = input.OO("*", true);
          for (int attrIndex = 0; attrIndex < attrNames.t(); attrIndex++)
          {
            string attrName = (string)attrNames.u(attrIndex);
            ObjectList attrValues = input.OV(attrName, true);
            buw.Oj(attrName, attrValues);
          }
        }
      }

      bm = bvh == null;
      if (!bm)
      {
        // The earlier item under the output name is kept in bvf and attached to bvg, then the name
        // is bound to bvg until jO's finally restores it.
        string itemName = Cff.cN(bvh.J(context));
        bvf = context.F(itemName);
        bvg.ja(bvf);
        context.K().r(itemName, bvg);
      }

      bm = bvc == null;
      if (!bm)
      {
        string itemName = Cff.cN(bvc.J(context));
        E = context.F(itemName);
        Y.ja(E);
        context.K().r(itemName, Y);
      }

      bm = but == null && !U;
      if (!bm)
      {
        bvp = new ObjectList();
        // Cache key example: cache name "feed", op "list" and current-item query "a=1" give
        // "feed/list?a=1". The key then goes through Cff.S with the rsbcache prefix; "&" is used
        // if the op already has "?".
        bvq = but + "/" + this.a.J(context);
        string query = Cff.L(context.Vg());
        bm = query.Equals("");
        if (!bm)
        {
          int queryStart = bvq.IndexOf('?');
          bvq = bvq + (queryStart == -1 ? "?" : "&") + query;
        }
        bvq = "rsbcache://local/mem/" + Cff.S(bvq);
      }

      // Each flag below is set right after its change to the context, matching the undo steps in
      // jO's finally.
      bm = buw == null;
      if (!bm)
      {
        context.Vn(buw);
        m = true;
      }

      bm = bvg == null;
      if (!bm)
      {
        context.iV(bvg);
        bvo = true;
      }

      bm = Y == null;
      if (!bm)
      {
        context.iM(Y);
        F = true;
      }
      bvg.ja(context.Vg());
    }

    protected internal void L(ChJ context)
    {
    }

    protected internal void Q(ChJ context)
    {
      // Builds the call from the element's cqh value and the op, and targets it with the evaluated
      // return/diff value.
      CJu call = new CJu(Cff.D(bve.cpk.cqh), this.a.J(context));
      call.j = CJu.s;
      call.bwv = CJu.M;
      call.w = Cff.Q(context, h.J(context));
      call.bxb = true;

      call.m(context);

      // Results start at index 1. Each one is loaded into bvg, passed to context.VF, then emptied
      // so the next result starts empty.
      for (int index = 1; index < call.m(); index++)
      {
        bvg.Rz(call.n(index), false);
        context.VF(bvg);
        bvg.jT("*");
      }
    }

    public void jU(Cxe child)
    {
      // Recognized children are passed to bve.L and stored by kind; catch handlers add up in
      // order, while the other kinds keep only the last one.
      bool check = child.N is Cav;
      if (check)
      {
        bve.L(child);
        B.m(child.N);
      }
      else
        if (child.N is CJf)
      {
        bve.L(child);
        M = (CJf)child.N;
      }
      else
          if (child.N is CJG)
      {
        bve.L(child);
        buu = (CJG)child.N;
      }
      else
            if (child.N is Chi)
      {
        bve.L(child);
        buz = (Chi)child.N;
      }
      else
              if (child.N is CJr)
      {
        // Only one rsb:finally is allowed; a second throws before bve.L is called for it.
        check = J == null;
        if (check)
        {
          J = (CJr)child.N;
        }
        else
        {
          throw new Cad("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", bve);
        }
        bve.L(child);
      }
    }

    protected internal void e(ChJ context)
    {
      bool skip = but == null;
      if (!skip)
      {
        // Registers the cache key in _feeds under the feed name's A part and stores the saved rows
        // under that key in context.S.
        Cfa feedName = Cff.cc(but);
        Cat feeds = context.F("_feeds");
        feeds.OG(feedName.A, bvq);
        context.S.r(bvq, bvp);
      }
    }
  }

  internal sealed class Cav : Cot
  {
    private bool handled = false;
    private CJa codeAttr;
    private string codePattern = null;
    private Cat errorItem = null;
    private CodedException error;
    private Cxe element;
    private string errorItemName = null;

    public Cav(Cxe node)
    {
      element = node;
      handled = false;

      // The parent is checked with ChG.S, then its F name must be call, try, render or script.
      ChG.S(element.t());

      bool allowed = element.t().F().Equals("call") || element.t().F().Equals("try") || element.t().F().Equals("render") || element.t().F().Equals("script");
      if (!allowed)
      {
        throw new Cad("rsb:catch", "rsb:catch is not allowed as a child of " + element.t().S() + ".", element);
      }

      // Without a code attribute the pattern is "*"; code is the only attribute accepted.
      codeAttr = new CJa("*", element);
      ListEnumerator attrs = element.cpf.L();
      while (attrs.jW())
      {
        Cxh attr = (Cxh)attrs.ji();
        string name = attr.r();
        string value = attr.X();
        if (name.Equals("code"))
        {
          codeAttr = new CJa(value, element);
        }
        else
        {
          throw new Cad("rsb:catch", "Unknown attribute " + name + ".", element);
        }
      }
    }

    public bool p()
    {
      bool result = handled;
      return result;
    }

    public void jO(ChJ context)
    {
      context.D();
      context.@is(element.B);

      bool check = error == null;
      if (!check)
      {
        // The pattern is evaluated on the first match attempt and kept, or evaluated again each
        // time when codeAttr.S() holds.
        check = codeAttr.S() == false && codePattern != null;
        if (!check)
        {
          codePattern = codeAttr.J(context);
        }

        // The error's code is matched against the pattern; on no match, handled stays false as set
        // by w.
        check = !Cff.Is(error.B(), codePattern);
        if (!check)
        {
          handled = true;
          
          string message = error.m();

          Cat current = context.Vg();
          // The _error item is created once and reused for later errors caught by this handler.
          check = errorItem != null && errorItemName != null;
          if (!check)
          {
            errorItemName = context.Vp("_error");
            errorItem = context.F(errorItemName);
          }
          // _description and _message both get error.m(); _code and _details come from B and n.
          errorItem.Ob("_description", message);
          errorItem.Ob("_message", message);
          errorItem.Ob("_code", error.B());
          errorItem.Ob("_details", error.n());
          errorItem.ja(current);

          context.Vn(errorItem);
          try
          {
            ObjectList children = element.w();
            ListEnumerator childIter = children.L();
            while (childIter.jW())
            {
              Cxe child = (Cxe)childIter.ji();
              Cot statement = (Cot)child.N;
              check = statement == null;
              if (!check)
              {
                statement.jO(context);
              }
            }
          }
          finally
          {
            // The context change and the error item's contents are undone even when a child
            // throws, so the next error starts from an empty item.
            context.VQ();
            errorItem.jT(null);
            errorItem.jV();
          }
        }
      }
    }

    public void w(CodedException caught)
    {
        // Must run before jO for each error: it clears the earlier result and sets the error to
        // match.
        handled = false;
        this.error = caught;
    }
	}
}
