/*
 * Runs one rsb:call element. The constructor turns the element's attributes into SMS expressions
 * and checks how they combine; Execute then evaluates them against a ScriptContext. Execute first
 * calls InitializeCall, which builds the call options, paging, output, meta and input nodes and
 * pushes them onto the context. It then runs the operation, whose rows come back through
 * ProcessRow and RenderRows, where the child directives, the separator, the formatter and the feed
 * cache are applied to each row. Errors go through HandleError to the catch handlers collected by
 * AddChild, and an error nobody catches is kept in PendingError and thrown only after Execute's
 * finally block has popped what was pushed and restored the saved auth token.
 */
using System;
using System.IO;

namespace DataAccess {
/// This class implements the "rsb:call" RSB Standard Element tag
internal class RsbCallProcessor:Directive, IChildCollector, IRsbScriptPart
{
  /// <summary>
  /// Catch handlers in the order AddChild received them; HandleError tries them in this order and
  /// stops at the first one that reports a catch.
  /// </summary>
  protected internal ResultCollection CatchHandlers;
  protected internal AttributeItem InputReference;
  protected internal AttributeItem MetaReference;
  protected internal EvalContext Element;
  protected internal AttributeItem MetaOutputNode;
  protected internal AttributeItem OutputItemNode;
  protected internal AttributeItem OutputNode;
  /// <summary>
  /// Run after the operation only when no row reached ProcessRow; ScriptBlock covers the case where
  /// rows did.
  /// </summary>
  protected internal Directive TryBlock=null;

  protected internal SMS RowsExpression,PageExpression,PageSizeExpression,InputExpression,OutputExpression;
  public SMS OperationExpression;
  /// <summary>
  /// Set by ProcessRow for every row it receives, including rows that paging then drops, and used
  /// by Execute to choose between ScriptBlock and TryBlock.
  /// </summary>
  protected internal bool IsRendered=false;
  /// <summary>
  /// Stays false until the first rendered row, which gets an empty separator; every later row gets
  /// the evaluated separator.
  /// </summary>
  protected internal bool SeparatorWritten=false;
  protected internal string FeedAttribute=null;
  protected internal SMS MetaExpression, HttpHeadersExpression, PasswordExpression, HttpMethodExpression;

  private SMS SeparatorExpression=null;
  protected internal SMS AuthTypeExpression=null;

  /// <summary>
  /// Each flag records that InitializeCall pushed the matching context entry, so Execute's finally
  /// block pops only what was actually pushed when setup stops partway.
  /// </summary>
  protected internal bool ContextPushed,BodyPushed,MetaPushed,OutputPushed,OptionsPushed;

  protected internal FinallyBlock FinallyBlock=null;
  private bool StreamOutput=false;
  protected internal ItemEvaluator SeparatorBlock=null;
  protected internal SMS UserExpression,AuthTokenExpression;
  protected internal IRsbFormatter Formatter=null;
  protected internal SMS FormatExpression=null;
  protected internal string MetaName = null;
  protected internal string OutputName = null;
  protected internal bool CacheOnly=false;
  /// <summary>
  /// Counts the rows passed to ProcessRow in the current call; it is incremented before the paging
  /// test, so the first row has index 1.
  /// </summary>
  protected internal int RowIndex = 0;
  protected internal RsbScriptBlock ScriptBlock=null;
  protected internal int NestingLevel = 1;
  /// <summary>
  /// Holds the per-call values _op, _index and _separator, and the feed key under FeedName once a
  /// feed is committed; InitializeCall attaches it to the output node.
  /// </summary>
  protected internal AttributeItem MagicAttributes = new AttributeItem("rsb:call magicattrs");
  public string MetaNodeName = "_meta";
  public RsbOperation OperationDefinition = null;
  protected internal string PendingName = null;
  public string FeedName = null;
  public string OutputNodeName = "_out";
  protected internal int PageNumber = 1;
  /// <summary>
  /// Stays -1 while the call is unpaged; InitializeCall sets it to 10, or to a positive page size,
  /// when a pagesize expression is present or the page number is positive.
  /// </summary>
  protected internal int PageSize = -1;
  protected internal bool IsPaged = false;
  protected internal bool FeedCommitted=false;
  /// <summary>
  /// An error that no catch handler took, or one that a handler raised; RenderRows or Execute
  /// rethrows it after its cleanup.
  /// </summary>
  protected internal ConversionException PendingError=null;
  protected internal IFileStream ResponseWriter=null;
  protected internal ResultCollection FeedItems=null;
  /// <summary>
  /// Cache key built in InitializeCall from the feed attribute, the operation name and a query
  /// string; RegisterFeed stores FeedItems under it.
  /// </summary>
  protected internal string FeedKey=null;
  /// <summary>
  /// The context's auth token from before this call, put back in Execute's finally block.
  /// </summary>
  private string SavedAuthToken=null;
  private string IgnorePrefix;

  /// <summary>
  /// Connection settings that InitializeCall fills from the evaluated expressions and hands to n.m;
  /// when OptionsPushed is set, Execute passes the same object to n.N.
  /// </summary>
  private RsbCallOptions CallOptions = new RsbCallOptions();
  private SMS ProxyHostExpression = null;
  private SMS ProxyPortExpression=null;
  private SMS ProxyUserExpression=null;
  private SMS ProxyPasswordExpression=null;
  private SMS ProxyAuthTypeExpression=null;
  private SMS ProxySslTypeExpression=null;
  
  public RsbCallProcessor()
    : base()
  {
  }

  /// <summary>
  /// Reads each attribute of the element once, maps every recognised name to an expression field
  /// and rejects unknown names, then checks that the required and paired parameters were supplied.
  /// </summary>
  public RsbCallProcessor(EvalContext n)
    : base()
  {
    this.IsRendered = false;
    this.Element=n;
    // Kept for InitializeCall, which passes it to n.il before any expression is evaluated.
    NestingLevel = Element.bwb;
    CatchHandlers = new ResultCollection();
    // Default meta expression, so the meta node is bound under "_meta" unless a meta attribute
    // overrides it.
    this.MetaExpression = new SMS("_meta",Element);
    KeyEnumerator z = n.d.h();	
    while (z.vO())
    {
	    NameValuePair ae = (NameValuePair)z.vn();
    	string ag = ae.T();
    	string ah = ae.U();
      // Attributes whose value PathHelper.y rejects are skipped before any keyword is matched, so
      // they can neither set a field nor cause a conflict.
      if(PathHelper.y(ah)) continue;
      // This test comes first and matches any lowercased name starting with "op", so "op",
      // "operation" and "options" all set the operation expression.
      if(ag.ToLower().StartsWith("op"))
      {
      	OperationExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "in") || StringHelper.g(ag, "input"))
      {
  	    InputExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "out") || StringHelper.g(ag, "output"))
      {
         OutputExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "meta"))
      {
  	    MetaExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "return") || StringHelper.g(ag, "diff"))
      {
  	    this.RowsExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "format"))
      {
  	    FormatExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "cache") || StringHelper.g(ag, "save"))
      {               
  	    // The value must parse into a feed attribute whose u and N flags are both false; only its
  	    // q part is kept, as FeedAttribute.
  	    RsbFeedAttribute gg = PathHelper.Ja(ah);
  	    if(gg == null || gg.u || gg.N)
  	      throw new ScriptException("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + ah, Element);
  	    FeedAttribute = gg.q;
      }
      else if(StringHelper.g(ag, "page"))
      {
  	    this.PageExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "ignoreprefix"))
      {
  	    this.IgnorePrefix =  ah;
      }
      else if(StringHelper.g(ag, "user"))
      {
  	    this.UserExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "authtoken"))
      {
  	    this.AuthTokenExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "httpMethod"))
      {
  	    this.HttpMethodExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "password"))
      {
  	    this.PasswordExpression = new SMS(ah,Element);
      }
      else if(ag.StartsWith("sep"))
      {
  	    this.SeparatorExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "http_headers"))
      {
  	    this.HttpHeadersExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "authtype"))
      {
  	    this.AuthTypeExpression = new SMS(ah,Element);
  	    // Literal values are checked here; a dynamic value is accepted now and checked again when
  	    // InitializeCall evaluates it.
  	    if (!(AuthTypeExpression.IsDynamic() || StringHelper.g(ah, "basic") || StringHelper.g(ah, "digest")))
  	      throw new ScriptException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Element);
      }
      else if(StringHelper.g(ag, "pagesize"))
      {
  	    PageSizeExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "item"))
      {
  	    // The conflict is detected only against in or out attributes processed earlier, and item
  	    // then sets both directions to the same expression.
  	    if(InputExpression != null || OutputExpression != null)
  	      throw new ScriptException("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", Element);
  	    InputExpression = new SMS(ah,Element);
  	    OutputExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "proxyHost"))
      {
  	    this.ProxyHostExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "proxyPort"))
      {
  	    this.ProxyPortExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "proxyuser"))
      {
  	    this.ProxyUserExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "proxyPassword"))
      {
  	    this.ProxyPasswordExpression = new SMS(ah,Element);
      }
      else if(StringHelper.g(ag, "proxyAuthType"))
      {
  	    this.ProxyAuthTypeExpression = new SMS(ah,Element);
  	    if (!(ProxyAuthTypeExpression.IsDynamic() || StringHelper.g(ah, "basic") || StringHelper.g(ah, "digest")))
  	      throw new ScriptException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Element);
      }
      else if(StringHelper.g(ag , "proxySSLType"))
      {
  	    this.ProxySslTypeExpression = new SMS(ah,Element);
        // Lowercased only for the prefix tests below; the stored expression keeps the original
        // text, and InitializeCall lowercases again after evaluation.
        ah = ah.ToLower();  
  	    if (!(ProxySslTypeExpression.IsDynamic() || ah.StartsWith("auto") || ah.StartsWith("always") || ah.StartsWith("never") || ah.StartsWith("tunnel")))
  	      throw new ScriptException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Element);
      }
      else
  	    throw new ScriptException("rsb:call","Unknown keyword parameter " + ag + ".",Element);
    }

    // Requires an op attribute unless an operation definition is already set.
    if(this.OperationDefinition == null && this.OperationExpression == null) 
      throw new ScriptException("rsb:call","The parameter op must be specified.",Element);

    if(this.HttpMethodExpression!=null && InputExpression == null) 
      throw new ScriptException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", Element);
      
    // The three http authentication parameters are all-or-none; for example, user and password
    // without authtype fails here.
    if(!((UserExpression == null && this.PasswordExpression == null && AuthTypeExpression==null) || (UserExpression != null && this.PasswordExpression != null && AuthTypeExpression!=null))) 
      throw new ScriptException("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", Element);    

    // The same all-or-none rule applies to proxyuser, proxyPassword and proxyAuthType.
    if(!((ProxyUserExpression == null && ProxyPasswordExpression==null && ProxyAuthTypeExpression ==null ) || (ProxyUserExpression != null && ProxyPasswordExpression != null && ProxyAuthTypeExpression !=null)))
      throw new ScriptException("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", Element);      
  }
  
  /// <summary>
  /// Appends the current result to FeedItems, and on the first save puts a header entry at index 0.
  /// </summary>
  protected internal void SaveFeedEntry(ScriptContext n) {
  	
  	AttributeItem s;
    //save the feeds to _feeds magic attribute. only if there is the an attribute name cathcing option
    if(!(FeedAttribute == null && (!IsPaged || CacheOnly) || this.FeedCommitted)) {	
      // An empty collection means this is the first saved row, so a copy of n.jj() is inserted
      // ahead of all row entries.
      if(FeedItems.I() == 0) {
        s = new AttributeItem("rsb:call saved feed - meta");
        s.kM(n.jj(), false);
        FeedItems.I(0, s);
      }
      // Failures while copying or appending the row entry are discarded, and FeedItems then lacks
      // that row.
      try {
      	s = new AttributeItem("rsb:call saved_feed");
      	s.kM(n.jI(), false);
        FeedItems.Add(s);
      } catch(System.Exception) {					
      }
    }	    	
  }
  
  public void SetStreamOutput(bool n) {
    this.StreamOutput = n;
  }
  
  /// <summary>
  /// Sets an "operation" attribute holding the _op value on n.jj() only for the duration of the
  /// formatter's Qu call, and writes any non-empty result to the response stream; the finally block
  /// removes the attribute even when the write fails.
  /// </summary>
  protected internal void WriteFormattedResponse(ScriptContext n) {  
    if(Formatter != null && ResponseWriter!=null)
    {
	    AttributeItem s = n.jj();
      s.ku("operation",MagicAttributes.kJ("_op",true));	
	    try
	    {	 
        string k=Formatter.Qu(new EventCallback(n.jj()),null);
        if (!PathHelper.y(k))
          ResponseWriter.vn( ByteConverter.g(k));
	    } catch (System.IO.IOException ae) {
	      // Only IOException is converted here; other formatter exceptions pass through unchanged.
	      throw new ConversionException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + ExceptionText.b(ae));
	    } finally {
        s.ku("operation",(ResultCollection)null);//remove the operation meta attribute after call is complete.
      }	
    }
  }

  /// <summary>
  /// Writes the formatter's closing output from PO once, after all rows, and skips an empty result.
  /// </summary>
  protected internal void WriteFeedFormatterOutput() {
    if(Formatter != null && ResponseWriter!=null)
    {
	    try
	    {	 
        string k=Formatter.PO();
        if (!PathHelper.y(k))
          ResponseWriter.vn( ByteConverter.g(k));
	    } catch (System.IO.IOException) {
	      throw new ConversionException("rsb:call", "Unable to write feed formatter output to template stream.");
	    } 	
    }
  }
  
  /// <summary>
  /// Drives one call in a fixed order: setup, formatter header, the operation or row expression,
  /// formatter trailer, the script or try block, feed registration, and then cleanup that runs even
  /// if an earlier step throws.
  /// </summary>
  public virtual void Execute(ScriptContext n) {
  	ConversionException z;
  	string ag, ah;
    try {
    	
    	//SETUP         
      this.InitializeCall(n);

      //process the meta attributes
      this.WriteFormattedResponse(n);

      //KERNEL EXECUTION
      try {
        //make the client request and prepare the response
        //also places the response in template
        if(this.RowsExpression != null)
          WriteRows(n);
        else
        {    
          if(IsPaged)
            this.PrepareRun(n);
          if(!CacheOnly)
            this.OperationDefinition.kk(n,false);
        }
      } catch(AbortException) {
      } catch(ConversionException ae) {
        // Conversion errors go to the catch handlers; if none of them catches, HandleError leaves
        // the error in PendingError for the finally block to throw.
        if(!(ae is AbortException))
          HandleError(n,ae);//see if we have handler for the issued error
      } catch(System.Exception ame) {					
      	// The operation name starts the message: with _op "getItems" it reads "Operation getItems
      	// failed with the error: ...", and with no _op both the name and its space are left out.
      	ag = MagicAttributes.kJ("_op",true);
				if(ag == null)
					ag = "";
					else 
					ag = ag + " ";
     		throw new ScriptException("rsb:call","Operation " + ag + "failed with the error: "+ ExceptionText.b(ame),Element);
      }

      //process succesful finilisation and cleanup.....
      WriteFeedFormatterOutput();//format clean up
      try {
        // An error left by the operation or by its handlers skips both follow-up blocks.
        if(PendingError == null) {//if there is no error from format clean up.
      	  // IsRendered picks the block: ScriptBlock when ProcessRow was reached at least once,
      	  // TryBlock otherwise.
      	  if(this.IsRendered && this.ScriptBlock!=null)
        	  this.ScriptBlock.Execute(n);
      	  if(!this.IsRendered && this.TryBlock!=null)
        	  this.TryBlock.Execute(n);
        }
      } catch(ConversionException an) {
	      z = an;
        HandleError(n,z);
      }
        
      // Uses the same precedence as SaveFeedEntry: the feed is registered when a feed attribute is
      // set, or paging is on without CacheOnly, and no error is pending.
      if(!(this.FeedAttribute == null && (!IsPaged || CacheOnly) || PendingError != null))
        RegisterFeed(n);
      	
      // Publishing the key under FeedName marks the feed committed, so the ProcessRow call below
      // renders OutputNode instead of saving it as a feed entry.
      if(FeedName != null) {
        MagicAttributes.kO(this.FeedName,FeedKey);
        this.FeedCommitted = true;
        ProcessRow(n,OutputNode);	
      }
      //KERNEL EXECUTION ENDS

    
    } finally {

      //CLEANUP OPERATIONS
      if(this.ContextPushed)
        n.jv();
      // These pops mirror the pushes in InitializeCall: n.iN with n.jv, n.ie with n.jO, n.io with
      // n.jl, and n.ir with n.jF.
      if(this.BodyPushed)
        n.jO();
      	
      if(this.OutputPushed)
        n.jl();
        
      // The names obtained from n.im in InitializeCall are handed back through n.h().c.
      if(this.OutputName != null )
        n.h().c(OutputName);
      if(this.MetaName != null)
        n.h().c(MetaName);

      if(this.MetaPushed)
        n.jF();
        
      //undo changes to  system variables
      n.bek.y = this.SavedAuthToken;

      // Runs only after n.m has received CallOptions in InitializeCall.
      if(this.OptionsPushed)
        n.N(CallOptions);

      // During the call InitializeCall bound the output name to OutputNode; here it is rebound to
      // the item node, so the caller sees the item under that name afterwards.
      if(OutputExpression != null && OutputItemNode != null) {
      	ah = PathHelper.JU(OutputExpression.Evaluate(n));
        n.h().y(ah,OutputItemNode);
      }

      // Does the same rebinding for the meta name, which defaults to "_meta".
      if(MetaExpression != null && MetaOutputNode != null) {
        ah = PathHelper.JU(MetaExpression.Evaluate(n));
        n.h().y(ah,MetaOutputNode);
      }

      // Thrown last, so every pop and restore above has already run.
      if(PendingError != null)
        throw PendingError;  
    }
  }

  /// <summary>
  /// Called once for each row. It counts the row, drops rows outside the current page, saves rows
  /// to the feed while a named feed is uncommitted, and renders the rest.
  /// </summary>
  public void ProcessRow(ScriptContext n,AttributeItem s) {
    // With PageNumber 2 and PageSize 10, the test below keeps rows 11 to 20: row 10 is dropped
    // because 10 <= 10, and row 21 because 21 > 20.
    this.RowIndex++;
    IsRendered = true;
    //returns true if the given index is the current index
    //in pager
    if(IsPaged && (RowIndex <= (PageNumber-1)*PageSize || RowIndex > PageNumber*PageSize))
      return;
    if(s == null)
      return;
    //return if the _return feed is returning the results ..means the newly operation  is made to return multiple times as in.. for every if loop.
    if(FeedName != null && FeedCommitted == false)
    {  
      // always returns headers..
      SaveFeedEntry(n);
      return;
    }
    RenderRows(n,s); 
  }

  /// <summary>
  /// Renders one row: it binds _index and _separator, pushes the row, runs the child directives,
  /// then formats and saves the row; the finally blocks run FinallyBlock, clear the row and pop the
  /// pushes.
  /// </summary>
  protected internal void RenderRows(ScriptContext n,AttributeItem s) {
    //before starting to move record over to the data set..setup for template..
    this.MagicAttributes.kO("_index", RowIndex + "");
    // Default separator when no sep attribute is given.
    string z = ",";
    try {
      if(SeparatorExpression != null)
        z = SeparatorExpression.Evaluate(n);
      //copy the parameters to output..
      n.ie(s);
      n.io(s);
      
      // The first row's separator is forced to empty after the separator block runs, so with the
      // default separator three rows get "", "," and ",".
      if(!SeparatorWritten) {
        if (this.SeparatorBlock != null)
          this.SeparatorBlock.Execute(n);
        z = "";
      }
      SeparatorWritten = true;
      this.MagicAttributes.ku("_separator",z);
      // Children run in element order against the pushed row; any of them may raise the errors
      // handled below.
      ResultCollection a = Element.V();
      KeyEnumerator c = a.h();
      while(c.vO()){
      	EvalContext d = (EvalContext) c.vn();
        Directive e = (Directive) d.bwe;
    		if (e != null)
    			e.Execute(n);
      }
      
      //2010_02_25: seems that diff algorithms uses the first call to detect what the data looks like,
      // but the first call is different from the rest as it doesnt have with/without actulda. To overcome this issue
      // added the if..1 then block to clear all the current results on the first call and then process the new one.
      if(StreamOutput)
      {
      	n.iS(n.jI());
      }
      //format data
      if(Formatter != null && ResponseWriter!=null)
        WriteItemOutput(s);
      //merge the feeds
      SaveFeedEntry(n);
      
    } catch(RsbStopException) {
    } catch (ConversionException ame) {
      // A handled error leaves PendingError null; an unhandled one is thrown by the finally block
      // below.
      HandleError(n,ame);
    } finally {
      try {
        if(FinallyBlock!= null)
          FinallyBlock.Execute(n);
      } finally {
        // These pops run after FinallyBlock even when it throws, which keeps the context stack
        // balanced with the n.ie and n.io calls above.
        s.CG("*");
        n.jO();
        n.jl();
    
        //pass on the errors to the parents to handle if any.
        if(PendingError != null) {
          // PendingError is cleared before it is thrown, so Execute's finally block does not throw
          // the same error again.
          ConversionException temp;
          temp = PendingError;
          PendingError = null;
          throw temp;
        }
      }
    }
  }

  /// <summary>
  /// Writes one row through the formatter's vB, passing the view from AttributeItem.f instead of
  /// the item itself.
  /// </summary>
  protected internal void WriteItemOutput(AttributeItem n) {
    if(Formatter != null && ResponseWriter!=null)
    {
	    try
	    {	 
        string k=Formatter.vB(new EventCallback(AttributeItem.f(n,false)));//send a view of the data not all of it.
        if (!PathHelper.y(k))
          ResponseWriter.vn( ByteConverter.g(k));
	    } catch (System.IO.IOException ae) {
	      throw new ConversionException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + ExceptionText.b(ae));
	    }    	
    }
  }

  //method to handle the errors from the calls made by the template in ths scope.
  protected internal void HandleError(ScriptContext n,ConversionException s) {
    // k becomes true when a handler catches the error or throws; if it is still false after the
    // loop, s is stored as PendingError.
    bool k=false;
    int e = 0;  
    try {
      //get the catch tags and their children..
      while (e < CatchHandlers.I()) {
        // Catch resets the handler's caught flag and stores the error; the handler's Execute runs
        // its children only when PathHelper.QV accepts the error's code, and IsCaught then reports
        // the match.
        RsbCatchHandler i = (RsbCatchHandler)CatchHandlers.L(e);
        //send the error to see if its the one..
        i.Catch(s);
        i.Execute(n);
        if((k=i.IsCaught()))
          break;
        e++;
      }  
    } catch(ConversionException ae) {
      // An error thrown by a handler becomes the pending one and is not replaced below.
      this.PendingError = ae;
      k = true;
    }
    //if not have catch..(assuming it to be an unwanted error to break the process..pass it to the template ELSE
    //push the errors to the upper caller incase of recursion.
    if(!k)
      this.PendingError = s;  
  }
  
  /// <summary>
  /// Resets the per-call state, resolves the operation, and builds CallOptions, paging, the
  /// formatter, and the output, meta and input nodes. It then computes the feed key and pushes the
  /// context entries, and each push sets its flag so Execute can undo it.
  /// </summary>
  protected internal void InitializeCall(ScriptContext n) { 
    // Saved first so that the finally block in Execute can restore it, even when loading fails.
    SavedAuthToken = n.bek.y;
    n.I();
    n.il(NestingLevel);
    //var initialisations
    this.SeparatorWritten = false;
    this.IsRendered = false;
    PendingError = null;
    this.RowIndex = 0;
    this.FeedCommitted = false;
    this.IsPaged = false;
    this.PageSize = -1;
    this.PageNumber = 1;
    //default ignore flags.
    this.OutputPushed=false;
    this.BodyPushed=false;
    this.MetaPushed=false;
    ContextPushed=false;
    OptionsPushed=false;

    string s = OperationExpression.Evaluate(n);
    //get the operation to execute
    try {
      // _op is set before loading, so WriteFormattedResponse and the error message in Execute can
      // name the operation.
      MagicAttributes.ku("_op", s);
      this.OperationDefinition = PathHelper.r(n, Element.P.bxc, s);
    } catch (ConversionException) {
      // A load error becomes a ScriptException that names the operation text, and the original
      // message is dropped.
      throw new ScriptException("rsb:call","Unable to load the operation " + s + ".",Element);
    }

    string k,e,ae,ag;
    int ah,at;
    ResultCollection an,names;

    //set up the feed..
    if(FeedName != null && this.FeedAttribute == null)
      this.FeedAttribute = "feed";

    CallOptions.G = OperationExpression.Evaluate(n);

    if(UserExpression != null)
     CallOptions.E = UserExpression.Evaluate(n);
    if(this.PasswordExpression != null)
      CallOptions.j = this.PasswordExpression.Evaluate(n);
    // The token also replaces the context's token for the duration of the call; Execute restores
    // SavedAuthToken afterwards.
    if(AuthTokenExpression != null) 
      {CallOptions.p = AuthTokenExpression.Evaluate(n);
        n.bek.y = CallOptions.p;
      }
    if(this.HttpMethodExpression != null)
    	CallOptions.X = this.HttpMethodExpression.Evaluate(n);
    // Dynamic authtype values are checked here after evaluation: "basic" gives 0, "digest" gives
    // 1, and anything else throws.
    if(AuthTypeExpression != null)
    {
      e = AuthTypeExpression.Evaluate(n);
      if(StringHelper.g(e,"basic"))
        CallOptions.i = 0;
      else if( StringHelper.g(e, "digest"))
        CallOptions.i = 1;
      else
        throw new ScriptException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Element);
    }
    if(HttpHeadersExpression != null)
      CallOptions.u = HttpHeadersExpression.Evaluate(n);
        
    if(ProxyHostExpression != null)
      CallOptions.b = ProxyHostExpression.Evaluate(n);
    if(ProxyPortExpression != null)
      CallOptions.r = PathHelper.g(ProxyPortExpression.Evaluate(n));
    if(ProxyUserExpression != null)
      CallOptions.H = ProxyUserExpression.Evaluate(n);
    if(ProxyPasswordExpression != null)
      CallOptions.Y = ProxyPasswordExpression.Evaluate(n);
    if(ProxyAuthTypeExpression != null)
    {
      e = ProxyAuthTypeExpression.Evaluate(n);
      if(StringHelper.g(e,"basic"))
        CallOptions.g = 0;
      else if( StringHelper.g(e, "digest"))
        CallOptions.g = 1;
      else
        throw new ScriptException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Element);
    }
    // Lowercased prefixes pick the mode: "Automatic" gives 0, "always" 1, "never" 2 and "tunnel"
    // 3.
    if(ProxySslTypeExpression != null)
    {
      k = ProxySslTypeExpression.Evaluate(n);
      k = k.ToLower();
      if(k.StartsWith("auto"))
        CallOptions.U = 0;
    	else if(k.StartsWith("always"))
        CallOptions.U = 1;
    	else if(k.StartsWith("never"))
        CallOptions.U = 2;
    	else if(k.StartsWith("tunnel"))
        CallOptions.U = 3;
    	else
        throw new ScriptException("proxy:ssl" , "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version." , Element);
    }

    n.m(CallOptions);//net settings..
    this.OptionsPushed = true;
    	
    //define paging..
    if(PageExpression!=null) {
      // When PathHelper.JJ accepts the page value, paging is turned on; a positive page number
      // gets a page size of 10 unless a positive pagesize value overrides it.
      ae = this.PageExpression.Evaluate(n);
      //mandatory
      if(PathHelper.JJ(ae)){
        PageNumber = PathHelper.g(ae);
        if(PageNumber > 0) {//pick the default optional page size..
          PageSize = 10;
          if(PageSizeExpression != null) {
            ag = PageSizeExpression.Evaluate(n);
            ah = PathHelper.g(ag);
            if(ah>0)
              PageSize = ah;
          }
        }
        IsPaged = true;
      }
    }

    //define paging..
    if(PageSizeExpression != null) {
      // A page size turns paging on by itself. The page defaults to 1 when page is missing or
      // PathHelper.JJ does not accept it, and a non-positive size falls back to 10; page "3" with
      // pagesize "0" gives PageNumber 3, PageSize 10 and rows 21 to 30.
      ae = (this.PageExpression != null ? this.PageExpression.Evaluate(n): "1");
      //mandatory
      if(PathHelper.JJ(ae))
      	PageNumber =PathHelper.g(ae);
      else
        PageNumber =1;
      //if it contains a value posive one as ,less than one will not make any sense.
      ag = PageSizeExpression.Evaluate(n);
      ah = PathHelper.g(ag);
      if(ah > 0)
        PageSize = ah;
      else
        PageSize = 10;
      IsPaged = true;
    }

    //define formatter
    if(FormatExpression!=null) {
      Formatter = n.h((FormatExpression.Evaluate(n)));
    }

    //CREATE IT, MERGE DATA IFAFFECTED AND PLACE IN TEMPLATE      		
    n.iN(this);//any new data..
    // From here on, Execute's finally block pops the entry pushed by n.iN.
    this.ContextPushed = true;

    //response stream initialisation..
    this.ResponseWriter = n.g();
    //create the meta feed caches and outputs..
    this.OutputName = n.im(OutputNodeName);
    this.OutputNode = n.W(this.OutputName);

    // ignoreprefix is split on commas, and the list is passed to OutputNode.g only when it is
    // non-empty.
    if(IgnorePrefix != null) {
      an = PathHelper.Z(IgnorePrefix, ",");
      if(an.I()>0)
        OutputNode.g(an);
    }
    OutputNode.vX();
    OutputNode.vz(this.MagicAttributes);
    
    this.MetaName = n.im(MetaNodeName);
    this.MetaReference = n.W(this.MetaName);
    
    //define in and out..
    if(InputExpression != null) {
      // Input names are lowercased, split and processed from the last name to the first. Each must
      // resolve through n.d or the call fails, and every attribute of each item is copied into
      // InputReference.
      names = PathHelper.Z(InputExpression.Evaluate(n).ToLower(), null);
      this.InputReference = new AttributeItem("rsb:call input_reference");
      at = names.I()-1;
			while(at >= 0)
			{
        AttributeItem d = n.d((string)(names.L(at)));
        if(d == null)
    		    throw new ScriptException("rsb:call", "Item " + InputExpression.Evaluate(n) + " used as an input item does not exist.", Element);
    		    ResultCollection k1 = d.kY("*",true);
    		    for(int c = 0;c<k1.I(); c++){
    		    	ag = (string) k1.L(c);
    		    	ResultCollection values = d.kw(ag,true);
    		    	this.InputReference.ku(ag,values);    		    	
    		    }	
    			at--;
			}
    }
  	
    if(OutputExpression != null) {
      // The output name is first bound to OutputNode, which holds the new item node; Execute's
      // finally block later rebinds it to the item node.
      e = PathHelper.JU(OutputExpression.Evaluate(n));
      this.OutputItemNode = n.W(e);
      OutputNode.vz(OutputItemNode);
      n.h().y(e,this.OutputNode);
    }
    if(MetaExpression != null) {
      e = PathHelper.JU(MetaExpression.Evaluate(n));
      this.MetaOutputNode = n.W(e);
      MetaReference.vz(MetaOutputNode);
      n.h().y(e,this.MetaReference);
    }
    
    // For example, feed attribute "feed", op "getItems" and query text "a=1" give
    // "feed/getItems?a=1", or "&a=1" if the key already holds a '?', before PathHelper.V and the
    // cache prefix are applied.
    if(FeedAttribute != null || IsPaged) { 
      FeedItems = new ResultCollection();
      this.FeedKey = FeedAttribute+"/"+OperationExpression.Evaluate(n);
      k = PathHelper.r(n.jq());
      if(!k.Equals("")) {
        at = this.FeedKey.IndexOf('?');
        this.FeedKey = this.FeedKey + (at == -1 ? "?" : "&") + k;
      }
      this.FeedKey = "rsbcache://local/mem/" + PathHelper.V(this.FeedKey);
    }
    
    // Each push below sets its flag at once, so Execute pops exactly what was pushed.
    if(this.InputReference !=null){
      n.ie(InputReference);
      BodyPushed = true;
    }
    
    if(OutputNode != null) {
      n.io(OutputNode);
      OutputPushed=true;
    }
    
    if(MetaReference != null) {
      n.ir(MetaReference);
      MetaPushed=true;
    }
    OutputNode.vz(n.jq());
  }

  //subroutines - state affecting..
  protected internal void PrepareRun(ScriptContext n) {
  }

  /// <summary>
  /// Builds a row set for the operation from the evaluated return/diff expression, runs it, and
  /// emits its entries from index 1 onward; each entry is copied into OutputNode, passed to n.ih
  /// and cleared before the next.
  /// </summary>
  protected internal void WriteRows(ScriptContext n) {
    RsbRowSet s = new RsbRowSet(PathHelper.m(Element.P.f), OperationExpression.Evaluate(n));
    s.r = RsbRowSet.K;
    s.bdk = RsbRowSet.E;
    s.D = PathHelper.j(n, this.RowsExpression.Evaluate(n));
    s.bdo = true;
    s.q(n);
    //apend other call feeds to the caches along with the system variables.
    int k=1;
    while(k<s.c()) {
      OutputNode.kM(s.x(k),false);
      n.ih(this.OutputNode);
      OutputNode.CG("*");//remove old values
      k++;
    }
  }

  //meta attributes..
  public void AddChild(EvalContext n) {
    // Child elements are routed by the type of their directive: catch handlers accumulate, while a
    // later try, separator or script child replaces an earlier one.
    if(n.bwe is RsbCatchHandler) {
      this.Element.q(n);
      this.CatchHandlers.r(n.bwe);
    } else if(n.bwe is RsbTryBlock) {
      this.Element.q(n);
      TryBlock = (RsbTryBlock)n.bwe;
    } else if(n.bwe is ItemEvaluator) {
      this.Element.q(n);
      SeparatorBlock = (ItemEvaluator)n.bwe;
    } else if(n.bwe is RsbScriptBlock) {
      this.Element.q(n);
      ScriptBlock = (RsbScriptBlock)n.bwe;
    } else if(n.bwe is FinallyBlock && this.FinallyBlock==null) {
      this.FinallyBlock = (FinallyBlock)n.bwe;
      this.Element.q(n);
    } else if(n.bwe is FinallyBlock && this.FinallyBlock != null) {
      throw new ScriptException("rsb:script","rsb:finally can not be repeated within a rsb:script section.",Element);
    }       
  }

  /// <summary>
  /// Stores FeedItems in n.P under FeedKey, and records the key in the _feeds node under the feed
  /// attribute's Y name.
  /// </summary>
  protected internal void RegisterFeed(ScriptContext n) {
  	RsbFeedAttribute s;
  	AttributeItem z;
    if(FeedAttribute != null)
    {
	    s = PathHelper.Ja(this.FeedAttribute);
      z = n.W("_feeds");
      z.kn(s.Y, FeedKey);//FeedKey - system variable - to point back to the cache this feed refer to.	
	    n.P.y(this.FeedKey, this.FeedItems);
    }
  }
}
}
