/*
 * Compiles and runs the call statement of a script language. The constructor reads the statement's
 * attributes into expressions and rejects bad combinations, and AttachElseBlock moves catch, else,
 * first, last and finally siblings onto the object. At run time ApplyTo hands off to RunOperation,
 * which calls Initialize to evaluate the expressions, load the operation and push input, work and
 * meta records onto the context, and then reads the feed. VisitStatement takes a record, applies
 * paging and caching, and hands it to ExecuteRecord to run the first, child, formatter and finally
 * logic. RunOperation's finally block undoes each push whose flag Initialize set, then rethrows
 * any deferred exception, and WriteTo emits the statement as generated code.
 */
using System;
using System.IO;

namespace QueryEngine
{
	/// <summary>
	/// Represents the rsb:call construct of the script language.
	/// </summary>
	sealed class CallOperation : ScriptElement, ICompilable, IStatementVisitor
	{
		/// <summary>
		/// Keyword entry for the statement; the constructor passes the parse node to ResolveName on
		/// it to get the tag name that GetDisplayName returns and that error messages use.
		/// </summary>
		internal static KeywordDescriptor CallKeyword = new KeywordDescriptor("call", "rsb:call", "api:call", "arc:call", new string[0]);

		/// <summary>
		/// Catch rules collected by AttachElseBlock; HandleException tries them in list order.
		/// </summary>
		protected internal NodeList Handlers;
		protected internal AttributeValue ReturnExpression;
		protected internal AttributeValue PageExpression;
		protected internal AttributeValue PageSizeExpression;
		protected internal bool HasRecords;
		/// <summary>
		/// Built by Initialize from the items named in the in attribute and pushed as the input
		/// record while the operation runs.
		/// </summary>
		protected internal ResultRecord InputBag;
		protected internal AttributeValue InputExpression;
		protected internal ResultRecord MetaContainer;
		protected internal AttributeValue MetaExpression;
		protected internal AttributeValue HttpMethodExpression;
		/// <summary>
		/// Parse node of the statement: its attributes feed the constructor, its remaining children
		/// are run by ExecChildren and emitted by WriteCode, and AttachElseBlock removes the
		/// special sections from it.
		/// </summary>
		protected internal NavigatorNode ParseContext;
		protected internal ResultRecord MetaBag;
		/// <summary>
		/// Record for the out item; RunOperation's finally block binds the out name to it,
		/// replacing the work record that Initialize bound there for the run.
		/// </summary>
		protected internal ResultRecord OutputBag;
		/// <summary>
		/// Working record under a generated scope name; it merges MagicAttributes, the output
		/// record and the context value from k, and ReadFeed refills it for each feed item.
		/// </summary>
		protected internal ResultRecord WorkBag;
		protected internal AttributeValue OutputExpression;
		public AttributeValue Operation;
		protected internal AttributeValue HttpHeadersExpression;
		protected internal AttributeValue PasswordExpression;
		/// <summary>
		/// These flags are set only after the matching step in Initialize succeeds, so when
		/// Initialize fails partway, RunOperation's finally block undoes just the pushes that
		/// actually happened.
		/// </summary>
		protected internal bool FlushOnFinish;
		protected internal bool PushInputs;
		protected internal bool PushMeta;
		protected internal bool PushOptions;
		protected internal bool PushWork;
		protected internal AttributeValue UserExpression;
		protected internal AttributeValue AuthTokenExpression;
		private string IgnorePrefixes;
		private string TagName = null;
		protected internal string MetaScopeName = null;
		protected internal string WorkScopeName = null;
		protected internal AttributeValue AuthTypeExpression = null;
		protected internal FinallyElement FinallySection = null;
		private bool ExposeValues = false;
		public string CacheName = null;
		/// <summary>
		/// True once RunOperation starts the replay; from then on SaveFeed returns early and
		/// VisitStatement executes records instead of storing them.
		/// </summary>
		protected internal bool CacheReplayed = false;
		protected internal ScriptElement ElseSection = null;
		protected internal bool FirstExecuted = false;
		protected internal string FeedName = null;
		protected internal FirstElement FirstBlock = null;
		protected internal FeedFormatter Formatter = null;
		protected internal AttributeValue FormatExpression = null;
		protected internal bool SkipPaging = false;
		/// <summary>
		/// One-based count of records seen in this run, incremented before the paging test; reset
		/// to 0 by Initialize.
		/// </summary>
		protected internal int RecordIndex = 0;
		protected internal LastElement LastBlock = null;
		protected internal int CallLevel = 1;
		/// <summary>
		/// Holds _op, holds _index when that feature flag is on, and maps the cache name to the
		/// cache key; Initialize merges it into the work record.
		/// </summary>
		protected internal ResultRecord MagicAttributes = new ResultRecord("rsb:call magicattrs", false, false);
		public string MetaName = "_meta";
		public FeedSource LoadedOperation = null;
		protected internal string Label = null;
		public string OutputName = "_out";
		/// <summary>
		/// Paging window. With page 2 and size 10, VisitStatement keeps record indexes 11 to 20; a
		/// PageSize of -1 is the default that Initialize restores.
		/// </summary>
		protected internal int PageNumber = 1;
		protected internal int PageSize = -1;
		protected internal bool IsPaged = false;
		/// <summary>
		/// Exception held back by HandleException, either unhandled by every catch rule or raised
		/// by one of them; ExecuteRecord or RunOperation throws it after their cleanup.
		/// </summary>
		protected internal ConnectionException PendingException = null;
		protected internal ByteStreamBase Response = null;
		/// <summary>
		/// Records stored by SaveFeed: index 0 holds a copy of the meta record, and each later
		/// index holds one record copy. Initialize creates the list only when a feed name is set or
		/// paging is on.
		/// </summary>
		protected internal NodeList SavedFeeds = null;
		protected internal string CacheKey = null;
		/// <summary>
		/// Value of parseContext.b.k at the start of the run, written back by RunOperation's
		/// finally block.
		/// </summary>
		private string SavedUser = null;
		/// <summary>
		/// Filled by Initialize and pushed with S; RunOperation's finally block passes it to e when
		/// PushOptions is set.
		/// </summary>
		private RequestOptions Options = new RequestOptions();
		private AttributeValue SeparatorExpression = null;
		private string SourceLocation = null;
		private string SourceDirectory = null;
		private AttributeValue ProxyHostExpression = null;
		private AttributeValue ProxyPortExpression = null;
		private AttributeValue ProxyUserExpression = null;
		private AttributeValue ProxyPasswordExpression = null;
		private AttributeValue ProxyAuthTypeExpression = null;
		private AttributeValue ProxySslTypeExpression = null;
		private AttributeValue SslProtocolsExpression = null;
		/// <summary>
		/// Optional delegates; when set, each one takes the place of the matching compiled first,
		/// last, else or children section or of the catch rules.
		/// </summary>
		private CertificateHandler FirstHandler = null;
		private CertificateHandler LastHandler = null;
		private CertificateHandler ElseHandler = null;
		private CertificateHandler ChildrenHandler = null;
		private CertificateFilter ExceptionHandler = null;

		/// <summary>
		/// Reads each attribute into an expression, keeping raw strings only for ignoreprefix and
		/// the feed name. It throws RuleCompileException for an unknown attribute, a rejected value
		/// or an incomplete set of related attributes.
		/// </summary>
		public CallOperation(NavigatorNode parentContext)
		{
			HasRecords = false;
			ParseContext = parentContext;
			TagName = CallKeyword.ResolveName(parentContext);
			// The node's Ordinal becomes the level that ApplyTo passes to wi.
			CallLevel = ParseContext.Ordinal;
			SourceLocation = ParseContext.Owner.dyl;
			SourceDirectory = ParseContext.Owner.dyk;
			Handlers = new NodeList();
			// Default meta item name. A meta attribute replaces it, so MetaExpression is never
			// null after construction.
			this.MetaExpression = new AttributeValue("_meta", ParseContext);
			IValueHolder EN = parentContext.Attributes.U();

			while (EN.YK())
			{
				QualifiedAttribute _cl = (QualifiedAttribute)EN.Yg();
				string _tagName = _cl.GetLocalName();
				string _tagValue = _cl.GetValue();
				// An attribute whose value makes PathResolver.n return true is skipped entirely,
				// so it sets nothing and never reaches the unknown-keyword error.
				if (PathResolver.n(_tagValue))
					continue;

				// The op test is a prefix match on the PathResolver.y form of the name, so any
				// name starting with op counts. The sep test further down is also a prefix match,
				// but on the raw name; all other names must match through TextUtil.e.
				if (PathResolver.y(_tagName).StartsWith("op"))
					Operation = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "in") || TextUtil.e(_tagName, "input"))
					InputExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "out") || TextUtil.e(_tagName, "output"))
					OutputExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "meta"))
					this.MetaExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "return") || TextUtil.e(_tagName, "diff"))
					ReturnExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "format"))
					FormatExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "cache") || TextUtil.e(_tagName, "save"))
				{
					// Both cache and save only set FeedName from the spec's t member; a null spec,
					// or one with w or k set, is rejected.
					AttributeSpec _saveOrCacheRed = PathResolver.wV(_tagValue);
					if (_saveOrCacheRed == null || _saveOrCacheRed.w || _saveOrCacheRed.k)
						throw new RuleCompileException(GetDisplayName(), "Invalid attribute name in feed parameter of " + GetDisplayName() + " Name used :" + _tagValue, ParseContext);

					FeedName = _saveOrCacheRed.t;
				}
				else if (TextUtil.e(_tagName, "page"))
					PageExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "ignoreprefix"))
					this.IgnorePrefixes = _tagValue;
				else if (TextUtil.e(_tagName, "user"))
					UserExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "authtoken"))
					AuthTokenExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "httpMethod"))
					HttpMethodExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "password"))
					PasswordExpression = new AttributeValue(_tagValue, ParseContext);
				else if (_tagName.StartsWith("sep"))
					SeparatorExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "http_headers"))
					HttpHeadersExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "authtype"))
				{
					AuthTypeExpression = new AttributeValue(_tagValue, ParseContext);
					// A value for which W is true passes this check unchecked; Initialize checks
					// the evaluated scheme again at run time.
					if (!(AuthTypeExpression.W() || TextUtil.e(_tagValue, "basic") || TextUtil.e(_tagValue, "digest")))
						throw new RuleCompileException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ParseContext);
				}
				else if (TextUtil.e(_tagName, "pagesize"))
					PageSizeExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "item"))
				{
					// The item attribute sets in and out to the same expression; an in or out
					// attribute read before it makes it an error.
					if (InputExpression != null || OutputExpression != null)
						throw new RuleCompileException(GetDisplayName(), "Either parameters in & out or parameter item can be specified, not both.", ParseContext);

					InputExpression = new AttributeValue(_tagValue, ParseContext);
					OutputExpression = new AttributeValue(_tagValue, ParseContext);
				}
				else if (TextUtil.e(_tagName, "proxyHost"))
					ProxyHostExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "proxyPort"))
					ProxyPortExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "proxyuser"))
					ProxyUserExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "proxyPassword"))
					ProxyPasswordExpression = new AttributeValue(_tagValue, ParseContext);
				else if (TextUtil.e(_tagName, "proxyAuthType"))
				{
					ProxyAuthTypeExpression = new AttributeValue(_tagValue, ParseContext);
					if (!(ProxyAuthTypeExpression.W() || TextUtil.e(_tagValue, "basic") || TextUtil.e(_tagValue, "digest")))
						throw new RuleCompileException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ParseContext);
				}
				else if (TextUtil.e(_tagName, "proxySSLType"))
				{
					ProxySslTypeExpression = new AttributeValue(_tagValue, ParseContext);
					// The raw value stays in the expression and the check runs on its
					// PathResolver.y form; prefix matching lets values such as automatic pass as
					// auto.
					_tagValue = PathResolver.y(_tagValue);
					if (!(ProxySslTypeExpression.W() || _tagValue.StartsWith("auto") || _tagValue.StartsWith("always") || _tagValue.StartsWith("never") || _tagValue.StartsWith("tunnel")))
						throw new RuleCompileException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", ParseContext);
				}
				else if (TextUtil.e(_tagName, "sslEnabledProtocols"))
					SslProtocolsExpression = new AttributeValue(_tagValue, ParseContext);
				else
					throw new RuleCompileException(GetDisplayName(), "Unknown keyword parameter " + _tagName + ".", ParseContext);
			}
			// LoadedOperation is still null during construction, so this check in effect requires
			// an op attribute.
			if (LoadedOperation == null && Operation == null)
				throw new RuleCompileException(GetDisplayName(), "The parameter op must be specified.", ParseContext);

			// An HTTP method needs an in item.
			if (HttpMethodExpression != null && InputExpression == null)
				throw new RuleCompileException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", ParseContext);

			// user, password and authtype must appear all together or not at all; any one or two
			// of them alone is rejected.
			if (!((UserExpression == null && PasswordExpression == null && AuthTypeExpression == null) || (UserExpression != null && PasswordExpression != null && AuthTypeExpression != null)))
				throw new RuleCompileException("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", ParseContext);

			// The same all-or-none rule applies to the three proxy credential attributes.
			if (!((ProxyUserExpression == null && ProxyPasswordExpression == null && ProxyAuthTypeExpression == null) || (ProxyUserExpression != null && ProxyPasswordExpression != null && ProxyAuthTypeExpression != null)))
				throw new RuleCompileException("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", ParseContext);
		}

		/// <summary>
		/// Adds the current record into the list of feeds saved by the call operation.
		/// </summary>
		protected internal void SaveFeed(ExecutionContext parseContext)
		{
			// Nothing is stored when there is neither a feed name nor active paging, or during a
			// cache replay; the replay calls SaveFeed again through ExecuteRecord and would
			// otherwise store each record a second time.
			if ((FeedName == null && (!IsPaged || SkipPaging)) || CacheReplayed)
				return;

			// The first call of a run puts a copy of the e() record at index 0, so record copies
			// start at index 1.
			if (SavedFeeds.n() == 0)
			{
				ResultRecord _tmpList = new ResultRecord(GetDisplayName() + " saved feed - meta");
				_tmpList.sJ(parseContext.e(), false);
				SavedFeeds.o(0, _tmpList);
			}

			try
			{
				// The record from H() is copied into a fresh record with sJ before it is added,
				// giving each stored entry its own object.
				ResultRecord _tmpList = new ResultRecord(GetDisplayName() + " saved_feed");
				_tmpList.sJ(parseContext.H(), false);
				SavedFeeds.Add(_tmpList);
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Controls whether ExecChildren passes H() to wk after the children run; WriteTo also
		/// emits it as the boolean argument.
		/// </summary>
		public void SetExposeValues(bool flag)
		{
			ExposeValues = flag;
		}

		/// <summary>
		/// Writes the formatted operation output to the response stream.
		/// </summary>
		protected internal void WriteOperationOutput(ExecutionContext parseContext)
		{
			ResultRecord s;
			string aj;

			if (Formatter == null || Response == null)
				return;

			// The operation name is set as the operation attribute of the e() record only while
			// the formatter's Nc runs, and the finally block sets it back to null even when the
			// write fails.
			s = parseContext.e();
			s.sK("operation", MagicAttributes.sN("_op", true));
			try
			{
				try
				{
					aj = Formatter.Nc(new BagAdapter(parseContext.e()), null);
					// A result for which PathResolver.n is true writes nothing to the response.
					if (!PathResolver.n(aj))
						Response.QE(ByteConverter.lX(aj));
				}
				catch (IOException ae)
				{
					// An IOException from the write becomes a ConnectionException carrying
					// CryptoException.e of the cause.
					throw new ConnectionException(GetDisplayName(), "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + CryptoException.e(ae));
				}
			}
			finally
			{
				s.sK("operation", (NodeList)null);
			}
		}

		/// <summary>
		/// Writes the formatted feed to the response stream.
		/// </summary>
		protected internal void WriteFeedOutput()
		{
			string __res;

			if (Formatter == null || Response == null)
				return;

			try
			{
				// hI is called once, after the feed has been read and before the last or else
				// section runs.
				__res = Formatter.hI();
				if (!PathResolver.n(__res))
					Response.QE(ByteConverter.lX(__res));
			}
			catch (IOException)
			{
				throw new ConnectionException(GetDisplayName(), "Unable to write feed formatter output to template stream.");
			}
		}

		/// <summary>
		/// Performs the parsing/execution for the specified environment (context) for this
		/// runtime script construct.
		/// </summary>
		public void ApplyTo(ExecutionContext cmwObj)
		{
			// wi receives the nesting level and V receives this statement before the run. A
			// ConnectionException is also passed to k with this statement before it propagates,
			// and q in the finally block runs on every exit.
			cmwObj.wi(CallLevel);
			cmwObj.V(this);
			try
			{
				RunOperation(this, cmwObj);
			}
			catch (ConnectionException retExc)
			{
				cmwObj.k(this, retExc);
				throw;
			}
			finally
			{
				cmwObj.q(this);
			}
		}

		/// <summary>
		/// Performs the parsing/execution for the specified environment (context) for this
		/// runtime script construct.
		/// </summary>
		public static void RunOperation(CallOperation _this, ExecutionContext parseContext)
		{
			try
			{
				// Initialize must come first: it loads LoadedOperation, evaluates the options and
				// pushes the records that the later steps read.
				_this.Initialize(parseContext);
				_this.WriteOperationOutput(parseContext);
				try
				{
					// With a return attribute, the feed comes from a file through ReadFeed instead
					// of from the loaded operation.
					if (_this.ReturnExpression != null)
						_this.ReadFeed(parseContext);
					else
					{
						if (_this.IsPaged)
							_this.PrepareRun(parseContext);
						if (!_this.SkipPaging)
							_this.LoadedOperation.ReadFeed(parseContext, false);
					}
				}
				catch (BreakException) { }
				catch (ConnectionException cmwEx)
				{
					_this.HandleException(cmwEx, parseContext);
				}
				catch (Exception ge)
				{
					// Any other exception becomes a RuleCompileException. For example, op a.rsb
					// gives "Operation a.rsb failed with…", while a null name gives "Operation
					// failed with…".
					string op = _this.MagicAttributes.sN("_op", true);

					if (op == null)
						op = "";
					else
						op += " ";
					throw new RuleCompileException(_this.GetDisplayName(), "Operation " + op + "failed with the error: " + CryptoException.e(ge), _this.ParseContext);
				}
				_this.WriteFeedOutput();

				try
				{
					// Last and else are skipped while an exception is pending. HasRecords turns
					// true for any record, even one outside the paging window, so a run whose
					// records all fall off the page runs last rather than else.
					if (_this.PendingException == null)
					{
						if (_this.HasRecords)
							_this.ExecLast(parseContext);
						else if (!_this.HasRecords)
							_this.ExecElse(parseContext);
					}
				}
				catch (ConnectionException cmwEx)
				{
					_this.HandleException(cmwEx, parseContext);
				}
				// Feed metadata is saved only for a run with no pending exception.
				if ((_this.FeedName != null || (_this.IsPaged && !_this.SkipPaging)) && _this.PendingException == null)
					_this.SaveFeedMetadata(parseContext);

				if (_this.CacheName != null)
				{
					// With a cache name, the key is recorded under that name and CacheReplayed is
					// set, so the following VisitStatement call takes the ExecuteRecord path with
					// the work record instead of storing it.
					_this.MagicAttributes.sg(_this.CacheName, _this.CacheKey);
					_this.CacheReplayed = true;
					_this.VisitStatement(parseContext, _this.WorkBag);
				}
			}
			finally
			{
				// Each undo step mirrors a step in Initialize and is guarded by the flag set right
				// after it, so a failure midway through Initialize undoes only what was done.
				if (_this.FlushOnFinish)
					parseContext.q();

				if (_this.PushInputs)
					parseContext.V();

				if (_this.PushWork)
					parseContext.WD();

				if (_this.WorkScopeName != null)
					parseContext.j().Remove(_this.WorkScopeName);

				if (_this.MetaScopeName != null)
					parseContext.j().Remove(_this.MetaScopeName);

				if (_this.PushMeta)
					parseContext.z();

				// Restores the value that an authtoken attribute may have replaced during the run.
				parseContext.b.k = _this.SavedUser;
				if (_this.PushOptions)
					parseContext.e(_this.Options);

				// The out and meta names are rebound to the plain output and meta records,
				// replacing the work record and meta container bound under the same names during
				// the run.
				if (_this.OutputExpression != null && _this.OutputBag != null)
				{
					string _sName = PathResolver.wB(_this.OutputExpression.B(parseContext));
					parseContext.j().S(_sName, _this.OutputBag);
				}

				if (_this.MetaExpression != null && _this.MetaBag != null)
				{
					string _sName = PathResolver.wB(_this.MetaExpression.B(parseContext));
					parseContext.j().S(_sName, _this.MetaBag);
				}

				// The deferred exception surfaces only after all the cleanup above, so the caller
				// sees the context already restored.
				if (_this.PendingException != null)
					throw _this.PendingException;
			}
		}

		/// <summary>
		/// Executes the script associated with the first event
		/// </summary>
		protected internal void ExecFirst(ExecutionContext parseContext)
		{
			// A delegate, when set, takes precedence over the compiled first section; ExecLast,
			// ExecElse and ExecChildren follow the same rule.
			if (FirstHandler != null)
				FirstHandler.Invoke(parseContext);
			else if (this.FirstBlock != null)
				this.FirstBlock.ApplyTo(parseContext);
		}

		/// <summary>
		/// Executes the script associated with the last event
		/// </summary>
		protected internal void ExecLast(ExecutionContext parseContext)
		{
			if (LastHandler != null)
				LastHandler.Invoke(parseContext);
			else if (this.LastBlock != null)
				this.LastBlock.ApplyTo(parseContext);
		}

		/// <summary>
		/// Executes the script associated with the else event
		/// </summary>
		protected internal void ExecElse(ExecutionContext parseContext)
		{
			if (ElseHandler != null)
				ElseHandler.Invoke(parseContext);
			else if (this.ElseSection != null)
				this.ElseSection.ApplyTo(parseContext);
		}

		/// <summary>
		/// Executes the script associated with the children events
		/// </summary>
		protected internal void ExecChildren(ExecutionContext parseContext)
		{
			if (ChildrenHandler != null)
				ChildrenHandler.Invoke(parseContext);
			else
			{
				// Children still on the parse node after AttachElseBlock are applied in order, and
				// nodes with null UserData are skipped.
				if (ParseContext != null)
				{
					NodeList _children = ParseContext.GetChildren();
					for (int ii = 0; ii < _children.n(); ii++)
					{
						NavigatorNode _childCAD = (NavigatorNode)_children.U(ii);
						ScriptElement _childEventReciever = (ScriptElement)_childCAD.UserData;
						if (_childEventReciever != null)
							_childEventReciever.ApplyTo(parseContext);
					}
				}
				// With ExposeValues on, H() is passed to wk after all children have run.
				if (ExposeValues)
					parseContext.wk(parseContext.H());
			}
		}

		/// <summary>
		/// Performs the parsing for this run-time construct.
		/// </summary>
		public void VisitStatement(ExecutionContext parseContext, ResultRecord inputRef)
		{
			// Counting happens before the paging test, so RecordIndex numbers every record and
			// HasRecords turns true even for dropped ones.
			RecordIndex++;
			HasRecords = true;

			// Page 2 with size 10 keeps indexes 11 to 20, because 11 > (2-1)*10 and 20 <= 2*10.
			// With page 0 and size -1, the bounds are 1 and 0, so every index from 1 up falls
			// outside.
			if (IsPaged && (RecordIndex <= (PageNumber - 1) * PageSize || RecordIndex > PageNumber * PageSize))
				return;

			if (inputRef == null)
				return;

			// While a cache name is set and no replay has started, records are only stored, and
			// they run through ExecuteRecord during the replay.
			if (CacheName != null && !CacheReplayed)
				SaveFeed(parseContext);
			else
				ExecuteRecord(parseContext, inputRef);
		}

		/// <summary>
		/// Performs the main parsing for the feed processing.
		/// </summary>
		protected internal void ExecuteRecord(ExecutionContext parseContext, ResultRecord inputRef)
		{
			// _index is set from RecordIndex only when FeatureFlags.C(10) is true.
			if (FeatureFlags.C(10))
				MagicAttributes.sg("_index", RecordIndex.ToString());

			try
			{
				// The record is pushed with wq and wx here and popped with V and WD in the finally
				// block, so each record gets a matching push and pop.
				parseContext.wq(inputRef);
				parseContext.wx(inputRef);
				// The first section runs before the children of the first record to reach this
				// point, which after paging need not be record 1.
				if (!FirstExecuted)
					ExecFirst(parseContext);
				FirstExecuted = true;
				ExecChildren(parseContext);
				if (Formatter != null && Response != null)
					WriteFormattedOutput(inputRef);

				SaveFeed(parseContext);
			}
			catch (RecordSkipException) { }
			catch (ConnectionException cmwEx)
			{
				HandleException(cmwEx, parseContext);
			}
			finally
			{
				// The nested finally makes the clearing, the pops and the pending rethrow run even
				// when the finally section throws.
				try
				{
					if (FinallySection != null)
						FinallySection.ApplyTo(parseContext);
				}
				finally
				{
					// The record is cleared with hg("*") unless b exists, b.H is true and flag 40
					// is off.
					if (!(parseContext.b != null && parseContext.b.H && !FeatureFlags.C(40)))
						inputRef.hg("*");

					parseContext.V();
					parseContext.WD();
					if (PendingException != null)
					{
						// The field is cleared before the throw, so later records and runs do not
						// see the same exception.
						ConnectionException cmwEx = PendingException;
						PendingException = null;
						throw cmwEx;
					}
				}
			}
		}

		/// <summary>
		/// Writes the formatted output of a record to the response stream.
		/// </summary>
		protected internal void WriteFormattedOutput(ResultRecord inputRef)
		{
			string __res;

			if (Formatter == null || Response == null)
				return;

			try
			{
				// Qs formats a BagAdapter built around ResultRecord.p of the record.
				__res = Formatter.Qs(new BagAdapter(ResultRecord.p(inputRef, false)));
				if (!PathResolver.n(__res))
					Response.QE(ByteConverter.lX(__res));
			}
			catch (IOException ae)
			{
				throw new ConnectionException(GetDisplayName(), "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + CryptoException.e(ae));
			}
		}

		/// <summary>
		/// Passes the exception to the catch handlers of this construct.
		/// </summary>
		protected internal bool HandleException(ConnectionException xeException, ExecutionContext parseContext)
		{
			// A delegate, when set, decides alone. Otherwise each catch rule gets the error in
			// turn until one reports it handled; with two rules where only the second handles it,
			// both run and nothing is left pending.
			if (ExceptionHandler != null)
				return ExceptionHandler.Invoke(xeException, parseContext);

			bool _exceptionHandled = false;
			try
			{
				for (int i = 0; i < Handlers.n(); i++)
				{
					CatchRule nextHandler = (CatchRule)Handlers.i(i);
					nextHandler.SetPendingError(xeException);
					nextHandler.ApplyTo(parseContext);
					if ((_exceptionHandled = nextHandler.IsHandled()))
						break;
				}
			}
			catch (ConnectionException ret)
			{
				PendingException = ret;
				return true;
			}
			if (!_exceptionHandled)
				PendingException = xeException;

			// The rule loop returns true on every path, so callers learn of an unhandled error
			// only through PendingException.
			return true;
		}

		/// <summary>
		/// Prepares the settings, input, output and cache items for a run.
		/// </summary>
		protected internal void Initialize(ExecutionContext parseContext)
		{
			// Saved first, so the finally block can restore the caller's token even when loading
			// the operation fails.
			SavedUser = parseContext.b.k;
			// All per-run state is reset here, so one compiled statement can run many times.
			FirstExecuted = false;
			CacheReplayed = false;
			HasRecords = false;
			PendingException = null;
			RecordIndex = 0;
			PushWork = false;
			PushInputs = false;
			PushMeta = false;
			PushOptions = false;
			FlushOnFinish = false;
			IsPaged = false;
			PageSize = -1;
			PageNumber = 1;

			// The name goes into MagicAttributes before loading, and a load failure is rethrown as
			// a RuleCompileException that adds the cause text from C().
			string _opName = Operation.B(parseContext);
			try
			{
				MagicAttributes.sK("_op", _opName);
				LoadedOperation = PathResolver.U(parseContext, SourceLocation, _opName);
			}
			catch (ConnectionException cmwEx)
			{
				throw new RuleCompileException(GetDisplayName(), "Unable to load the operation " + _opName + "." + cmwEx.C(), ParseContext);
			}
			// A cache name without a feed name uses feed as the feed name.
			if (CacheName != null && FeedName == null)
				FeedName = "feed";

			Options.u = Operation.B(parseContext);
			if (UserExpression != null)
				Options.D = UserExpression.B(parseContext);
			if (PasswordExpression != null)
				Options.dgx = PasswordExpression.B(parseContext);
			// An auth token also replaces b.k on the context for the run; RunOperation restores
			// the value saved above.
			if (AuthTokenExpression != null)
			{
				Options.X = AuthTokenExpression.B(parseContext);
				parseContext.b.k = Options.X;
			}
			if (HttpMethodExpression != null)
				Options.t = HttpMethodExpression.B(parseContext);
			if (AuthTypeExpression != null)
			{
				// basic maps to 0 and digest to 1; this check covers values that were still
				// expressions when the statement was compiled.
				var authtype = AuthTypeExpression.B(parseContext);
				if (TextUtil.e(authtype, "basic"))
					Options.O = 0;
				else if (TextUtil.e(authtype, "digest"))
					Options.O = 1;
				else
					throw new RuleCompileException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ParseContext);
			}
			if (HttpHeadersExpression != null)
				Options.w = HttpHeadersExpression.B(parseContext);
			if (ProxyHostExpression != null)
				Options.Q = ProxyHostExpression.B(parseContext);
			if (ProxyPortExpression != null)
				Options.y = PathResolver.z(ProxyPortExpression.B(parseContext));
			if (ProxyUserExpression != null)
				Options.L = ProxyUserExpression.B(parseContext);
			if (ProxyPasswordExpression != null)
				Options.b = ProxyPasswordExpression.B(parseContext);
			if (ProxyAuthTypeExpression != null)
			{
				var authtype = ProxyAuthTypeExpression.B(parseContext);
				if (TextUtil.e(authtype, "basic"))
					Options.s = 0;
				else if (TextUtil.e(authtype, "digest"))
					Options.s = 1;
				else
					throw new RuleCompileException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", ParseContext);
			}
			if (ProxySslTypeExpression != null)
			{
				// Prefixes on the PathResolver.y form map auto to 0, always to 1, never to 2 and
				// tunnel to 3.
				var prxTyp = ProxySslTypeExpression.B(parseContext);
				prxTyp = PathResolver.y(prxTyp);
				if (prxTyp.StartsWith("auto"))
					Options.C = 0;
				else if (prxTyp.StartsWith("always"))
					Options.C = 1;
				else if (prxTyp.StartsWith("never"))
					Options.C = 2;
				else if (prxTyp.StartsWith("tunnel"))
					Options.C = 3;
				else
					throw new RuleCompileException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", ParseContext);
			}
			// b.F is the default for v, and an sslEnabledProtocols attribute overrides it.
			if (parseContext.b != null)
				Options.v = parseContext.b.F;

			if (SslProtocolsExpression != null)
				Options.v = PathResolver.yX(SslProtocolsExpression.B(parseContext));

			parseContext.S(Options);
			PushOptions = true;

			// A numeric page attribute turns paging on. A page number of 0 or less still sets
			// IsPaged but leaves PageSize at the -1 that Initialize set. With PageSize -1 the
			// window check filters no record.
			if (PageExpression != null)
			{
				string _res = PageExpression.B(parseContext);
				if (PathResolver.wG(_res))
				{
					PageNumber = PathResolver.z(_res);
					if (PageNumber > 0)
					{
						PageSize = 10;
						if (PageSizeExpression != null)
						{
							var _pageSize = PageSizeExpression.B(parseContext);
							int _ApageSize;
							if ((_ApageSize = PathResolver.z(_pageSize)) > 0)
								PageSize = _ApageSize;
						}
					}
					IsPaged = true;
				}
			}
			// pagesize alone also turns paging on, with page 1; it re-reads page and falls back to
			// 10 when the size is not positive. For example, page 3 with pagesize 0 gives
			// PageNumber 3 and PageSize 10.
			if (PageSizeExpression != null)
			{
				var _res = PageExpression != null ? PageExpression.B(parseContext) : "1";
				if (PathResolver.wG(_res))
					PageNumber = PathResolver.z(_res);
				else
					PageNumber = 1;
				var _pageSize = PageSizeExpression.B(parseContext);
				int _ApageSize;
				if ((_ApageSize = PathResolver.z(_pageSize)) > 0)
					PageSize = _ApageSize;
				else
					PageSize = 10;
				IsPaged = true;
			}
			if (FormatExpression != null)
				Formatter = parseContext.d(FormatExpression.B(parseContext));

			parseContext.wV(this);

			// From here on, RunOperation's finally block calls q.
			FlushOnFinish = true;
			Response = parseContext.o();
			// The work record lives under a scope name that wp builds from OutputName, and
			// RunOperation's finally block removes it again.
			WorkScopeName = parseContext.wp(OutputName);
			WorkBag = parseContext.n(WorkScopeName);
			if (IgnorePrefixes != null)
			{
				// ignoreprefix is split on commas and applied to the work record through U only
				// when the list is not empty.
				var _ignorespecialvars = PathResolver.Bf(IgnorePrefixes, ",");
				if (_ignorespecialvars.n() > 0)
					WorkBag.U(_ignorespecialvars);
			}
			WorkBag.hY();
			WorkBag.hc(MagicAttributes);
			MetaScopeName = parseContext.wp(MetaName);
			MetaContainer = parseContext.n(MetaScopeName);
			if (InputExpression != null)
			{
				// The in value may name several items; they are read from last to first, and every
				// name and value of each is copied into a new input record. A name that resolves
				// to no item raises RuleCompileException.
				var _inRefs = PathResolver.Bf(InputExpression.B(parseContext), null);
				InputBag = new ResultRecord(GetDisplayName() + " input_reference");
				for (int ii = _inRefs.n() - 1; ii >= 0; ii--)
				{
					ResultRecord _curINCons = parseContext.y((string)_inRefs.i(ii));

					if (_curINCons == null)
						throw new RuleCompileException(GetDisplayName(), "Item " + InputExpression.B(parseContext) + " used as an input item does not exist.", ParseContext);

					var _varNames = _curINCons.sb("*", true);
					for (int _nameInd = 0; _nameInd < _varNames.n(); _nameInd++)
					{
						var _varName = (string)_varNames.i(_nameInd);
						var _varValue = _curINCons.ss(_varName, true);
						InputBag.sK(_varName, _varValue);
					}
				}
			}

			if (OutputExpression != null)
			{
				// The out item gets its record, which is merged into the work record, and the out
				// name is bound to the work record for the duration of the run.
				string _consName = PathResolver.wB(OutputExpression.B(parseContext));
				this.OutputBag = parseContext.n(_consName);
				WorkBag.hc(this.OutputBag);
				parseContext.j().S(_consName, WorkBag);
			}
			if (MetaExpression != null)
			{
				// The meta item follows the same pattern: its record goes into the meta container,
				// which is bound under the meta name for the run.
				string _consName = PathResolver.wB(MetaExpression.B(parseContext));
				MetaBag = parseContext.n(_consName);
				MetaContainer.hc(MetaBag);
				parseContext.j().S(_consName, MetaContainer);
			}

			if (FeedName != null || IsPaged)
			{
				this.SavedFeeds = new NodeList();
				// For feed name feed and op a.rsb, the key is feed/a.rsb; a non-empty parameter
				// string x=1 makes it feed/a.rsb?x=1, or appends it with & if the key already
				// holds a question mark.
				this.CacheKey = FeedName + "/" + Operation.B(parseContext);

				string _pValues = PathResolver.G(parseContext.k());
				if (!_pValues.Equals(""))
				{
					int _qmarkLocation = this.CacheKey.IndexOf('?');
					this.CacheKey = this.CacheKey + (_qmarkLocation == -1 ? "?" : "&") + _pValues;
				}

				// The local memory prefix is added after PathResolver.wt is applied to the key.
				this.CacheKey = "rsbcache://local/mem/" + PathResolver.wt(this.CacheKey);
			}

			if (InputBag != null)
			{
				parseContext.wq(InputBag);
				PushInputs = true;
			}
			if (WorkBag != null)
			{
				parseContext.wx(WorkBag);
				PushWork = true;
			}
			if (MetaContainer != null)
			{
				parseContext.wU(MetaContainer);
				PushMeta = true;
			}
			// The value from k() is merged into the work record last, after all the pushes.
			WorkBag.hc(parseContext.k());
		}

		protected internal void PrepareRun(ExecutionContext parseContext)
		{
		}

		/// <summary>
		/// Reads the feed from the file given as return value and passes each item to the output.
		/// </summary>
		protected internal void ReadFeed(ExecutionContext a)
		{
			// The FeedCache is set to merging state, cached mode and feed keys, and reads the file
			// named by the return value as resolved by PathResolver.p.
			var _diff = new FeedCache(PathResolver.V(SourceDirectory), Operation.B(a));
			_diff.State = FeedCache.StateMerging;
			_diff.CacheMode = FeedCache.ModeCached;
			_diff.FileName = PathResolver.p(a, ReturnExpression.B(a));
			_diff.UseFeedKey = true;
			_diff.ProcessDefault(a);

			// Items start at index 1, so the item at index 0 is not passed on. Each item fills the
			// work record, which goes to wd and is then cleared so that values do not carry into
			// the next item.
			for (int pairIndex = 1; pairIndex < _diff.GetCount(); pairIndex++)
			{
				WorkBag.sJ(_diff.GetItem(pairIndex), false);
				a.wd(WorkBag);
				WorkBag.hg("*");
			}
		}

		/// <summary>
		/// Moves a catch, else, first, last or finally sibling off the parse node, so ExecChildren
		/// and WriteCode do not run it as an ordinary child. A second else, first or last replaces
		/// the earlier one; a second finally is an error, thrown before the node is removed.
		/// </summary>
		public void AttachElseBlock(NavigatorNode _sibling)
		{
			if (_sibling.UserData is CatchRule)
			{
				ParseContext.RemoveChild(_sibling);
				Handlers.t(_sibling.UserData);
			}
			else if (_sibling.UserData is ElseSectionType)
			{
				ParseContext.RemoveChild(_sibling);
				this.ElseSection = (ElseSectionType)_sibling.UserData;
			}
			else
			{
				if (_sibling.UserData is FirstElement)
				{
					ParseContext.RemoveChild(_sibling);
					this.FirstBlock = (FirstElement)_sibling.UserData;
				}
				else
				{
					if (_sibling.UserData is LastElement)
					{
						ParseContext.RemoveChild(_sibling);
						this.LastBlock = (LastElement)_sibling.UserData;
					}
					else if (_sibling.UserData is FinallyElement)
					{
						if (FinallySection == null)
							FinallySection = (FinallyElement)_sibling.UserData;
						else
							throw new RuleCompileException(KeywordDescriptor.EnsurePrefix(GetDisplayName(), "script"), KeywordDescriptor.EnsurePrefix(GetDisplayName(), "finally") + " can not be repeated within a " + KeywordDescriptor.EnsurePrefix(GetDisplayName(), "script") + " section.", ParseContext);
						ParseContext.RemoveChild(_sibling);
					}
				}
			}
		}

		/// <summary>
		/// Saves the feed results to a cache variable using the cache coordinates provided
		/// </summary>
		protected internal void SaveFeedMetadata(ExecutionContext a)
		{
			AttributeSpec _DBStoreReg;

			// The _feeds scope maps the spec's C member to the cache key, and a.v stores the saved
			// records under that key; with paging but no feed name, nothing is saved here.
			if (FeedName != null)
			{
				_DBStoreReg = PathResolver.wV(FeedName);
				var _varNameSpace = a.n("_feeds");
				_varNameSpace.sc(_DBStoreReg.C, CacheKey);
				a.v.S(CacheKey, SavedFeeds);
			}
		}

		/// <summary>
		/// Returns the tag name of this run-time script construct.
		/// </summary>
		public string GetDisplayName()
		{
			return TagName;
		}

		/// <summary>
		/// Writes this construct as generated code.
		/// </summary>
		public void WriteTo(ICodeWriter writer)
		{
			// Three writer types get full output, while any other writer only gets the display
			// name through y.
			if (writer is CodeWriter)
				WriteCode((CodeWriter)writer);
			else if (writer is CSharpCallEmitter)
				WriteCSharp((CSharpCallEmitter)writer);
			else if (writer is ScriptCallEmitter)
				WriteScript((ScriptCallEmitter)writer);
			else
				writer.y(GetDisplayName());
		}

		private void WriteCode(CodeWriter writer)
		{
			if (ParseContext != null)
				writer.i(ParseContext).k();
			// Emits an Exec call with the attribute expressions as arguments in a fixed order; the
			// two string literals name getWorkingDirectory() and getFileBeingParsed().
			writer.U("RSBCallKeyWord.Exec(");
			writer.e("RSBCallKeyWord", new object[] {
				this.GetDisplayName(), this.Operation, this.InputExpression, this.OutputExpression, this.MetaExpression, this.ReturnExpression,
				this.FormatExpression, this.FeedName, this.PageExpression, this.IgnorePrefixes, this.UserExpression, this.AuthTokenExpression,
				this.HttpMethodExpression, this.PasswordExpression, this.SeparatorExpression, this.HttpHeadersExpression, this.AuthTypeExpression,
				this.PageSizeExpression, "getWorkingDirectory()", "getFileBeingParsed()", this.ProxyHostExpression, this.ProxyPortExpression,
				this.ProxyUserExpression, this.ProxyPasswordExpression, this.ProxyAuthTypeExpression, this.ProxySslTypeExpression,
				this.ExposeValues, this.SslProtocolsExpression });

			NodeList _children = ParseContext.GetChildren();

			// A body is written only when some section exists. Each of the five slots (first,
			// children, last, else, exception handler) writes either a method or a null
			// placeholder, so argument positions stay fixed; with no section, the five nulls are
			// written at once.
			if (this.FirstBlock != null || _children.n() > 0 || this.LastBlock != null || this.ElseSection != null || this.Handlers.n() > 0)
			{
				writer.p(1).U("/*@*/) {/*@*/").k().S();
				if (this.FirstBlock != null)
				{
					writer.U("/*@*/protected void execFirst/*@*//*#, delegate#*/(RSBIntContext ").U(writer.y()).U(") throws RSBException {").k().S();
					this.FirstBlock.WriteTo(writer);
					writer.C().U("}").k();
					writer.L();
				}
				else
				{
					writer.U("/*#, null#*/");
				}
				if (_children.n() > 0)
				{
					writer.U("/*@*/protected void execChildren/*@*//*#, delegate#*/(RSBIntContext ").U(writer.y()).U(") throws RSBException {").k().S();
					var _childrenEnum = _children.U();
					while (_childrenEnum.YK())
					{
						var _child = (NavigatorNode)_childrenEnum.Yg();
						var _childJDGrammarExecObj = (ScriptElement)_child.UserData;
						if (_childJDGrammarExecObj != null)
							_childJDGrammarExecObj.WriteTo(writer);
					}
					writer.C().U("}").k();
					writer.L();
				}
				else
				{
					writer.U("/*#, null#*/");
				}
				if (this.LastBlock != null)
				{
					writer.U("/*@*/protected void execLast/*@*//*#, delegate#*/(RSBIntContext ").U(writer.y()).U(") throws RSBException {").k().S();
					this.LastBlock.WriteTo(writer);
					writer.C().U("}").k();
					writer.L();
				}
				else
				{
					writer.U("/*#, null#*/");
				}
				if (this.ElseSection != null)
				{
					writer.U("/*@*/protected void execElse/*@*//*#, delegate#*/(RSBIntContext ").U(writer.y()).U(") throws RSBException {").k().S();
					this.ElseSection.WriteTo(writer);
					writer.C().U("}").k();
					writer.L();
				}
				else
				{
					writer.U("/*#, null#*/");
				}
				if (this.Handlers.n() > 0)
				{
					// The generated handler runs each catch rule's code, rethrows exr unless
					// caughtEx was set, and returns true.
					writer.U("/*@*/protected boolean processException/*@*//*#, delegate#*/(RSBException " + ((ICodeWriter)writer).e("exr") + ", RSBIntContext ").U(writer.y()).U(") throws RSBException {").k().S();
					writer.U("boolean ").U(((ICodeWriter)writer).e("caughtEx")).U(" = false").U();
					writer.U("/*##if !OFFICE365#*/").k();
					for (int i = 0; i < this.Handlers.n(); i++)
					{
						CatchRule nextHandler = (CatchRule)this.Handlers.i(i);
						nextHandler.WriteTo(writer);
					}
					writer.U("/*##endif#*/").k();
					writer.U("if(!").U(writer.a("caughtEx")).U(") throw ").U(writer.a("exr")).U();
					writer.U("return true").U();
					writer.C().U("}").k().k();
					writer.L("caughtEx");
					writer.L("exr");
					writer.L();
				}
				else
				{
					writer.U("/*#, null#*/");
				}
				writer.C().U("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				writer.p(1).U("/*#, null, null, null, null, null#*/)");
			}
			writer.U(", ").U(writer.B()).U(")").U();
		}

		private void WriteCSharp(CSharpCallEmitter _cg)
		{
			// When W is false, the operation is a literal written in quotes from B(null);
			// otherwise its expression text goes inside Eval. Literal op a.rsb with ExposeValues
			// false emits .Call("a.rsb", false) after the prefix from B, and ToLower only affects
			// the appended flag text.
			if (!Operation.W())
			{
				_cg.U(_cg.B());
				_cg.U(".Call(\"");
				_cg.U(this.Operation.B(null));
				_cg.U(("\", " + this.ExposeValues).ToLower());
				_cg.U(")");
				_cg.U();
			}
			else
			{
				_cg.U(_cg.B());
				_cg.U(".Call(");
				_cg.U(_cg.B());
				_cg.U("Eval(");
				_cg.U(this.Operation.ToString());
				_cg.U(("), " + this.ExposeValues).ToLower());
				_cg.U(")");
				_cg.U();
			}
		}

		private void WriteScript(ScriptCallEmitter _cg)
		{
			// Same shape as WriteCSharp, using lowercase call and eval.
			if (!Operation.W())
			{
				_cg.U(_cg.B());
				_cg.U(".call(\"");
				_cg.U(this.Operation.B(null));
				_cg.U(("\", " + this.ExposeValues).ToLower());
				_cg.U(")");
				_cg.U();
			}
			else
			{
				_cg.U(_cg.B());
				_cg.U(".call(");
				_cg.U(_cg.B());
				_cg.U("eval(");
				_cg.U(this.Operation.ToString());
				_cg.U(("), " + this.ExposeValues).ToLower());
				_cg.U(")");
				_cg.U();
			}
		}
	}
}
