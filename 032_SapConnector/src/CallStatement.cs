/*
 * Runs one rsb:call element against an ExecutionContext. The constructor turns the element's
 * attributes into expressions and rejects bad combinations. On each run, Prepare evaluates those
 * expressions, loads the operation and pushes HTTP settings, a call scope and input, result and
 * meta items; BindTable then drives the operation and undoes each push in its finally block.
 * ProcessItem handles each result row by applying paging and running the element's child binders
 * through RunChildren, which also writes formatted output and collects rows for feed caching.
 * Errors from children go through HandleError to the catch handlers, and an unhandled one is kept
 * in PendingError and rethrown after cleanup.
 */
using System;
using System.IO;
using System.Text;
namespace SapConnector
{
	internal class CallStatement : ITableBinder, IRowHandler, IScriptNode
	{
		protected internal string MetaName = null;
		protected internal string OutputName = null;
		protected internal ColumnIndex CatchHandlers;
		protected internal ValueExpression AuthTypeExpression = null;
		protected internal FinallyStatement FinallyBlock = null;
		/// <summary>
		/// When true, RunChildren emits the context's current item after the children have run;
		/// SetSuppressOutput writes this flag directly.
		/// </summary>
		private bool emitCurrentItem = false;
		public string CacheKey = null;
		protected internal bool IsCached = false;
		protected internal string PendingName = null;
		protected internal ITableBinder ScriptSection = null;
		protected internal bool IsRunning;
		protected internal bool HasEmittedItem = false;
		protected internal string FeedName = null;
		protected internal ValueExpression ReturnExpression;
		protected internal ItemFilter PreFilter = null;
		protected internal ValueExpression PageExpression;  // Page
		protected internal ValueExpression PageSizeExpression;
		protected internal OutputFormatter Formatter = null;
		protected internal ValueExpression InputExpression;
		protected internal ColumnBuilder InputReference;
		protected internal ColumnBuilder MetaNode;
		protected internal ValueExpression MetaExpression;  // Meta
		protected internal ValueExpression HttpMethodExpression;    // Method
		protected internal XmlElement OwnerElement;
		protected internal ValueExpression FormatExpression = null;  //RSFormat
		protected internal bool UseCache = false;
		protected internal ColumnBuilder MetaExpressionNode = null;  // _meta
		/// <summary>
		/// Item that was bound under the output name before Prepare rebound that name; BindTable's
		/// finally puts it back.
		/// </summary>
		protected internal ColumnBuilder ItemNode = null;  // output_item back-reference
		/// <summary>
		/// 1-based count of rows seen in this run, counted before paging and null checks; it also
		/// feeds the _index magic attribute.
		/// </summary>
		protected internal int ItemIndex = 0;
		protected internal TransformStep Transform = null;
		protected internal int Depth = 1;
		protected internal ColumnBuilder MagicAttributes = new ColumnBuilder("rsb:call magicattrs");  // magic attributes
		protected internal ColumnBuilder ResultNode = null;
		public string MetaFieldName = "_meta";  // meta delivery
		public ITableCursor Operation = null;
		protected internal ValueExpression OutputExpression = null;
		public ValueExpression OperationExpression;  // op
		public string OutputFieldName = "_out";  // output delivery
		/// <summary>
		/// Paging window: a paged run keeps rows with ItemIndex in ((PageCount-1)*PageSize,
		/// PageCount*PageSize].
		/// </summary>
		protected internal int PageCount = 1;
		protected internal int PageSize = -1;  // Items
		protected internal bool IsPaged = false;
		/// <summary>
		/// Error that no catch handler took, or that a handler threw; it is rethrown after the
		/// context has been unwound.
		/// </summary>
		protected internal RfcException PendingError = null;
		protected internal ValueExpression HttpHeadersExpression;   // http:headers
		protected internal ValueExpression PasswordExpression;  // http:password
		protected internal bool IsScopeOpen = false;
		protected internal InputByteStream ResponseStream = null;
		protected internal ValueExpression UserExpression;  // http:user
		protected internal bool HasInputReference = false;
		protected internal bool HasResultNode = false;
		protected internal ValueExpression AuthTokenExpression;  // http:authtoken
		protected internal bool HasMetaNode = false;
		/// <summary>
		/// Rows saved for the feed cache; when present, index 0 holds a copy of the meta item and
		/// the rows follow in order.
		/// </summary>
		protected internal ColumnIndex CachedFeedItems = null;      // list of generated feeds
		protected internal string CacheUrl = null;
		private string ignorePrefix;
		private string previousToken = null;
		private HttpSettings httpSettings = new HttpSettings();
		private bool hasHttpSettings = false;
		private ValueExpression separatorExpression = null;
		private ValueExpression proxyHostExpression = null;  // proxy:host
		private ValueExpression proxyPortExpression = null;    // proxy:port
		private ValueExpression proxyUserExpression = null;    // proxy:user
		private ValueExpression proxyPasswordExpression = null;  // proxy:password
		private	ValueExpression proxyAuthTypeExpression = null;    // proxy:authtype
		private ValueExpression proxySslTypeExpression = null;  // proxy:ssltype

		public CallStatement()
        {

        }

		public CallStatement(XmlElement element)
		{
			IsRunning = false;
			OwnerElement = element;
			CatchHandlers = new ColumnIndex();
			Depth = OwnerElement.SiblingOrder;
			ValueExpression meta;
			KeyEnumerator attributes;
			XmlAttribute attribute;
			string name, value;
			ParameterDefinition definition;

			meta = new ValueExpression("_meta", OwnerElement);
			MetaExpression = meta;
			attributes = element.Attributes.Enumerate();
			while (attributes.HasNext())
			{
				attribute = (XmlAttribute)attributes.Next();
				name = attribute.GetLocalName();
				value = attribute.GetValue();

				// Attributes with an empty value are skipped, so they neither set an expression
				// nor count as unknown.
				if (TypeLookup.IsNullOrEmpty(value))
				{
					// Nothing in this case.
				}
				else if (name.ToLower().StartsWith("op"))
				{
					OperationExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "in") || StringSlicer.EqualsIgnoreCase(name, "input"))
				{
					InputExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "out") || StringSlicer.EqualsIgnoreCase(name, "output"))
				{
					OutputExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "meta"))
				{
					meta = new ValueExpression(value, OwnerElement);
					MetaExpression = meta;
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "return") || StringSlicer.EqualsIgnoreCase(name, "diff"))
				{
					ReturnExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "format"))
				{
					FormatExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "cache") || StringSlicer.EqualsIgnoreCase(name, "save"))
				{
					// The cache or save value must parse as a plain parameter name, not an indexed
					// or wildcard one; only its base name is kept.
					definition = TypeLookup.ParseParameter(value);
					if (definition == null || definition.IsIndexed || definition.IsWildcard)
						throw new RsbException("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, OwnerElement);

					FeedName = definition.BaseName;
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "page"))
				{
					PageExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "ignoreprefix"))
				{
					ignorePrefix = value;
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "user"))
				{
					UserExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "authtoken"))
				{
					AuthTokenExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "httpMethod"))
				{
					HttpMethodExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "password"))
				{
					PasswordExpression = new ValueExpression(value, OwnerElement);
				}
				else if (name.StartsWith("sep"))
				{
					separatorExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "http_headers"))
				{
					HttpHeadersExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "authtype"))
				{
					AuthTypeExpression = new ValueExpression(value, OwnerElement);

					// A literal value is checked here; a dynamic value is checked again when
					// Prepare evaluates it.
					if (!(AuthTypeExpression.IsDynamic() || StringSlicer.EqualsIgnoreCase(value, "basic") || StringSlicer.EqualsIgnoreCase(value, "digest")))
						throw new RsbException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "pagesize"))
				{
					PageSizeExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "item"))
				{
					// This only sees in or out attributes that came earlier in enumeration order;
					// an in or out that comes after item overwrites the value set here.
					if (!(InputExpression == null && OutputExpression == null))
					{
						throw new RsbException("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", OwnerElement);
					}

					InputExpression = new ValueExpression(value, OwnerElement);
					OutputExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "proxyHost"))
				{
					proxyHostExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "proxyPort"))
				{
					proxyPortExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "proxyuser"))
				{
					proxyUserExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "proxyPassword"))
				{
					proxyPasswordExpression = new ValueExpression(value, OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "proxyAuthType"))
				{
					proxyAuthTypeExpression = new ValueExpression(value, OwnerElement);

					if (!(proxyAuthTypeExpression.IsDynamic() || StringSlicer.EqualsIgnoreCase(value, "basic") || StringSlicer.EqualsIgnoreCase(value, "digest")))
						throw new RsbException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", OwnerElement);
				}
				else if (StringSlicer.EqualsIgnoreCase(name, "proxySSLType"))
				{
					proxySslTypeExpression = new ValueExpression(value, OwnerElement);

					// Lowercased only for the prefix test; the expression above keeps the original
					// text.
					value = value.ToLower();

					if (!(proxySslTypeExpression.IsDynamic() || value.StartsWith("auto") || value.StartsWith("always") || value.StartsWith("never") || value.StartsWith("tunnel")))
						throw new RsbException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", OwnerElement);
				}
				else
				{
					throw new RsbException("rsb:call", "Unknown keyword parameter " + name + ".", OwnerElement);
				}
			}

			// Operation is still null at this point of the constructor, so in practice the op
			// attribute is required.
			if (!(Operation != null || OperationExpression != null))
			{
				throw new RsbException("rsb:call", "The parameter op must be specified.", OwnerElement);
			}

			if (!(HttpMethodExpression == null || InputExpression != null))
			{
				throw new RsbException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", OwnerElement);
			}

			// Credentials are all or nothing: user, password and authtype must all be present or
			// all absent.
			if (!((UserExpression == null && PasswordExpression == null && AuthTypeExpression == null) || (UserExpression != null && PasswordExpression != null && AuthTypeExpression != null)))
			{
				throw new RsbException("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", OwnerElement);
			}

			if (!((proxyUserExpression == null && proxyPasswordExpression == null && proxyAuthTypeExpression == null) || (proxyUserExpression != null && proxyPasswordExpression != null && proxyAuthTypeExpression != null)))
			{
				throw new RsbException("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", OwnerElement);
			}
		}

		public void SetSuppressOutput(bool value)
		{
			emitCurrentItem = value;
		}

		protected internal void SaveFeed(ExecutionContext context)
		{
			// Rows are collected when a feed name exists, or for a paged run that does not use the
			// cache, and never once IsCached is set.
			if ((FeedName != null || (IsPaged && !UseCache)) && !IsCached)
			{
				ColumnBuilder feedItem;

				// The first saved entry is a copy of the meta item, inserted ahead of any rows.
				if (CachedFeedItems.Count() == 0)
				{
					feedItem = new ColumnBuilder("rsb:call saved feed - meta");
					feedItem.CopyFrom(context.GetMetaItem(), false);
					CachedFeedItems.Insert(0, feedItem);
				}

				// If copying the current item fails, the exception is swallowed and that row is
				// simply missing from the saved list.
				try
				{
					feedItem = new ColumnBuilder("rsb:call saved_feed");
					feedItem.CopyFrom(context.GetCurrentItem(), false);
					CachedFeedItems.Add(feedItem);
				}
				catch (System.Exception)
				{
				}
			}
		}

		protected internal void WriteFormattedOutput(ExecutionContext context)
		{
			if (Formatter != null && ResponseStream != null)
			{
				ColumnBuilder metaItem;
				string header;

				metaItem = context.GetMetaItem();

				// The operation name is attached to the meta item only while the header is
				// formatted; the finally block clears it again.
				metaItem.SetAttribute("operation", MagicAttributes.GetValue("_op", true));
				try
				{
					header = Formatter.FormatHeader(new RecordColumn(context.GetMetaItem()), null);
					if (!TypeLookup.IsNullOrEmpty(header))
					{
						ResponseStream.Write(BufferUtil.GetBytes(header));
					}
				}
				catch (IOException exception)
				{
					// I/O failures are rethrown as RfcException, so BindTable passes them to
					// HandleError rather than wrapping them as RsbException.
					throw new RfcException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + ExceptionText.GetMessage(exception));
				}
				finally
				{
					metaItem.SetAttribute("operation", (ColumnIndex)null);
				}
			}
		}

		protected internal void FlushFeedOutput()
		{
			if (Formatter != null && ResponseStream != null)
			{
				string footer;

				try
				{
					footer = Formatter.FormatFooter();
					if (!TypeLookup.IsNullOrEmpty(footer))
					{
						ResponseStream.Write(BufferUtil.GetBytes(footer));
					}
				}
				catch (IOException)
				{
					throw new RfcException("rsb:call", "Unable to write feed formatter output to template stream.");
				}
			}
		}

		public virtual void BindTable(ExecutionContext context)
		{
			RfcException error;

			// The outer try guarantees that the finally block below unwinds everything Prepare
			// pushed, even when Prepare itself throws partway through.
			try
			{
				Prepare(context);
				WriteFormattedOutput(context);

				try
				{
					// With a return expression, rows come from a separate feed request; otherwise
					// the loaded operation's cursor is opened, unless the cache is in use.
					if (ReturnExpression != null)
					{
						ProcessFeedItems(context);
					}
					else
					{
						if (IsPaged)
							OnBegin(context);

						if (!UseCache)
							Operation.SetCursorOpen(context, false);
					}
				}
				catch (BreakSignal)
				{
				}
				catch (RfcException caught)
				{
					error = caught;
					// Routed to the catch handlers; if none takes the error, it lands in
					// PendingError and the follow-up steps below are skipped.
					if (!((object)error is BreakSignal)) {
						HandleError(context, error);
					}
				}
				catch (System.Exception exception)
				{
					// Any other exception becomes an RsbException naming the operation, for
					// example an _op of GetOrders gives "Operation GetOrders failed with the
					// error: ...", and with no _op the text reads "Operation failed with ...".
					string operation = MagicAttributes.GetValue("_op", true);

					if (operation == null)
					{
						operation = "";
					}
					else
					{
						operation += " ";
					}
					throw new RsbException("rsb:call", "Operation " + operation + "failed with the error: " + ExceptionText.GetMessage(exception), OwnerElement);
				}

				FlushFeedOutput();

				try
				{
					if (PendingError == null)
					{
						// IsRunning is set by ProcessItem, so the transform runs only after at
						// least one row, and the script section only when there were no rows.
						if (IsRunning && Transform != null)
						{
							Transform.BindTable(context);
						}

						if (!(IsRunning) && ScriptSection != null)
						{
							ScriptSection.BindTable(context);
						}
					}
				}
				catch (RfcException caught)
				{
					error = caught;
					HandleError(context, error);
				}

				if ((FeedName != null || (IsPaged && !UseCache)) && PendingError == null)
				{
					SaveFeedCache(context);
				}

				// With a cache key, the cache URL is published under that key, and the result item
				// is then run once through ProcessItem. Because IsCached is now true, that call
				// reaches RunChildren instead of SaveFeed.
				if (CacheKey != null)
				{
					MagicAttributes.SetValue(CacheKey, CacheUrl);
					IsCached = true;
					ProcessItem(context, ResultNode);
				}
			}
			finally
			{
				// Each pop is guarded by the flag set when the matching push happened, so a run
				// that failed early unwinds only what it actually pushed.
				if (IsScopeOpen)
				{
					context.EndCall();
				}

				if (HasInputReference)
				{
					context.PopInput();
				}

				if (HasResultNode)
				{
					context.PopResult();
				}

				if (!(OutputName == null))
				{
					context.GetItems().Remove(OutputName);
				}

				if (!(MetaName == null))
				{
					context.GetItems().Remove(MetaName);
				}

				if (HasMetaNode)
				{
					context.PopMeta();
				}

				// Restores the token saved at the start of Prepare, undoing any authtoken override
				// made for this call.
				context.Credentials.AuthToken = previousToken;
                if (hasHttpSettings)
                    context.PopHttpSettings(httpSettings);

				// Rebinds the output and meta names to the items they held before Prepare replaced
				// them with this call's nodes.
				if (OutputExpression != null && ItemNode != null)
				{
					string itemName = TypeLookup.NormalizeItemName(OutputExpression.Evaluate(context));

					context.GetItems().Put(itemName, ItemNode);
				}

				if (MetaExpression != null && MetaExpressionNode != null)
				{
					string itemName = TypeLookup.NormalizeItemName(MetaExpression.Evaluate(context));

					context.GetItems().Put(itemName, MetaExpressionNode);
				}

				// Thrown last so the context is fully restored before the error reaches the
				// caller.
				if (PendingError != null)
				{
					throw PendingError;
				}
			}
		}

		public void ProcessItem(ExecutionContext context, ColumnBuilder item)
		{
			ItemIndex++;
			IsRunning = true;

			// Example: page 3 with page size 10 keeps rows 21 to 30 and returns early for all
			// others. When page is 0 and no page size is given, PageSize stays -1 and the window
			// (1, 0] keeps no row.
			if (!(!IsPaged || ItemIndex > (PageCount - 1) * PageSize && !(ItemIndex > PageCount * PageSize)))
			{
				return;
			}

			if (item == null)
			{
				return;
			}

			// On the first pass of a cache-keyed call, rows are only collected; the children run
			// later, when BindTable replays with IsCached set.
			if (CacheKey != null && !IsCached)
			{
				SaveFeed(context);
			}
			else
			{
				RunChildren(context, item);
			}
		}

		protected internal void RunChildren(ExecutionContext context, ColumnBuilder item)
		{
			MagicAttributes.SetValue("_index", ItemIndex + "");
			try
			{
				// The first row of a run gets an empty separator and every later row gets the
				// evaluated or default one; for example, three rows get "", ",", ",".
				string separator = ",";
				if (separatorExpression != null)
				{
					separator = separatorExpression.Evaluate(context);
				}

				context.PushInput(item);
				context.PushResult(item);
				// HasEmittedItem is reset in Prepare, so the pre-filter runs once per BindTable,
				// before the children of the first row.
				if (!HasEmittedItem)
				{
					if (PreFilter != null)
					{
						PreFilter.BindTable(context);
					}

					separator = "";
				}
				HasEmittedItem = true;
				MagicAttributes.SetAttribute("_separator", separator);


				// Catch, script, filter, transform and finally children were removed from this
				// list by HandleRow, so only ordinary binders run here.
				ColumnIndex children = OwnerElement.GetChildren();
				KeyEnumerator enumerator = children.Enumerate();

				while (enumerator.HasNext())
				{
					XmlElement child = (XmlElement)enumerator.Next();
					ITableBinder binder = (ITableBinder)child.Tag;

					if (binder != null)
					{
						binder.BindTable(context);
					}
				}

				if (emitCurrentItem)
				{
					context.Emit(context.GetCurrentItem());
				}

				if (Formatter != null && ResponseStream != null)
				{
					WriteFormattedItem(item);
				}

				SaveFeed(context);
			}
			catch (ContinueSignal)
			{
			}
			catch (RfcException error)
			{
				HandleError(context, error);
			}
			finally
			{
				try
				{
					if (FinallyBlock != null)
					{
						FinallyBlock.BindTable(context);
					}
				}
				finally
				{
					// The row item is emptied and the two pushes made above are popped, even when
					// the finally block throws.
					item.Clear("*");
					context.PopInput();
					context.PopResult();
					if (PendingError != null)
					{
						// PendingError is cleared before it is thrown, so BindTable's finally does
						// not throw the same error a second time.
						RfcException pending = PendingError;
						PendingError = null;
						throw pending;
					}
				}
			}
		}

		protected internal void WriteFormattedItem(ColumnBuilder item)
		{
			if (Formatter != null && ResponseStream != null)
			{
				string formatted;

				try
				{
					// The formatter receives a copy of the row, and the row itself is cleared
					// afterwards in RunChildren.
					formatted = Formatter.FormatItem(new RecordColumn(ColumnBuilder.Copy(item, false)));
					if (!TypeLookup.IsNullOrEmpty(formatted))
					{
						ResponseStream.Write(BufferUtil.GetBytes(formatted));
					}
				}
				catch (IOException exception)
				{
					throw new RfcException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + ExceptionText.GetMessage(exception));
				}
			}
		}

		/// <summary>
		/// Offers the error to each catch handler in declaration order, and the first one that
		/// matches stops the search. If a handler throws, its error becomes pending. When no
		/// handler caught or threw, the original error is what stays pending.
		/// </summary>
		protected internal void HandleError(ExecutionContext context, RfcException error)
		{
			bool handled = false;
			int index;
			CatchHandler handler;

			try
			{
				index = 0;
				while (index < CatchHandlers.Count())
				{
					handler = (CatchHandler)CatchHandlers.Get(index);

					// Capture also resets the handler's caught flag, so each handler reports only
					// on this error.
					handler.Capture(error);
					handler.BindTable(context);

					if ((handled = handler.IsCaught()) == true)
					{
						break;
					}
					index++;
				}
			}
			catch (RfcException failure)
			{
				PendingError = failure;
				handled = true;
			}
			if (!(handled))
			{
				PendingError = error;
			}
		}

		protected internal void Prepare(ExecutionContext context)
		{
			// Saved first, so BindTable's finally can always restore the caller's token.
			previousToken = context.Credentials.AuthToken;
			context.CheckCancelled();
			context.SetPosition(Depth);

			// The same instance runs many times, so all per-run flags and the paging state start
			// over here.
			HasEmittedItem = false;
			IsRunning = false;
			PendingError = null;  // This needs to be reset to allow the catches work for multiple iterations. 

			ItemIndex = 0;

			HasInputReference = false;
			HasMetaNode = false;
			HasResultNode = false;
			IsScopeOpen = false;
			hasHttpSettings = false;
			IsCached = false;
			IsPaged = false;
			PageSize = -1;
			PageCount = 1;

			string operation = this.OperationExpression.Evaluate(context);
			try
			{
				MagicAttributes.SetAttribute("_op", operation);
				// Only a failure while loading the operation is turned into an RsbException that
				// names the operation.
				Operation = TypeLookup.LoadOperation(context, OwnerElement.Owner.BasePath, operation);
			}
			catch (RfcException)
			{
				throw new RsbException("rsb:call", "Unable to load the operation " + operation + ".", OwnerElement);
			}

			// A cache key with no explicit cache or save attribute still collects rows, under the
			// feed name "feed".
			if (CacheKey != null && FeedName == null)
			{
				FeedName = "feed";
			}

			// PushHttpSettings is reached only after every auth and SSL value has been checked. If
			// a check throws first, nothing is pushed, and the finally block pops only when the
			// push happened.
			httpSettings.Operation = OperationExpression.Evaluate(context);

			if (UserExpression != null)
			{
				httpSettings.User = UserExpression.Evaluate(context);
			}

			if (PasswordExpression != null)
			{
				httpSettings.Password = PasswordExpression.Evaluate(context);
			}

			if (AuthTokenExpression != null)
			{
				httpSettings.AuthToken = AuthTokenExpression.Evaluate(context);
				context.Credentials.AuthToken = httpSettings.AuthToken;
			}

			if (HttpMethodExpression != null)
			{
				httpSettings.Method = HttpMethodExpression.Evaluate(context);
			}

			if (AuthTypeExpression != null)
			{
				// A dynamic authtype escaped the constructor's check, so its evaluated value is
				// checked again here: basic maps to 0 and digest maps to 1.
				string authType = AuthTypeExpression.Evaluate(context);

				if (StringSlicer.EqualsIgnoreCase(authType, "basic"))
				{
					httpSettings.AuthType = 0;
				}
				else if (StringSlicer.EqualsIgnoreCase(authType, "digest"))
				{
					httpSettings.AuthType = 1;
				}
				else
				{
					throw new RsbException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", OwnerElement);
				}
			}

			if (HttpHeadersExpression != null)
			{
				httpSettings.Headers = HttpHeadersExpression.Evaluate(context);
			}

			if (proxyHostExpression != null)
			{
				httpSettings.ProxyHost = proxyHostExpression.Evaluate(context);
			}

			if (proxyPortExpression != null)
			{
				httpSettings.ProxyPort = TypeLookup.ToInt(proxyPortExpression.Evaluate(context));
			}

			if (proxyUserExpression != null)
			{
				httpSettings.ProxyUser = proxyUserExpression.Evaluate(context);
			}

			if (proxyPasswordExpression != null)
			{
				httpSettings.ProxyPassword = proxyPasswordExpression.Evaluate(context);
			}

			if (proxyAuthTypeExpression != null)
			{
				string authType = proxyAuthTypeExpression.Evaluate(context);

				if (StringSlicer.EqualsIgnoreCase(authType, "basic"))
				{
					httpSettings.ProxyAuthType = 0;
				}
				else if (StringSlicer.EqualsIgnoreCase(authType, "digest"))
				{
					httpSettings.ProxyAuthType = 1;
				}
				else
				{
					throw new RsbException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", OwnerElement);
				}
			}

			if (proxySslTypeExpression != null)
			{
				string sslType = proxySslTypeExpression.Evaluate(context);

				// Matched by lowercase prefix; for example, "Tunnel-Mode" becomes 3 and
				// "Automatic" becomes 0.
				sslType = sslType.ToLower();
				if (sslType.StartsWith("auto"))
				{
					httpSettings.ProxySslType = 0;
				}
				else if (sslType.StartsWith("always"))
				{
					httpSettings.ProxySslType = 1;
				}
				else if (sslType.StartsWith("never"))
				{
					httpSettings.ProxySslType = 2;
				}
				else if (sslType.StartsWith("tunnel"))
				{
					httpSettings.ProxySslType = 3;
				}
				else
				{
					throw new RsbException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", OwnerElement);
				}
			}

			context.PushHttpSettings(httpSettings);
			hasHttpSettings = true;

			string page, pageSizeText;

			// A page value that is an integer turns paging on. When it is greater than 0, the page
			// size defaults to 10 unless a pagesize above 0 is given. A non-integer page leaves
			// paging off unless pagesize is set.
			if (PageExpression != null)
			{
				page = PageExpression.Evaluate(context);

				if (TypeLookup.IsInteger(page))
				{
					PageCount = TypeLookup.ToInt(page);
					if (PageCount > 0)
					{
						PageSize = 10;
						if (PageSizeExpression != null)
						{
							pageSizeText = PageSizeExpression.Evaluate(context);
							int size = TypeLookup.ToInt(pageSizeText);
							if (size > 0)
							{
								PageSize = size;
							}
						}
					}
					IsPaged = true;
				}
			}

			// When pagesize is present, it overrides the block above. For example, page "abc" with
			// pagesize "5" gives PageCount 1 and PageSize 5, and a pagesize of 0 or less gives 10.
			if (PageSizeExpression != null)
			{
				page = PageExpression != null ? PageExpression.Evaluate(context) : "1";

				if (TypeLookup.IsInteger(page))
				{
					PageCount = TypeLookup.ToInt(page);
				}
				else
				{
					PageCount = 1;
				}

				pageSizeText = PageSizeExpression.Evaluate(context);
				int size = TypeLookup.ToInt(pageSizeText);

				if (size > 0)
				{
					PageSize = size;
				}
				else
				{
					PageSize = 10;
				}

				IsPaged = true;
			}

			if (FormatExpression != null)
			{
				Formatter = context.GetFormatter(FormatExpression.Evaluate(context));
			}

			// IsScopeOpen is set only after BeginCall succeeds, which guards EndCall in BindTable.
			context.BeginCall(this);
			IsScopeOpen = true;

			ResponseStream = context.GetResponseStream();

			// OutputName and MetaName come from the context's CreateItemName; BindTable removes
			// them from the items in its finally block.
			OutputName = context.CreateItemName(OutputFieldName);
			ResultNode = context.GetItem(OutputName);
			ColumnIndex prefixes;
			if (ignorePrefix != null)
			{
				// The ignoreprefix value is split on commas and applied only when at least one
				// prefix results.
				prefixes = TypeLookup.Split(ignorePrefix, ",");
				if (prefixes.Count() > 0)
				{
					ResultNode.SetIgnoredPrefixes(prefixes);
				}
			}

			ResultNode.Reset();
			ResultNode.AddParent(MagicAttributes);

			MetaName = context.CreateItemName(MetaFieldName);
			this.MetaNode = context.GetItem(MetaName);

			if (this.InputExpression != null)
			{
				ColumnIndex inputs;
				int index;
				ColumnBuilder source;

				// Names are handled from last to first, so when two input items share an attribute
				// name, the earlier-listed item's values are written last. Any name that cannot be
				// found throws.
				inputs = TypeLookup.Split(this.InputExpression.Evaluate(context).ToLower(), null);
				InputReference = new ColumnBuilder("rsb:call input_reference");

				for (index = inputs.Count(); index-- > 0; )
				{
					source = context.FindItem((string)inputs.Get(index));

					if (source == null)
					{
						throw new RsbException("rsb:call", "Item " + this.InputExpression.Evaluate(context) + " used as an input item does not exist.", OwnerElement);
					}

					ColumnIndex names = source.GetNames("*", true);

					for (int position = 0; position < names.Count(); position++)
					{
						string attributeName = (string)names.Get(position);
						ColumnIndex values = source.GetValues(attributeName, true);

						InputReference.SetAttribute(attributeName, values);
					}
				}
			}

			if (this.OutputExpression != null)
			{
				// The previous item under this name becomes a parent of the result node, and the
				// name is then pointed at the result node for the duration of the call.
				string itemName = TypeLookup.NormalizeItemName(this.OutputExpression.Evaluate(context));

				ItemNode = context.GetItem(itemName);
				ResultNode.AddParent(ItemNode);

				context.GetItems().Put(itemName, ResultNode);
			}

			if (MetaExpression != null)
			{
				string itemName = TypeLookup.NormalizeItemName(MetaExpression.Evaluate(context));

				MetaExpressionNode = context.GetItem(itemName);
				this.MetaNode.AddParent(MetaExpressionNode);

				context.GetItems().Put(itemName, this.MetaNode);
			}

			if (FeedName != null || IsPaged)
			{
				CachedFeedItems = new ColumnIndex();
				CacheUrl = FeedName + "/" + OperationExpression.Evaluate(context);

				string query = TypeLookup.ToQueryString(context.GetInputItem());
				if (!query.Equals(""))
				{
					int mark = CacheUrl.IndexOf('?');

					CacheUrl = CacheUrl + (mark == -1 ? "?" : "&") + query;
				}

				CacheUrl = "rsbcache://local/mem/" + TypeLookup.Encode(CacheUrl);
			}

			if (InputReference != null)
			{
				context.PushInput(InputReference);
				HasInputReference = true;
			}

			if (ResultNode != null)
			{
				context.PushResult(ResultNode);
				HasResultNode = true;
			}

			if (this.MetaNode != null)
			{
				context.PushMeta(this.MetaNode);
				HasMetaNode = true;
			}

			// Runs after the pushes above, so the parent added is whatever GetInputItem returns
			// once InputReference may have been pushed.
			ResultNode.AddParent(context.GetInputItem());
		}

		protected internal void OnBegin(ExecutionContext context)
		{
			// base code has nothing as of now.
		}

		protected internal void ProcessFeedItems(ExecutionContext context)
		{
			// Runs the operation as a streaming GET, with inputs parsed from the return
			// expression. Rows are read from index 1, so item 0 of the request is never emitted.
			FeedRequest request = new FeedRequest(TypeLookup.GetDirectory(OwnerElement.Owner.Location), OperationExpression.Evaluate(context));

			request.Method = FeedRequest.MethodGet;
			request.Format = FeedRequest.FormatDefault;
			request.Inputs = TypeLookup.ParseInputs(context, ReturnExpression.Evaluate(context));
			request.IsStreaming = true;

			request.Execute(context);

			for (int index = 1; index < request.GetCount(); index++)
			{
				// ResultNode is reused for every row: it is filled, emitted, then emptied.
				ResultNode.CopyFrom(request.GetItem(index), false);
				context.EmitItem(ResultNode);
				ResultNode.Clear("*");
			}
		}

		public void HandleRow(XmlElement child)
		{
			// Matching children are detached so that RunChildren does not run them as ordinary
			// binders. Catch handlers keep their order, which HandleError relies on, and a later
			// script, filter or transform replaces an earlier one.
			if (child.Tag is CatchHandler)
			{
				OwnerElement.RemoveChild(child);
				CatchHandlers.Append(child.Tag);
			}
			else if (child.Tag is ScriptBlock)
			{
				OwnerElement.RemoveChild(child);
				ScriptSection = (ScriptBlock)child.Tag;
			}
			else if (child.Tag is ItemFilter)
			{
				OwnerElement.RemoveChild(child);
				PreFilter = (ItemFilter)child.Tag;
			}
			else if (child.Tag is TransformStep)
			{
				OwnerElement.RemoveChild(child);
				Transform = (TransformStep)child.Tag;
			}
			else if (child.Tag is FinallyStatement)
			{
				// At most one finally child is accepted; a second one throws.
				if (FinallyBlock == null)
				{
					FinallyBlock = (FinallyStatement)child.Tag;
				}
				else
				{
					throw new RsbException("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", OwnerElement);
				}
				OwnerElement.RemoveChild(child);
			}
		}

		protected internal void SaveFeedCache(ExecutionContext context)
		{
			// BindTable may call this for a paged run with no feed name, and in that case nothing
			// is stored. Otherwise, the cache URL is added under the feed's name to the _feeds
			// item, and the collected rows are stored in the context cache under that URL.
			if (FeedName != null)
			{
				ParameterDefinition definition = TypeLookup.ParseParameter(FeedName);
				ColumnBuilder feeds = context.GetItem("_feeds");

				feeds.AddValue(definition.Name, CacheUrl);

				context.Cache.Put(CacheUrl, CachedFeedItems);
			}
		}
	}
}
