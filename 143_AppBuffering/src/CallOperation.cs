/*
 * Configures and runs one rsb:call element. The constructor turns the element's attributes into
 * expressions and rejects unknown names or incomplete combinations; each Execute evaluates them
 * through Initialize and then either emits return items, replays a cached feed, or runs the loaded
 * operation. ProcessRecord takes each record, counts it, keeps only those on the requested page,
 * and either writes it through WriteRecord, which runs the element's children and template output,
 * or gathers it in SavedFeed for caching. Errors from the operation or the children go through
 * HandleError to the registered catch handlers. One that none catches waits in PendingError and is
 * thrown after Execute's finally has run the calls guarded by Initialize's flags, restored the
 * auth token and republished the item and meta outputs.
 */
namespace App.Buffering
{
  using System;
  using System.IO;
  using System.Web;

  internal class CallOperation : ElementHandler, IOperationRunner, IStatefulElement
  {
    /// <summary>
    /// Catch handlers in the order RegisterChild met them; HandleError offers each error to them in
    /// this order and stops at the first that catches.
    /// </summary>
    protected internal ObjectList Catchers;
    protected internal Expression ReturnExpression;
    protected internal Expression PageExpression;
    protected internal Expression PageSizeExpression;
    /// <summary>
    /// Set by ProcessRecord for every record, a null one included, and cleared at each Initialize;
    /// after the operation Execute runs AlternateChild when it is true and ScriptChild when it is
    /// false.
    /// </summary>
    protected internal bool HasRun;
    protected internal DataBag InputReferences;
    protected internal Expression InputExpression;
    protected internal DataBag InputData;
    protected internal Expression MetaExpression;
    protected internal Expression HttpMethodExpression;
    protected internal ElementNode Element;
    protected internal DataBag MetaOutput;
    protected internal DataBag ItemOutput;
    protected internal DataBag OutputData;
    protected internal Expression ItemExpression;
    public Expression OperationExpression;
    protected internal Expression HeadersExpression;
    protected internal Expression PasswordExpression;
    /// <summary>
    /// Set by Initialize right after context.Ga(this); Execute's finally calls context.jt only when
    /// it is true.
    /// </summary>
    protected internal bool MustPopContext;
    /// <summary>
    /// UsesInputReferences, UsesOutputData and UsesInputData are set by Initialize right after
    /// context.GC, GI and GT, and gate jN, jR and jx in Execute's finally, so a run whose
    /// Initialize threw before a step skips the matching call.
    /// </summary>
    protected internal bool UsesInputReferences;
    protected internal bool UsesInputData;
    protected internal bool UsesOutputData;
    protected internal Expression UserExpression;
    protected internal Expression AuthTokenExpression;
    private string IgnorePrefix;
    /// <summary>
    /// Names returned by context.Gd in Initialize; unlike the flags they are not cleared at the
    /// start of a run, and Execute's finally passes any non-null one to context.o().V.
    /// </summary>
    protected internal string MetaName = null;
    protected internal string OutputName = null;
    protected internal Expression AuthTypeExpression = null;
    protected internal FinallyHandler FinallyBlock = null;
    private bool NoOutput = false;
    /// <summary>
    /// When set, ProcessRecord routes records to SaveFeed instead of WriteRecord, Initialize
    /// defaults FeedName to feed, and after the operation Execute stores CacheAddress under this
    /// name in CallParameters and writes OutputData once as a record.
    /// </summary>
    public string CacheKeyName = null;
    /// <summary>
    /// Turned on by Execute just before that final ProcessRecord call, so that call writes the
    /// record instead of saving it, and SaveFeed adds nothing more for the rest of the run.
    /// </summary>
    protected internal bool CacheWritten = false;
    protected internal ElementHandler ScriptChild = null;
    /// <summary>
    /// False until WriteRecord handles its first record in a run; that first record gets an empty
    /// separator and triggers ValueChild.
    /// </summary>
    protected internal bool SeparatorWritten = false;
    protected internal string FeedName = null;
    protected internal ValueSection ValueChild = null;
    protected internal ITemplateFormatter TemplateFormatter = null;
    protected internal Expression FormatExpression = null;
    /// <summary>
    /// True when LoadFromCache found a usable entry; the operation is then skipped and the feed is
    /// not stored again.
    /// </summary>
    protected internal bool CacheHit = false;
    /// <summary>
    /// Counts ProcessRecord calls in the current run, 1 for the first; WriteRecord exposes it as
    /// _index and paging compares it to the page bounds.
    /// </summary>
    protected internal int ExecutionCount = 0;
    protected internal AlternateHandler AlternateChild = null;
    /// <summary>
    /// Default kept by the parameterless constructor; the element constructor replaces it with
    /// Element.M, and Initialize passes it to context.GM.
    /// </summary>
    protected internal int RequestFlags = 1;
    /// <summary>
    /// Holds _op, _index and _separator, plus the cache address under CacheKeyName; Initialize
    /// passes it to OutputData.JD on every run.
    /// </summary>
    protected internal DataBag CallParameters = new DataBag("rsb:call magicattrs");
    public string MetaKey = "_meta";
    public OperationInfo OperationDefinition = null;
    protected internal string CacheSource = null;
    public string OutputKey = "_out";
    /// <summary>
    /// PageNumber and PageSize are reset to 1 and -1 each run and only changed by the page
    /// attributes; with IsPaged false ProcessRecord ignores them.
    /// </summary>
    protected internal int PageNumber = 1;
    protected internal int PageSize = -1;
    protected internal bool IsPaged = false;
    /// <summary>
    /// An error no catch handler took, or one a catch handler threw; WriteRecord throws and clears
    /// any that is set when a record finishes, and Execute throws it at the end of its finally.
    /// </summary>
    protected internal RemotingException PendingError = null;
    protected internal OutputSink OutputWriter = null;
    /// <summary>
    /// Feed gathered for caching: index 0 holds a meta bag added on the first save of a run, later
    /// entries one bag per record. LoadFromCache reads a cached list in the same layout.
    /// </summary>
    protected internal ObjectList SavedFeed = null;
    /// <summary>
    /// Cache key built in Initialize from FeedName, the operation and a query value; see the worked
    /// example there.
    /// </summary>
    protected internal string CacheAddress = null;
    /// <summary>
    /// Value of context.bkh.o captured at the start of Initialize and put back in Execute's
    /// finally.
    /// </summary>
    private string SavedAuthToken = null;
    /// <summary>
    /// One instance reused across runs; Initialize only overwrites the fields whose attributes are
    /// present and hands it to context.d, and Execute's finally passes it to context.W.
    /// </summary>
    private HttpOptions HttpSettings = new HttpOptions();
    private bool UsesHttpSettings = false;
    private Expression SeparatorExpression = null;
    private Expression ProxyHostExpression = null;
    private Expression ProxyPortExpression = null;
    private Expression ProxyUserExpression = null;
    private Expression ProxyPasswordExpression = null;
    private Expression ProxyAuthTypeExpression = null;
    private Expression ProxySslTypeExpression = null;

    public CallOperation()
    {
    }

    /// <summary>
    /// Reads every attribute of the element into an expression or setting, throwing RsbException
    /// for an unknown name, then checks which attributes must appear together. Expressions are only
    /// built here and evaluated by Initialize on each run; a repeated attribute replaces the
    /// earlier expression.
    /// </summary>
    public CallOperation(ElementNode element)
    {
      this.HasRun = false;
      this.Element = element;
      this.RequestFlags = this.Element.M;
      this.Catchers = new ObjectList();
      // Default meta item name, replaced by a meta attribute; because of this default the meta
      // output is set up on every run.
      this.MetaExpression = new Expression("_meta", this.Element);
      KeyEnumerator attributes = element.cfe.e();
      while (attributes.cH())
      {
        AttributeNode attribute = (AttributeNode)attributes.cm();
        string name = attribute.cB();
        string value = attribute.cZ();
        // Attributes whose value makes ValueUtils.g return true are skipped before the name is
        // looked at, so they set nothing and never reach the unknown-keyword error.
        if (ValueUtils.g(value))
        {
          continue;
        }
        // Matched on the lowercased prefix, so op, operation and OP all land here, and this test
        // runs before every other name test.
        if (name.ToLower().StartsWith("op"))
        {
          this.OperationExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "in") || StringComparer.a(name, "input"))
        {
          this.InputExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "out") || StringComparer.a(name, "output"))
        {
          this.ItemExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "meta"))
        {
          this.MetaExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "return") || StringComparer.a(name, "diff"))
        {
          this.ReturnExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "format"))
        {
          this.FormatExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "cache") || StringComparer.a(name, "save"))
        {
          // The value must come back from ValueUtils.tb non-null with neither its E nor its x flag
          // set; only its beu part is kept as FeedName, and SaveFeedCache passes FeedName through
          // ValueUtils.tb again.
          AttributeInfo info = ValueUtils.tb(value);
          if (info == null || info.E || info.x)
          {
            throw new RsbException("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, this.Element);
          }
          this.FeedName = info.beu;
        }
        else if (StringComparer.a(name, "page"))
        {
          this.PageExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "ignoreprefix"))
        {
          this.IgnorePrefix = value;
        }
        else if (StringComparer.a(name, "user"))
        {
          this.UserExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "authtoken"))
        {
          this.AuthTokenExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "httpMethod"))
        {
          this.HttpMethodExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "password"))
        {
          this.PasswordExpression = new Expression(value, this.Element);
        }
        else if (name.StartsWith("sep"))
        {
          this.SeparatorExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "http_headers"))
        {
          this.HeadersExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "authtype"))
        {
          this.AuthTypeExpression = new Expression(value, this.Element);
          // A value for which AuthTypeExpression.C() is false must already be basic or digest
          // here; otherwise the check waits until Initialize evaluates the expression.
          if (!this.AuthTypeExpression.C() && !StringComparer.a(value, "basic") && !StringComparer.a(value, "digest"))
          {
            throw new RsbException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.Element);
          }
        }
        else if (StringComparer.a(name, "pagesize"))
        {
          this.PageSizeExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "item"))
        {
          // Only in or out attributes read before item are caught here; an in, input, out or
          // output attribute after item simply replaces the expression item set.
          if (this.InputExpression != null || this.ItemExpression != null)
          {
            throw new RsbException("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", this.Element);
          }
          this.InputExpression = new Expression(value, this.Element);
          this.ItemExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "proxyHost"))
        {
          this.ProxyHostExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "proxyPort"))
        {
          this.ProxyPortExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "proxyuser"))
        {
          this.ProxyUserExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "proxyPassword"))
        {
          this.ProxyPasswordExpression = new Expression(value, this.Element);
        }
        else if (StringComparer.a(name, "proxyAuthType"))
        {
          this.ProxyAuthTypeExpression = new Expression(value, this.Element);
          if (!this.ProxyAuthTypeExpression.C() && !StringComparer.a(value, "basic") && !StringComparer.a(value, "digest"))
          {
            throw new RsbException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.Element);
          }
        }
        else if (StringComparer.a(name, "proxySSLType"))
        {
          this.ProxySslTypeExpression = new Expression(value, this.Element);
          // Lowercased and tested by prefix, so Automatic, ALWAYS or tunnel-mode pass; Initialize
          // applies the same prefixes to map the evaluated value to a number.
          value = value.ToLower();
          if (!this.ProxySslTypeExpression.C() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel"))
          {
            throw new RsbException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.Element);
          }
        }
        else
        {
          throw new RsbException("rsb:call", "Unknown keyword parameter " + name + ".", this.Element);
        }
      }
      // OperationDefinition is still null here, since only Initialize assigns it, so in effect an
      // op attribute is required.
      if (this.OperationDefinition == null && this.OperationExpression == null)
      {
        throw new RsbException("rsb:call", "The parameter op must be specified.", this.Element);
      }
      // Checked after the loop, so the order of httpMethod and in, input or item among the
      // attributes does not matter.
      if (this.HttpMethodExpression != null && this.InputExpression == null)
      {
        throw new RsbException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", this.Element);
      }
      // user, password and authtype must appear all together or not at all: with user and password
      // but no authtype, noAuth and fullAuth are both false and the element is rejected.
      bool noAuth = this.UserExpression == null && this.PasswordExpression == null && this.AuthTypeExpression == null;
      bool fullAuth = this.UserExpression != null && this.PasswordExpression != null && this.AuthTypeExpression != null;
      if (!noAuth && !fullAuth)
      {
        throw new RsbException("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", this.Element);
      }
      // The same all-or-none rule, applied to proxyuser, proxyPassword and proxyAuthType.
      bool noProxyAuth = this.ProxyUserExpression == null && this.ProxyPasswordExpression == null && this.ProxyAuthTypeExpression == null;
      bool fullProxyAuth = this.ProxyUserExpression != null && this.ProxyPasswordExpression != null && this.ProxyAuthTypeExpression != null;
      if (!noProxyAuth && !fullProxyAuth)
      {
        throw new RsbException("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", this.Element);
      }
    }

    /// <summary>
    /// Adds the current record to SavedFeed when the feed is to be cached, creating the meta entry
    /// at index 0 on the first call of a run.
    /// </summary>
    protected internal void SaveFeed(RequestContext context)
    {
      DataBag data;
      // && binds tighter than ||, so the save is skipped once CacheWritten is true, and otherwise
      // only when there is no FeedName and the run is unpaged or served from cache. Example:
      // FeedName null, IsPaged true, CacheHit false gives skip false, so a paged miss still
      // collects its records.
      bool skip = this.FeedName == null && (!this.IsPaged || this.CacheHit) || this.CacheWritten;
      if (!skip)
      {
        // Initialize gives SavedFeed a new list whenever FeedName is set or paging is on, which
        // covers every case that reaches here, so the first save of a run finds it empty and fills
        // index 0 from context.jU().
        if (this.SavedFeed.k() == 0)
        {
          data = new DataBag("rsb:call saved feed - meta");
          data.vl(context.jU(), false);
          this.SavedFeed.W(0, data);
        }
        // An exception while building or adding the record bag is ignored, so that record is left
        // out of the feed and the run continues.
        try
        {
          data = new DataBag("rsb:call saved_feed");
          data.vl(context.jj(), false);
          this.SavedFeed.Add(data);
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// When true, WriteRecord calls context.Gk(context.jj()) after the children of each record.
    /// </summary>
    public void SetNoOutput(bool value)
    {
      this.NoOutput = value;
    }

    /// <summary>
    /// Runs once per Execute before the operation, giving the formatter's Gq the context's jU bag
    /// with an operation attribute holding the evaluated op; nothing happens without both a
    /// formatter and an output writer.
    /// </summary>
    protected internal void WriteFormatted(RequestContext context)
    {
      DataBag meta;
      string text;
      if (this.TemplateFormatter != null && this.OutputWriter != null)
      {
        meta = context.jU();
        meta.vq("operation", this.CallParameters.vw("_op", true));
        try
        {
          text = this.TemplateFormatter.Gq(new TemplateStream(context.jU()), null);
          if (!ValueUtils.g(text))
          {
            this.OutputWriter.JY(ByteArrayHelper.e(text));
          }
        }
        catch (IOException ex)
        {
          throw new RemotingException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + ConnectionException.V(ex));
        }
        finally
        {
          // Cleared in finally so the operation attribute does not stay on the bag after this
          // call, whether Gq succeeded or not.
          meta.vq("operation", (ObjectList)null);
        }
      }
    }

    /// <summary>
    /// Runs once per Execute after the operation and its error handling, writing whatever the
    /// formatter's SP returns; only an IOException is turned into a RemotingException.
    /// </summary>
    protected internal void WriteFeedFormatted()
    {
      string text;
      if (this.TemplateFormatter != null && this.OutputWriter != null)
      {
        try
        {
          text = this.TemplateFormatter.SP();
          if (!ValueUtils.g(text))
          {
            this.OutputWriter.JY(ByteArrayHelper.e(text));
          }
        }
        catch (IOException)
        {
          throw new RemotingException("rsb:call", "Unable to write feed formatter output to template stream.");
        }
      }
    }

    public virtual void Execute(RequestContext context)
    {
      string operationName, itemName;
      try
      {
        // Initialize sits inside the try, so the finally below still runs if it throws; the flags
        // it clears first keep that finally from acting on steps it never reached.
        this.Initialize(context);
        this.WriteFormatted(context);
        try
        {
          // A return or diff attribute replaces the operation call entirely, with EmitReturnItems
          // supplying the items.
          if (this.ReturnExpression != null)
          {
            this.EmitReturnItems(context);
          }
          else
          {
            // A paged run first tries the cache at CacheAddress; the operation runs only on a
            // miss.
            if (this.IsPaged)
            {
              this.LoadFromCache(context);
            }
            if (!this.CacheHit)
            {
              this.OperationDefinition.vi(context, false);
            }
          }
        }
        catch (BreakSignal)
        {
        }
        catch (RemotingException ex)
        {
          if (!(ex is BreakSignal))
          {
            this.HandleError(context, ex);
          }
        }
        catch (Exception ex)
        {
          // Example: with _op set to orders the message reads Operation orders failed with the
          // error: ...; with no _op it reads Operation failed with the error: .... This exception
          // leaves Execute after the finally without passing through the catch handlers.
          operationName = this.CallParameters.vw("_op", true);
          if (operationName == null)
          {
            operationName = "";
          }
          else
          {
            operationName += " ";
          }
          throw new RsbException("rsb:call", "Operation " + operationName + "failed with the error: " + ConnectionException.V(ex), this.Element);
        }
        // Runs even when HandleError left a PendingError, because it sits outside the inner try.
        this.WriteFeedFormatted();
        try
        {
          // Child sections run only without a pending error: AlternateChild when at least one
          // record reached ProcessRecord, ScriptChild when none did. A RemotingException from
          // either goes through HandleError like an operation error.
          if (this.PendingError == null)
          {
            if (this.HasRun && this.AlternateChild != null)
            {
              this.AlternateChild.Execute(context);
            }
            if (!this.HasRun && this.ScriptChild != null)
            {
              this.ScriptChild.Execute(context);
            }
          }
        }
        catch (RemotingException ex)
        {
          this.HandleError(context, ex);
        }
        // The feed is stored only for a named feed or a paged cache miss, and only with no error
        // pending; for a paged run without FeedName SaveFeedCache does nothing.
        if ((this.FeedName != null || (this.IsPaged && !this.CacheHit)) && this.PendingError == null)
        {
          this.SaveFeedCache(context);
        }
        // With CacheKeyName set, records were gathered rather than written; now the cache address
        // becomes a parameter and, with CacheWritten set, ProcessRecord sends OutputData itself to
        // WriteRecord if it falls in the page, counting it as one more record.
        if (this.CacheKeyName != null)
        {
          this.CallParameters.vn(this.CacheKeyName, this.CacheAddress);
          this.CacheWritten = true;
          this.ProcessRecord(context, this.OutputData);
        }
      }
      finally
      {
        // The guarded calls below depend on flags and names Initialize set, and they run whether
        // the run succeeded or threw.
        if (this.MustPopContext)
        {
          context.jt();
        }
        if (this.UsesInputReferences)
        {
          context.jN();
        }
        if (this.UsesOutputData)
        {
          context.jR();
        }
        if (this.OutputName != null)
        {
          context.o().V(this.OutputName);
        }
        if (this.MetaName != null)
        {
          context.o().V(this.MetaName);
        }
        if (this.UsesInputData)
        {
          context.jx();
        }
        // Restored unconditionally, even when no authtoken attribute changed it, using the value
        // Initialize captured first.
        context.bkh.o = this.SavedAuthToken;
        if (this.UsesHttpSettings)
        {
          context.W(this.HttpSettings);
        }
        // Initialize gave the item and meta names OutputData and InputData through context.o().e
        // for the duration of the call; here the same names are given ItemOutput and MetaOutput
        // again.
        if (this.ItemExpression != null && this.ItemOutput != null)
        {
          itemName = ValueUtils.tq(this.ItemExpression.k(context));
          context.o().e(itemName, this.ItemOutput);
        }
        if (this.MetaExpression != null && this.MetaOutput != null)
        {
          itemName = ValueUtils.tq(this.MetaExpression.k(context));
          context.o().e(itemName, this.MetaOutput);
        }
        // Thrown last so every restoring step above has run; if another exception is already
        // leaving the try, this one takes its place.
        if (this.PendingError != null)
        {
          throw this.PendingError;
        }
      }
    }

    /// <summary>
    /// Called for each record; counts it, marks the run as having produced records, and acts on it
    /// only when it falls in the requested page.
    /// </summary>
    public void ProcessRecord(RequestContext context, DataBag record)
    {
      this.ExecutionCount++;
      this.HasRun = true;
      // Example: PageNumber 2 and PageSize 10 let counts 11 to 20 through, since the count must
      // exceed (2-1)*10 = 10 and not exceed 2*10 = 20. An unpaged run passes every record.
      bool inPage = !this.IsPaged || this.ExecutionCount > (this.PageNumber - 1) * this.PageSize && !(this.ExecutionCount > this.PageNumber * this.PageSize);
      if (inPage)
      {
        // A null record still counts toward paging and HasRun but is neither written nor saved.
        if (record == null)
        {
          return;
        }
        // While a CacheKeyName run has not yet written its cache entry, records only go into
        // SavedFeed; otherwise they are written, and WriteRecord saves them as well.
        if (this.CacheKeyName == null || this.CacheWritten)
        {
          this.WriteRecord(context, record);
        }
        else
        {
          this.SaveFeed(context);
        }
      }
    }

    /// <summary>
    /// Writes one record: exposes it to the context, runs the element's child handlers, emits
    /// template output and saves it to the feed; catch handling and the finally block apply per
    /// record.
    /// </summary>
    protected internal void WriteRecord(RequestContext context, DataBag record)
    {
      // string.Concat of the int gives its decimal text, e.g. 11 for the eleventh record.
      this.CallParameters.vn("_index", string.Concat(this.ExecutionCount));
      string separator;
      ObjectList children;
      KeyEnumerator enumerator;
      ElementNode child;
      ElementHandler handler;
      RemotingException pending;
      try
      {
        try
        {
          // Example with the default comma and three records: the first gets an empty _separator
          // and the next two a comma, so output built from it has no leading separator. ValueChild
          // runs only before the first.
          separator = ",";
          if (this.SeparatorExpression != null)
          {
            separator = this.SeparatorExpression.k(context);
          }
          context.GC(record);
          context.GI(record);
          if (!this.SeparatorWritten)
          {
            if (this.ValueChild != null)
            {
              this.ValueChild.Execute(context);
            }
            separator = "";
          }
          this.SeparatorWritten = true;
          this.CallParameters.vq("_separator", separator);
          // Every child element with a handler runs, in element order; children without one are
          // skipped.
          children = this.Element.j();
          enumerator = children.e();
          while (enumerator.cH())
          {
            child = (ElementNode)enumerator.cm();
            handler = (ElementHandler)child.cfl;
            if (handler != null)
            {
              handler.Execute(context);
            }
          }
          if (this.NoOutput)
          {
            context.Gk(context.jj());
          }
          if (this.TemplateFormatter != null && this.OutputWriter != null)
          {
            this.WriteTemplate(record);
          }
          // Each written record is also added to SavedFeed, under the same skip rule SaveFeed
          // applies everywhere.
          this.SaveFeed(context);
        }
        catch (ExitLoopSignal)
        {
        }
        catch (RemotingException ex)
        {
          // An ExitLoopSignal ends this record quietly, skipping the remaining children and the
          // save; a RemotingException goes to the catch handlers.
          this.HandleError(context, ex);
        }
      }
      finally
      {
        try
        {
          // FinallyBlock runs after every record, even when a child threw; the inner finally then
          // does its cleanup even if FinallyBlock itself throws.
          if (this.FinallyBlock != null)
          {
            this.FinallyBlock.Execute(context);
          }
        }
        finally
        {
          // jN and jR here follow the GC and GI calls made on the record above, the same pairing
          // Execute's finally uses for Initialize's GC and GI.
          record.JA("*");
          context.jN();
          context.jR();
          // Cleared before throwing so Execute's closing check does not see the same error; it
          // leaves this method only after the per-record cleanup.
          if (this.PendingError != null)
          {
            pending = this.PendingError;
            this.PendingError = null;
            throw pending;
          }
        }
      }
    }

    /// <summary>
    /// Runs the formatter's SZ on the record as passed through DataBag.d with false and writes any
    /// returned text to the output writer; an IOException becomes a RemotingException.
    /// </summary>
    protected internal void WriteTemplate(DataBag record)
    {
      string text;
      if (this.TemplateFormatter != null && this.OutputWriter != null)
      {
        try
        {
          text = this.TemplateFormatter.SZ(new TemplateStream(DataBag.d(record, false)));
          if (!ValueUtils.g(text))
          {
            this.OutputWriter.JY(ByteArrayHelper.e(text));
          }
        }
        catch (IOException ex)
        {
          throw new RemotingException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + ConnectionException.V(ex));
        }
      }
    }

    /// <summary>
    /// Offers the error to each catch block in order, and the first that matches stops the search.
    /// An error thrown inside a catch block becomes the pending error. If no block catches, the
    /// original error is kept pending.
    /// </summary>
    protected internal void HandleError(RequestContext context, RemotingException error)
    {
      bool caught = false;
      CatchHandler catcher;
      try
      {
        for (int index = 0; index < this.Catchers.k(); index++)
        {
          catcher = (CatchHandler)this.Catchers.o(index);
          // SetError also clears the handler's caught flag, so IsCaught reflects only this error
          // and not an earlier one.
          catcher.SetError(error);
          catcher.Execute(context);
          caught = catcher.IsCaught();
          if (caught)
          {
            break;
          }
        }
      }
      catch (RemotingException ex)
      {
        // An error thrown by a catch block stops the search at once; later handlers are not tried.
        this.PendingError = ex;
        caught = true;
      }
      if (!caught)
      {
        this.PendingError = error;
      }
    }

    /// <summary>
    /// Prepares one run: resets per-run state, loads the operation, builds the HTTP settings, works
    /// out paging, binds output, meta and input items in the context and computes the cache
    /// address. Steps that Execute's finally must match set their flags only after their context
    /// call.
    /// </summary>
    protected internal void Initialize(RequestContext context)
    {
      // Captured before anything else in the run, so Execute's finally puts back the token seen at
      // the start of this run.
      this.SavedAuthToken = context.bkh.o;
      context.N();
      context.GM(this.RequestFlags);
      // Flags and counters are cleared before the first expression is evaluated; OutputName,
      // MetaName, ItemOutput and MetaOutput are not cleared here.
      this.SeparatorWritten = false;
      this.HasRun = false;
      this.PendingError = null;
      this.ExecutionCount = 0;
      this.CacheHit = false;
      this.UsesHttpSettings = false;
      this.UsesOutputData = false;
      this.UsesInputReferences = false;
      this.UsesInputData = false;
      this.MustPopContext = false;
      this.CacheWritten = false;
      this.IsPaged = false;
      this.PageSize = -1;
      this.PageNumber = 1;
      // Evaluated outside the try, so an error in the expression itself is not rewrapped as an
      // unable-to-load error.
      string operation = this.OperationExpression.k(context);
      try
      {
        this.CallParameters.vq("_op", operation);
        // Execute later calls vi on this definition; a RemotingException while loading becomes an
        // RsbException that names the operation.
        this.OperationDefinition = ValueUtils.e(context, this.Element.cfm.cgp, operation);
      }
      catch (RemotingException)
      {
        throw new RsbException("rsb:call", "Unable to load the operation " + operation + ".", this.Element);
      }
      string scheme, sslType, page, sizeText;
      int size;
      ObjectList prefixes, inputNames;
      DataBag input;
      ObjectList attributeNames;
      string attributeName;
      ObjectList values;
      string itemName, query;
      int position;
      // A cache key name needs a feed, so the name feed is used when none was given; FeedName then
      // stays set on this instance for later runs.
      if (this.CacheKeyName != null && this.FeedName == null)
      {
        this.FeedName = "feed";
      }
      // The operation expression is evaluated a second time for the HTTP settings.
      this.HttpSettings.W = this.OperationExpression.k(context);
      if (this.UserExpression != null)
      {
        this.HttpSettings.r = this.UserExpression.k(context);
      }
      if (this.PasswordExpression != null)
      {
        this.HttpSettings.e = this.PasswordExpression.k(context);
      }
      if (this.AuthTokenExpression != null)
      {
        this.HttpSettings.s = this.AuthTokenExpression.k(context);
        context.bkh.o = this.HttpSettings.s;
      }
      if (this.HttpMethodExpression != null)
      {
        this.HttpSettings.D = this.HttpMethodExpression.k(context);
      }
      // basic maps to 0 and digest to 1, compared through StringComparer.a; the proxy scheme below
      // uses the same numbers, and any other evaluated value throws.
      if (this.AuthTypeExpression != null)
      {
        scheme = this.AuthTypeExpression.k(context);
        if (StringComparer.a(scheme, "basic"))
        {
          this.HttpSettings.x = 0;
        }
        else if (StringComparer.a(scheme, "digest"))
        {
          this.HttpSettings.x = 1;
        }
        else
        {
          throw new RsbException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.Element);
        }
      }
      if (this.HeadersExpression != null)
      {
        this.HttpSettings.v = this.HeadersExpression.k(context);
      }
      if (this.ProxyHostExpression != null)
      {
        this.HttpSettings.b = this.ProxyHostExpression.k(context);
      }
      if (this.ProxyPortExpression != null)
      {
        this.HttpSettings.C = ValueUtils.M(this.ProxyPortExpression.k(context));
      }
      if (this.ProxyUserExpression != null)
      {
        this.HttpSettings.N = this.ProxyUserExpression.k(context);
      }
      if (this.ProxyPasswordExpression != null)
      {
        this.HttpSettings.bfe = this.ProxyPasswordExpression.k(context);
      }
      if (this.ProxyAuthTypeExpression != null)
      {
        scheme = this.ProxyAuthTypeExpression.k(context);
        if (StringComparer.a(scheme, "basic"))
        {
          this.HttpSettings.I = 0;
        }
        else if (StringComparer.a(scheme, "digest"))
        {
          this.HttpSettings.I = 1;
        }
        else
        {
          throw new RsbException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.Element);
        }
      }
      // Lowercased and matched by prefix: auto to 0, always to 1, never to 2, tunnel to 3.
      // Example: Automatic becomes automatic and maps to 0.
      if (this.ProxySslTypeExpression != null)
      {
        sslType = this.ProxySslTypeExpression.k(context);
        sslType = sslType.ToLower();
        if (sslType.StartsWith("auto"))
        {
          this.HttpSettings.E = 0;
        }
        else if (sslType.StartsWith("always"))
        {
          this.HttpSettings.E = 1;
        }
        else if (sslType.StartsWith("never"))
        {
          this.HttpSettings.E = 2;
        }
        else if (sslType.StartsWith("tunnel"))
        {
          this.HttpSettings.E = 3;
        }
        else
        {
          throw new RsbException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.Element);
        }
      }
      // UsesHttpSettings is set only after context.d, so Execute's finally passes the settings to
      // context.W only when this step was reached.
      context.d(this.HttpSettings);
      this.UsesHttpSettings = true;
      // With a page value that passes ValueUtils.tn, paging is on even if the page number is not
      // above zero; PageSize becomes 10 unless pagesize gives a size above zero, and stays -1 for
      // a page number that is not positive unless the pagesize block below sets it.
      if (this.PageExpression != null)
      {
        page = this.PageExpression.k(context);
        if (ValueUtils.tn(page))
        {
          this.PageNumber = ValueUtils.M(page);
          if (this.PageNumber > 0)
          {
            this.PageSize = 10;
            if (this.PageSizeExpression != null)
            {
              sizeText = this.PageSizeExpression.k(context);
              size = ValueUtils.M(sizeText);
              if (size > 0)
              {
                this.PageSize = size;
              }
            }
          }
          this.IsPaged = true;
        }
      }
      // A pagesize attribute alone also turns paging on, using 1 as the page text when there is no
      // page attribute and page 1 when the page value fails ValueUtils.tn, and size 10 when the
      // size is not above zero. This block runs after the one above and sets PageNumber and
      // PageSize again.
      if (this.PageSizeExpression != null)
      {
        page = this.PageExpression != null ? this.PageExpression.k(context) : "1";
        if (ValueUtils.tn(page))
        {
          this.PageNumber = ValueUtils.M(page);
        }
        else
        {
          this.PageNumber = 1;
        }
        sizeText = this.PageSizeExpression.k(context);
        size = ValueUtils.M(sizeText);
        if (size > 0)
        {
          this.PageSize = size;
        }
        else
        {
          this.PageSize = 10;
        }
        this.IsPaged = true;
      }
      // FormatExpression only comes from the constructor, so without a format attribute
      // TemplateFormatter stays null and no template output is written.
      if (this.FormatExpression != null)
      {
        this.TemplateFormatter = context.C(this.FormatExpression.k(context));
      }
      // MustPopContext is set straight after context.Ga(this) so Execute's finally calls
      // context.jt only when this call happened.
      context.Ga(this);
      this.MustPopContext = true;
      this.OutputWriter = context.y();
      this.OutputName = context.Gd(this.OutputKey);
      this.OutputData = context.I(this.OutputName);
      // The ignoreprefix text goes through ValueUtils.id with a comma, and the result reaches
      // OutputData.a only when it holds at least one entry.
      if (this.IgnorePrefix != null)
      {
        prefixes = ValueUtils.id(this.IgnorePrefix, ",");
        if (prefixes.k() > 0)
        {
          this.OutputData.a(prefixes);
        }
      }
      // The call parameters, with _op, _index, _separator and any cache key, are passed to
      // OutputData after JO on every run.
      this.OutputData.JO();
      this.OutputData.JD(this.CallParameters);
      this.MetaName = context.Gd(this.MetaKey);
      this.InputData = context.I(this.MetaName);
      // The input value is lowercased and its items are visited from last to first; each item's
      // attributes from vP("*") are added to InputReferences with vq. A name with no item throws,
      // quoting the whole input value.
      if (this.InputExpression != null)
      {
        inputNames = ValueUtils.id(this.InputExpression.k(context).ToLower(), null);
        this.InputReferences = new DataBag("rsb:call input_reference");
        for (int index = inputNames.k() - 1; index >= 0; index--)
        {
          input = context.M((string)inputNames.o(index));
          if (input == null)
          {
            throw new RsbException("rsb:call", "Item " + this.InputExpression.k(context) + " used as an input item does not exist.", this.Element);
          }
          attributeNames = input.vP("*", true);
          for (int attributeIndex = 0; attributeIndex < attributeNames.k(); attributeIndex++)
          {
            attributeName = (string)attributeNames.o(attributeIndex);
            values = input.vY(attributeName, true);
            this.InputReferences.vq(attributeName, values);
          }
        }
      }
      // During the call the item name is given OutputData via context.o().e; ItemOutput, from
      // context.I(itemName), is passed to OutputData.JD and given the name back in Execute's
      // finally.
      if (this.ItemExpression != null)
      {
        itemName = ValueUtils.tq(this.ItemExpression.k(context));
        this.ItemOutput = context.I(itemName);
        this.OutputData.JD(this.ItemOutput);
        context.o().e(itemName, this.OutputData);
      }
      // Same pattern for meta: InputData stands under the meta name during the call and MetaOutput
      // takes it back in Execute's finally.
      if (this.MetaExpression != null)
      {
        itemName = ValueUtils.tq(this.MetaExpression.k(context));
        this.MetaOutput = context.I(itemName);
        this.InputData.JD(this.MetaOutput);
        context.o().e(itemName, this.InputData);
      }
      // Example: FeedName feed, op list and a query value of a=1 give feed/list?a=1, while op
      // list?x=2 gives feed/list?x=2&a=1, before the result goes through ValueUtils.L and gets the
      // fixed prefix. With FeedName null on a paged run, concatenation treats null as empty,
      // giving /list.
      if (this.FeedName != null || this.IsPaged)
      {
        this.SavedFeed = new ObjectList();
        this.CacheAddress = this.FeedName + "/" + this.OperationExpression.k(context);
        query = ValueUtils.I(context.I());
        if (!query.Equals(""))
        {
          position = this.CacheAddress.IndexOf('?');
          this.CacheAddress = this.CacheAddress + (position == -1 ? "?" : "&") + query;
        }
        this.CacheAddress = "rsbcache://local/mem/" + ValueUtils.L(this.CacheAddress);
      }
      // Each flag is set right after its context call, for Execute's finally to match.
      if (this.InputReferences != null)
      {
        context.GC(this.InputReferences);
        this.UsesInputReferences = true;
      }
      if (this.OutputData != null)
      {
        context.GI(this.OutputData);
        this.UsesOutputData = true;
      }
      if (this.InputData != null)
      {
        context.GT(this.InputData);
        this.UsesInputData = true;
      }
      this.OutputData.JD(context.I());
    }

    /// <summary>
    /// Replays a cached feed for a paged run from the ASP.NET cache of the current request; without
    /// an HttpContext nothing happens, CacheHit stays false and Execute runs the operation.
    /// </summary>
    protected internal void LoadFromCache(RequestContext context)
    {
      ObjectList cached;
      DataBag meta, cachedMeta;
      DataBag item;
      if (HttpContext.Current != null)
      {
        cached = (ObjectList)HttpContext.Current.Cache.Get(this.CacheAddress);
        // A hit needs more than one entry: index 0 is the meta bag and at least one record must
        // follow, the layout SaveFeed builds.
        if (cached != null && cached.k() > 1)
        {
          this.CacheHit = true;
          try
          {
            meta = new DataBag();
            // The cached meta bag is passed through JD into a new bag that goes to context.GT;
            // context.jx in the finally follows it even if a record throws.
            cachedMeta = (DataBag)cached.o(0);
            meta.JD(cachedMeta);
            context.GT(meta);
            for (int index = 1; index < cached.k(); index++)
            {
              item = (DataBag)cached.o(index);
              // Each cached record goes to OutputData.JS() at position 0 just around context.GN,
              // with y(0) called in a finally right after, even when GN throws.
              this.OutputData.JS().d(item, 0);
              try
              {
                context.GN(this.OutputData);
              }
              finally
              {
                this.OutputData.JS().y(0);
              }
            }
          }
          finally
          {
            context.jx();
          }
        }
      }
    }

    protected internal void EmitReturnItems(RequestContext context)
    {
      ItemBatch batch = new ItemBatch(ValueUtils.U(this.Element.cfm.cgo), this.OperationExpression.k(context));
      batch.p = ItemBatch.D;
      batch.T = ItemBatch.U;
      batch.I = ValueUtils.iX(context, this.ReturnExpression.k(context));
      batch.G = true;
      batch.JR(context);
      // Index 0 of the batch is skipped; each later item is put into OutputData with vl, passed to
      // context.GN, and OutputData gets JA("*") before the next one.
      for (int index = 1; index < batch.Ju(); index++)
      {
        this.OutputData.vl(batch.JZ(index), false);
        context.GN(this.OutputData);
        this.OutputData.JA("*");
      }
    }

    /// <summary>
    /// Sorts a child section by its handler type; children with any other handler type are not
    /// touched.
    /// </summary>
    public void RegisterChild(ElementNode child)
    {
      if (child.cfl is CatchHandler)
      {
        this.Element.r(child);
        // Catch handlers accumulate in order; a later ProcessBlock, ValueSection or
        // AlternateHandler replaces an earlier one.
        this.Catchers.I(child.cfl);
      }
      else if (child.cfl is ProcessBlock)
      {
        this.Element.r(child);
        this.ScriptChild = (ProcessBlock)child.cfl;
      }
      else if (child.cfl is ValueSection)
      {
        this.Element.r(child);
        this.ValueChild = (ValueSection)child.cfl;
      }
      else if (child.cfl is AlternateHandler)
      {
        this.Element.r(child);
        this.AlternateChild = (AlternateHandler)child.cfl;
      }
      else if (child.cfl is FinallyHandler)
      {
        // Only one FinallyHandler is accepted; a second one throws.
        if (this.FinallyBlock == null)
        {
          this.FinallyBlock = (FinallyHandler)child.cfl;
        }
        else
        {
          throw new RsbException("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.Element);
        }
        this.Element.r(child);
      }
    }

    /// <summary>
    /// Only a named feed is stored: the N part from ValueUtils.tb(FeedName) gets CacheAddress in
    /// the _feeds item via vE, and SavedFeed is handed to context.H.e under CacheAddress. A paged
    /// run without FeedName stores nothing here.
    /// </summary>
    protected internal void SaveFeedCache(RequestContext context)
    {
      AttributeInfo info;
      DataBag feeds;
      if (this.FeedName != null)
      {
        info = ValueUtils.tb(this.FeedName);
        feeds = context.I("_feeds");
        feeds.vE(info.N, this.CacheAddress);
        context.H.e(this.CacheAddress, this.SavedFeed);
      }
    }
  }
}
