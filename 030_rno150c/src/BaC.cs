/*
 * Runs one configured call from a node's attributes and delivers each result item to the node's
 * children, plus a small handler class for errors raised during that run. The Biw constructor
 * reads and checks the attributes once; each run then goes through fE, which calls p to reset
 * per-run state and push the input, output and meta items and HTTP settings onto the context. Then
 * fE runs the operation and restores the context in its finally block. Each item comes back
 * through Mi, which applies the paging window, runs the children, optionally saves the item for
 * the cache, and routes BYm errors through j to the Biz handlers gathered by fP. An error that no
 * handler takes is kept in bmj and thrown only after cleanup.
 */
using System;

namespace rno150c 
{
  /// <summary>
  /// One instance is built per node and can be run many times, so p resets every per-run field at
  /// the start of each run instead of relying on field initializers.
  /// </summary>
  internal class Biw : BiF, Bie, Big 
  {
    private string ignorePrefix;
    protected internal string blu = null;
    protected internal string o = null;
    protected internal Bug n = null;

    protected internal Buo E = null;

    protected internal BvD blv;
    private bool pushResults = false;
    public string blw = null;
    protected internal bool blx = false;
    protected internal BiF bly = null;
    protected internal Bug i, f, O;
    protected internal bool r;
    protected internal BYF c;
    protected internal Bug Y;
    protected internal Bug K;
    protected internal bool N = false;
    protected internal string u = null;
    protected internal BuC blz = null;
    protected internal Bgq bma = null;

    protected internal Bug W = null;
    protected internal bool Q = false;
    /// <summary>
    /// Counts the Mi calls in the current run, including calls with a null item; it drives the
    /// paging window and the "_index" value.
    /// </summary>
    protected internal int s = 0;
    protected internal BDX y = null;
    protected internal int bmb = 1;

    /// <summary>
    /// Holds "_op", "_index", "_separator" and, when blw is set, the cache key under the blw name.
    /// </summary>
    protected internal BYF bmc = new BYF("rsb:call magicattrs");
    protected internal BCu bmd;
    public Bug bmh;

    protected internal Bug d, M;
    /// <summary>
    /// Holds context.box.R from the start of p so the finally block in fE can restore it after an
    /// authtoken attribute has replaced it.
    /// </summary>
    private string savedAuthToken = null;
    private Bgp httpSettings = new Bgp();
    private bool hasHttpSettings = false;
    protected internal bool L, C, bmk, bml;
    public string S = "_meta";
    public Bit k = null;
    protected internal Bug a, v;
    protected internal string B = null;
    public string X = "_out";
    /// <summary>
    /// U is the page number and bmi the page size; bmi stays -1 and x stays false unless p finds a
    /// page or pagesize attribute.
    /// </summary>
    protected internal int U = 1;
    protected internal int bmi = -1;
    protected internal bool x = false;
    protected internal BYF J, bme, bmf, bmg;
    /// <summary>
    /// Holds an error waiting to be thrown; it is cleared at the start of p and thrown only after
    /// context cleanup has finished.
    /// </summary>
    protected internal BYm bmj = null;
    protected internal Biq bmm = null;
    private Bug separatorAttr = null;

    /// <summary>
    /// Saved items for caching: index 0 holds a copy of context.nn() and each later entry holds one
    /// saved item; p creates the list only when caching or paging is active.
    /// </summary>
    protected internal BvD bmn = null;
    protected internal string bmo = null;

    protected internal Bug h;
    private Bug proxyHost = null;
    private Bug proxyPort = null;
    private Bug proxyUser = null;

    protected internal Bug P;
    private Bug proxyPassword = null;
    private Bug proxyAuthType = null;
    private Bug proxySslType = null;
    
    public Biw() 
    {
    }
    
    public Biw(BCu node)
    {
      r = false;
      bmd = node;
      bmb = bmd.W;
     
      Bvo attributes;

      blv = new BvD();
      // Defaults the meta name to "_meta" before the loop so that a meta attribute can override
      // it.
      K = new Bug("_meta", bmd);
      attributes = node.s.V();
      while (attributes.fP())
        {
          BCY attribute = (BCY) attributes.fT();
          string name = attribute.U();
          string value = attribute.O();

          // Attributes with an empty value are skipped, so they neither set a field nor count as
          // unknown.
          if (Bgn.I(value))
            continue;

          // Any name starting with "op" in any case sets the operation; the "sep" check further
          // down is case-sensitive.
          if (name.ToLower().StartsWith("op"))
            bmh = new Bug(value, bmd);
          else
          if (BAB.l(name, "in")||BAB.l(name, "input"))          
            this.Y = new Bug(value, bmd);
          else
          if (BAB.l(name, "out")||BAB.l(name, "output"))          
            P = new Bug(value, bmd);
          else
            if (BAB.l(name, "meta"))          
            K = new Bug(value, bmd);
          else
            if (BAB.l(name, "return")||BAB.l(name, "diff"))          
            this.i = new Bug(value, bmd);
          else
            if (BAB.l(name, "format"))          
            W = new Bug(value, bmd);
          else
            if (BAB.l(name, "cache")||BAB.l(name, "save"))
          {
            // Only feed.s is kept; a value that Bgn.Wa cannot parse, or that sets flag e or X, is
            // rejected.
            Bgg feed = Bgn.Wa(value);
            if ((feed == null) || (feed.e) || (feed.X))
              throw new BYv("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :"+value, bmd);

            this.u = feed.s;
          }
          else
              if (BAB.l(name, "page"))          
            f = new Bug(value, bmd);
          else
            if (BAB.l(name, "ignoreprefix"))          
            ignorePrefix = value;
          else
            if (BAB.l(name, "user"))          
            a = new Bug(value, bmd);
          else
            if (BAB.l(name, "authtoken"))          
            this.v = new Bug(value, bmd);
          else
            if (BAB.l(name, "httpMethod"))
            h = new Bug(value, bmd);
          else
            if (BAB.l(name, "password"))
            M = new Bug(value, bmd);
          else
            if (name.StartsWith("sep"))
            separatorAttr = new Bug(value, bmd);
          else
            if (BAB.l(name, "http_headers"))
            d = new Bug(value, bmd);
          else
            if (BAB.l(name, "authtype"))
          {
            n = new Bug(value, bmd);
            // When n.F() returns true the literal check is skipped here, and p checks the
            // evaluated value instead.
            if ((!n.F()) && (!BAB.l(value, "basic"))&&(!BAB.l(value, "digest")))
              throw new BYv("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bmd);
            
          }
          else
            if (BAB.l(name, "pagesize"))          
            O = new Bug(value, bmd);
          else
            if (BAB.l(name, "item"))
          {
            // This only catches in or out placed before item; an in or out after item replaces the
            // value that item set.
            if ((this.Y != null)||(P != null))
                  throw new BYv("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", bmd);
          
            this.Y = new Bug(value, bmd);
            P = new Bug(value, bmd);
          }
          else
            if (BAB.l(name, "proxyHost"))
            proxyHost = new Bug(value, bmd);
          else
            if (BAB.l(name, "proxyPort"))
            proxyPort = new Bug(value, bmd);
          else
            if (BAB.l(name, "proxyuser"))
            proxyUser = new Bug(value, bmd);
          else
            if (BAB.l(name, "proxyPassword"))
            proxyPassword = new Bug(value, bmd);
          else
            if (BAB.l(name, "proxyAuthType"))
          {
            proxyAuthType = new Bug(value, bmd);
            if ((!proxyAuthType.F()) && (!BAB.l(value, "basic"))&&(!BAB.l(value, "digest")))
              throw new BYv("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bmd);
          }
          else
            if (BAB.l(name, "proxySSLType"))
          {
            proxySslType = new Bug(value, bmd);
            value = value.ToLower();
            if ((!proxySslType.F()) && (!value.StartsWith("auto"))&&(!value.StartsWith("always"))&&(!value.StartsWith("never"))
                  &&(!value.StartsWith("tunnel")))
              throw new BYv("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bmd);
          }
          else
            throw new BYv("rsb:call", "Unknown keyword parameter "+name+".", bmd);
        }
      
      // k is not assigned in the constructor, so this check in effect makes op mandatory.
      if ((this.k == null)&&(bmh == null))
        throw new BYv("rsb:call", "The parameter op must be specified.", bmd);

      if ((h != null)&&(this.Y == null))
        throw new BYv("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", bmd);

      // All or none: for example, user and password given without authtype throws, while giving
      // none of the three is accepted.
      if ((a == null)&&(M == null)&&(n == null))
      {
      }
      else
        if ((a != null)&&(M != null)&&(n != null))
      {
      }
      else
        throw new BYv("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", bmd);

      // Same all-or-none rule for proxyuser, proxyPassword and proxyAuthType.
      if ((proxyUser == null)&&(proxyPassword == null)&&(proxyAuthType == null))
      {
      }
      else
        if ((proxyUser != null)&&(proxyPassword != null)&&(proxyAuthType != null))
      {
      }
      else
        throw new BYv("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", bmd);
    }
    
    /// <summary>
    /// Saves the current context item into bmn, but only when caching is on (u set) or paging
    /// applies and blx is false. bmn always exists in those cases.
    /// </summary>
    protected internal void V(BDi context)
    {
      if (((u == null)&&((!x)||(Q)))||(blx))
        return;
      
      // The first save also stores a copy of context.nn() at index 0, ahead of the item entries.
      if (bmn.p() == 0)
      {
        BYF meta = new BYF("rsb:call saved feed - meta");
        meta.sk(context.nn(), false);
        bmn.H(0, meta);  
      }
      
      // A failure while copying the item is swallowed, so that item is left out of the cache and
      // the run goes on.
      try {
        BYF saved = new BYF("rsb:call saved_feed");
        saved.sk(context.nL(), false);
        bmn.Add(saved); 
      } catch (Exception) {
      }
    }

    /// <summary>
    /// When set to true, V(context, item) passes context.nL() to context.my after the children have
    /// run.
    /// </summary>
    public void j(bool value)
    {
      pushResults = value;
    }

    /// <summary>
    /// Writes the formatter's leading output before the operation runs, when a format attribute and
    /// an output writer both exist.
    /// </summary>
    protected      internal void H(BDi context)
    {
      if ((bma != null)&&(bmm != null))
      {
        BYF meta = context.nn();
        // "operation" is set on the meta item only while the formatter runs; the finally block
        // clears it again even when the write fails.
        meta.sQ("operation", bmc.sB("_op", true));
        try
        {
          string output = bma.MQ(new BDv(context.nn()), null);
          if (!Bgn.I(output))
                  bmm.fT(Bok.y(output));
        }
        catch (System.IO.IOException ex)
        {
          throw new BYm("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. "+Boe.c(ex));
        }
        finally
        {
          meta.sQ("operation", (BvD)null);
        }
      }
    }
    
    /// <summary>
    /// Writes the formatter's trailing output after the operation; an IOException becomes a BYm.
    /// </summary>
    protected internal void l()
    {
      if ((bma != null)&&(bmm != null))
      {
        try
        {
          string output = bma.oP();
          if (!Bgn.I(output))
                  bmm.fT(Bok.y(output));
        }
        catch (System.IO.IOException)
        {
          throw new BYm("rsb:call", "Unable to write feed formatter output to template stream.");
        }        
      }
    }

    /// <summary>
    /// Runs in this order: set up state, header, operation, trailer, then the empty-or-nonempty
    /// child, cache registration and blw replay. The finally block undoes only what p marked as
    /// done.
    /// </summary>
    public virtual void fE(BDi context)
    {
      try
      {
        this.p(context);
      
        H(context);

        try
        {
          // A return or diff attribute replaces the normal call to k.ss with the reader-based path
          // in A.
          if (i != null)
          {
            this.A(context);
          }

          else
          {
            if (x)
              I(context);
            if (!Q) this.k.ss(context, false);
          }
        }
        catch (BYA)
        {
        }
        catch (BYm ex)
        {
          // BYA is dropped without a trace; other BYm errors go to the catch handlers, which may
          // leave a pending error in bmj.
          if (!(ex is BYA)) j(context, ex);
        }
        catch (Exception ex) 
        {
          // For example, op "list" gives "Operation list failed with the error: ...", and a null
          // op gives "Operation failed with the error: ...".
          string op=bmc.sB("_op", true);
          if (op==null) op="";
          else op+=" ";
          throw new BYv("rsb:call", "Operation "+op+"failed with the error: "+Boe.c(ex), bmd);
        }

        l();
      
        try
        {
          // These children are skipped while an error is pending, since the finally block will
          // throw it.
          if (bmj == null)
          {
            // r becomes true in Mi, so y runs when at least one item was delivered, and bly runs
            // when none was.
            if ((r)&&(y != null))
              y.fE(context);

            if ((!r) && (this.bly != null))
              this.bly.fE(context);
          }
        } catch (BYm ex) { j(context, ex); }

        // Same condition under which V(context) saves items, so the saved list is registered only
        // when it was filled.
        if (((u != null)||((x)&&(!Q)))&&(bmj == null))
          this.q(context);

        // Stores the cache key under the blw name and sets blx, so the single Mi call with bmg
        // runs the children instead of saving again.
        if (blw != null)
        {
          bmc.sP(blw, bmo);
          blx = true;
          Mi(context, bmg);
        }
      }
      finally
      {
        // Each flag was set in p right after the matching push, so an exception partway through p
        // undoes only the steps that finished.
        if (L)
          context.ng();

        if (this.C)
          context.nV();

        if (bml)
          context.nq();

        if (this.o != null)
          context.p().N(this.o);

        if (blu != null)
          context.p().N(blu);

        if (bmk)
          context.nF();

        context.box.R = this.savedAuthToken;

          if (hasHttpSettings)        
            context.m(httpSettings);          
          
        // Puts back the item that p got from context.G for the output name, undoing the rebinding
        // to bmg done in p.
        if ((P != null)&&(bmf != null))
        {
          string name = Bgn.WE(P.p(context));
          context.p().S(name, bmf);
        }

        if ((K != null)&&(bme != null))
        {
          string name = Bgn.WE(K.p(context));
          context.p().S(name, bme);
        }

        // Thrown last, so the context is restored before the error leaves this call.
        if (bmj != null)
          throw bmj;
      }
    }

    /// <summary>
    /// Receives each result item; it updates the counters before any filtering so that every item
    /// counts toward paging.
    /// </summary>
    public void Mi(BDi context, BYF item)
    {
      s++;
      r = true;
      
      // Keeps items s from (U-1)*bmi+1 to U*bmi; for example, U=3 and bmi=25 keep items 51 through
      // 75 and skip the rest.
      if ((x)&&(s <= (U-1)*bmi || s > U*bmi) )
        return;

      if (item == null)
      {
        return;
      }
      
      // While blw is set and the replay has not started, items are only saved for the cache and
      // the children are not run.
      if ((blw != null)&&(!blx ))
      {
        V(context);
      
        return;      
      }

      this.V(context, item);
    }

    protected internal void V(BDi context, BYF item)
    {
      // For example, the third item delivered sets "_index" to "3".
      bmc.sP("_index", ""+s);

      try {        
        {
          // Items are joined with "," or the evaluated sep attribute, but the first item of a run
          // gets "" and is the only one that triggers blz.
          string separator = ",";
          if (separatorAttr != null)      
            separator = separatorAttr.p(context);      

          context.mj(item);
          context.mr(item);
          if (N == false)
          {
            if (blz != null)
              blz.fE(context);
            separator="";
          }
          N = true;
          bmc.sQ("_separator", separator);

          // Runs every child still attached to the node; fP has already detached the handler,
          // empty, nonempty, first-item and finally children.
          BvD nodes = bmd.A();
          Bvo iter = nodes.V();
          while (iter.fP())
          {
            BCu child = (BCu) iter.fT();
            BiF parent = (BiF) child.u;
            if (parent != null)
            {
              parent.fE(context);
            }
          }

          if (pushResults) 
            context.my(context.nL());
  
          if ((bma != null)&&(bmm != null))
            w(item);
          
          // The item is saved for the cache after its children and the formatter have run.
          V(context);
        }                       
      }
      catch (BYo)
      {
        //Break loop moving to next result.
      }
      catch (BYm ex) {
        j(context, ex);
      }
      finally
      {
        // The finally child runs even when the children failed, and the nested finally makes sure
        // the item is still cleared.
        try
        {
          if (E != null)
            E.fE(context);
        }
        finally
        {
          item.XW("*");
          context.nV();
          context.nq();
          // The pending error is cleared before it is thrown, so a later item or run does not
          // throw it again.
          if (bmj!=null)
          {
            BYm error=bmj;
            bmj=null;
            throw error;
          }
        }
      }
    }

     //Write the result to output
    protected internal void w(BYF item)
    {
      // Formats BYF.N(item, false) for each delivered item; an IOException becomes a BYm.
      if ((bma != null)&&(bmm != null))
      {
        try
        {
          string output = bma.fd(new BDv(BYF.N(item, false)));
          if (!Bgn.I(output))
                  bmm.fT(Bok.y(output));
        }
        catch (System.IO.IOException ex)
        {
          throw new BYm("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. "+Boe.c(ex));
        }
      }
    }
    
    /// <summary>
    /// Offers the error to each catch handler in order and stops at the first one that reports
    /// handled.
    /// </summary>
    protected internal void j(BDi context, BYm error)
    {
      bool handled = false;
      try { 
        for(int index =0; index < blv.p(); index++)
        {
          Biz handler = (Biz) blv.t(index);
          handler.A(error);
          handler.fE(context);
          if ((handled = handler.l()))
            break;
        }
      }
      catch (BYm ex)
            {
        // An error thrown by a handler replaces the original error and ends the search.
        bmj = ex;
        handled = true;
      }
      // When no handler matches, or there are none, the original error becomes pending and fE or V
      // throws it after cleanup.
      if (!handled)
        bmj = error;
    }
    
    protected internal void p(BDi context)
    {
      // Saved before the authtoken attribute can overwrite context.box.R.
      this.savedAuthToken = context.box.R;
      context.F();
      context.ms(bmb);
      N = false;
      r = false;

      bmj = null;
      s = 0;
      bml = false;
      this.C = false;
      bmk = false;
      L = false;
      blx = false;
      x = false;
      bmi = -1;
      U = 1;

      hasHttpSettings = false;
      // bmh is never null here, since the constructor requires op.
      string operation = bmh.p(context);
      try {
        bmc.sQ("_op", operation);
          this.k = Bgn.S(context, bmd.cic.d, operation);
      } catch (BYm) {
        throw new BYv("rsb:call", "Unable to load the operation "+operation+".", bmd);
      }
      // When blw is set without cache or save, the cache name defaults to "feed".
      if ((blw != null)&&(this.u == null))      
        this.u = "feed";

      httpSettings.l = bmh.p(context);

      if (a != null)
      {
       httpSettings.r = a.p(context);
      }

      if (M != null)
      {
        httpSettings.q = M.p(context);
      }

      if (this.v != null)
      {
       // The token also replaces context.box.R for the rest of the run; fE restores it in its
       // finally block.
       httpSettings.f = this.v.p(context);
       context.box.R = httpSettings.f;
      }

       if (h != null)
      {
        httpSettings.J = h.p(context);
      }
      
      // Evaluated again at run time because the constructor may have skipped the literal check;
      // "basic" maps to 0, "digest" to 1, and anything else throws.
      if (n != null)
      {
        string authType = n.p(context);
        if (BAB.l(authType,"basic")) 
          httpSettings.V = 0;
        else
        if (BAB.l(authType,"digest")) 
          httpSettings.V = 1;
        else
          throw new BYv("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bmd);         
      }

      if (d != null)
      {
        httpSettings.c = d.p(context);        
      }

      if (proxyHost != null)
      {
        httpSettings.t = proxyHost.p(context);     
      }
      if (proxyPort != null)
      {
        httpSettings.o = Bgn.Z(proxyPort.p(context));
      }

      if (proxyUser != null)
      {
        httpSettings.v = proxyUser.p(context);
      }

      if (proxyPassword != null)
      {
        httpSettings.X = proxyPassword.p(context);
      }

      if (proxyAuthType != null)
      {
        string authType = proxyAuthType.p(context);
        if (BAB.l(authType,"basic")) 
          httpSettings.bkm = 0;
        else
        if (BAB.l(authType,"digest")) 
          httpSettings.bkm = 1;
        else
          throw new BYv("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bmd);         
      }

      if (proxySslType != null)
      {
        string sslType = proxySslType.p(context);
        sslType = sslType.ToLower();
        // Lower-cased prefix match: "Automatic" maps to 0, "always" to 1, "never" to 2, "tunnel"
        // to 3, and for example "none" throws.
        if (sslType.StartsWith("auto"))
          httpSettings.j = 0;
        else if (sslType.StartsWith("always"))
          httpSettings.j = 1;
        else if (sslType.StartsWith("never"))
          httpSettings.j = 2;
        else if (sslType.StartsWith("tunnel"))
          httpSettings.j = 3;
        else          
          throw new BYv("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bmd);
      }

      // hasHttpSettings tells the finally block in fE to pass httpSettings to context.m.
      context.j(httpSettings);
      hasHttpSettings = true;

      // A page value that passes Bgn.WM turns paging on; the size defaults to 10 unless a positive
      // pagesize is given.
      if (f != null)
      {
        string page = f.p(context);
        if (Bgn.WM(page))
        {
          U = Bgn.Z(page);
          if (U > 0)
          {
            bmi = 10;
            if (O != null)
            {
              string pageSizeText = O.p(context);
              int pageSize = Bgn.Z(pageSizeText);
              if (pageSize > 0)
                bmi = pageSize;
            }          
          }
          x = true;
        }
      }
      // A pagesize overrides the values above: a non-numeric or missing page becomes 1, and a size
      // of 0 or less becomes 10, so pagesize="0" alone gives U=1 and bmi=10.
      if (O != null)
      {
        string page = (f != null) ? f.p(context) : "1";
        if (Bgn.WM(page))
          U = Bgn.Z(page);
        else
          U = 1;

        string pageSizeText = O.p(context);
        int pageSize = Bgn.Z(pageSizeText);
        if (pageSize > 0)
          bmi = pageSize;
        else
          bmi = 10;            
        x = true;
      }

      if (W != null)
        bma = context.p(W.p(context));

      // L records this step so the finally block calls context.ng().
      context.N(this);
      L = true;

      bmm = context.m();

      // The output name comes from "_out" through context.l; bmg collects results, and bmc is
      // passed to bmg.fz.
      this.o = context.l(this.X);
      bmg = context.G(this.o);

      // Comma-separated prefixes; an empty list leaves bmg unchanged.
      if (ignorePrefix != null)
      {
        BvD prefixes = Bgn.oo(ignorePrefix, ",");
        if (prefixes.p() > 0)
          bmg.c(prefixes);
      }
      bmg.fC();
      bmg.fz(bmc);

      this.blu = context.l(this.S);
      this.J = context.G(this.blu);

      // Input names are lower-cased and read from last to first, so the first-listed input is
      // copied into c last; any name that is not found throws.
      if (this.Y != null)
      {
        BvD inputs = Bgn.oo(this.Y.p(context).ToLower(), null);       

        c = new BYF("rsb:call input_reference");
        for (int index = inputs.p() - 1; index >= 0; index--)
        {
          BYF input = context.F((string)inputs.t(index));
          if (input == null)
            throw new BYv("rsb:call", "Item "+Y.p(context)+" used as an input item does not exist.", bmd);
          BvD names = input.sh("*", true);
          for (int nameIndex = 0; nameIndex < names.p(); nameIndex++)
          {
            string attrName = (string)names.t(nameIndex);
            BvD values = input.sY(attrName, true);
            c.sQ(attrName, values);
          }
        }
      }

      // The evaluated out name is bound to bmg for the run, and the previous item is kept in bmf
      // so fE can rebind it.
      if (P != null)
      {
      string name = Bgn.WE(P.p(context));
      bmf = context.G(name);
      bmg.fz(bmf);
      context.p().S(name, bmg);
      }

      if (K != null) 
      {
      string name = Bgn.WE(K.p(context));
      bme = context.G(name);
      J.fz(bme);
      context.p().S(name, J);
      }
   
      if ((u != null)||(x))      
      {
        bmn = new BvD();
        string operationName = bmh.p(context);
        bmo = u + "/" + operationName;

        string query = Bgn.S(context.ny());
        // With paging only, u is null and the concatenation yields a key starting with "/".
        if (!query.Equals(""))
        {
          int queryStart = bmo.IndexOf('?');
          bmo = bmo + ((queryStart == -1) ? "?" : "&") + query;
        }
        bmo = "rsbcache://local/mem/" + Bgn.WW(bmo); 
      }

      // Each push is paired with a flag so that fE's finally block calls the matching context
      // method only when the push happened.
      if (c != null)
      {
        context.mj(c);
        C = true;
      }

      if (bmg != null)
      {
        context.mr(bmg);
        bml = true;
      }

      if (J != null)
      {
        context.mh(J);
        bmk = true;
      }
      bmg.fz(context.ny());
    }
  
    protected internal void I(BDi context)
    {
    }
    
    /// <summary>
    /// Builds a Bum from Bgn.U(bmd.cic.cjc) and the operation, with bnx from the evaluated
    /// return/diff value, and then calls N(context) on it.
    /// </summary>
    protected internal void A(BDi context)
    {
       Bum reader = new Bum(Bgn.U(bmd.cic.cjc), bmh.p(context));
       reader.X = Bum.u;
       reader.B = Bum.j;
       reader.bnx = Bgn.l(context, i.p(context));
       reader.bnz = true;

       reader.N(context);

       // Starts at index 1, so entry 0 is never delivered; each entry is copied into bmg, passed
       // to context.mm, and bmg is cleared before the next one.
       for (int index=1; index < reader.p(); index++)
       {
         bmg.sk(reader.V(index), false);
         context.mm(bmg);
         bmg.XW("*");
       }
    }
    
    /// <summary>
    /// Takes special children out of the generic child list and keeps them in fields: catch
    /// handlers are appended to blv, and the others replace any earlier child of the same type.
    /// </summary>
    public void fP(BCu node)
    {
   
      if (node.u is Biz)
      {
        bmd.S(node);
        blv.I(node.u);      
      }
      else if (node.u is Bun)
      {
        bmd.S(node);
        bly = (Bun)node.u;      
      }
      else if (node.u is BuC)
      {
        bmd.S(node);
        blz = (BuC)node.u;      
      }
      else if (node.u is BDX)
      {
        bmd.S(node);
        y = (BDX)node.u;      
      }
      else if (node.u is Buo)
      {
        // A second finally child throws before it is detached.
        if (E == null)
        {
          E = (Buo)node.u;
        }
        else
              throw new BYv("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", bmd);
        //Clear all rsb:finally in the rsb:call section
        bmd.S(node); 
      }            
      
    }
    
    /// <summary>
    /// Registers the cache key under the feed's j value in the "_feeds" item and stores the saved
    /// list under that key in context.bov; with paging only, u is null and nothing is registered.
    /// </summary>
    protected internal void q(BDi context)
    {
      if (u != null)
      {
        Bgg feed = Bgn.Wa(u);
        BYF feeds = context.G("_feeds");
        feeds.sT(feed.j, bmo);
        context.bov.S(bmo, bmn);
      }
    }
  }
  
 /// <summary>
 /// Error handler for a call, try, render or script parent: Biw.j gives it an error through A, runs
 /// it with fE, and reads the outcome through l.
 /// </summary>
 internal sealed class Biz : BiF 
  {
    private string errorFeedName = null;
    private bool handled;
    private Bug codeFilter;
    private string code;
    private BYF errorFeed;
    private BYm error;
    private BCu catchNode = null;
    
    public Biz(BCu node)
        {      
      catchNode = node;
          handled = false;
          BDC.w(catchNode.G());
      
      // The parent is checked by its w() name; any other parent throws with its R() text in the
      // message.
      if (!(catchNode.G().w().Equals("call") || catchNode.G().w().Equals("try") || catchNode.G().w().Equals("render") || catchNode.G().w().Equals("script")))
          throw new BYv("rsb:catch", "rsb:catch is not allowed as a child of "+catchNode.G().R()+".", catchNode);

          // "code" is the only accepted attribute, and its default "*" is passed to Bgn.ow as the
          // filter.
          this.codeFilter = new Bug("*", catchNode);
          Bvo attributes = catchNode.s.V(); 
          while (attributes.fP())
          {
            BCY attribute = (BCY) attributes.fT();
            string name = attribute.U();
            string value = attribute.O();
            if (name.Equals("code"))
              this.codeFilter = new Bug(value, catchNode);
            else
              throw new BYv("rsb:catch", "Unknown attribute "+name+".", catchNode);
          }
    }
    
    /// <summary>
    /// Reports whether the last fE call matched the error; A resets it before each attempt.
    /// </summary>
    public bool l()      
    {
      bool result = handled;
      return result;
    }

    
    public void fE(BDi context)
    {
      context.F();
      context.ms(catchNode.W);
      
      // Without an error given through A, the handler does nothing and handled stays false.
      if (error == null)      
        return;
      
      // The filter is evaluated once and kept in code, unless codeFilter.F() returns true, in
      // which case it is evaluated again on every call.
      if (this.codeFilter.F() || code==null)
        code = this.codeFilter.p(context);
    
      // The match is made by Bgn.ow on error.j() and the filter; for no match, handled stays false
      // and Biw.j tries the next handler.
      if (!Bgn.ow(error.j(), code))      
        return;

      handled = true;
          
      string message = error.A();
      BYF current = context.ny();
      // The error item is obtained on the first match and reused by later matches of the same
      // handler.
      if (errorFeed==null || errorFeedName==null)
      {
        errorFeedName = context.l("_error");
        errorFeed = context.G(errorFeedName);
      }
      errorFeed.sP("_description", message);
      errorFeed.sP("_message", message);
      errorFeed.sP("_code", error.j());
      errorFeed.sP("_details", error.x());
      errorFeed.fz(current);
      context.mj(errorFeed);
      // The finally block clears the error item after the children, so its values stay visible
      // only while the children run.
      try
      {
        BvD nodes = catchNode.A();
        Bvo iter = nodes.V();
        while (iter.fP())
        {
          BCu child = (BCu) iter.fT();
          BiF parent = (BiF) child.u;
          if (parent != null)
          {            
            parent.fE(context);
          }
        }
      }
      finally
      {
        context.nV();
            errorFeed.XW(null);
        errorFeed.fC();
      }
    }

    /// <summary>
    /// Biw.j calls this before every fE call, so handled always reflects the current error.
    /// </summary>
    public void A(BYm caught)
        {
      handled = false;
          error = caught;
        }
    
  }
}
