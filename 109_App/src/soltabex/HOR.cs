/*
 * Runs an operation for a script call element and passes the items it produces through the
 * element's child handlers, with optional paging, caching, formatted output and HTTP or proxy
 * settings. The constructor turns the element's attributes into parameter objects and checks how
 * they combine, and My sorts special children into catch, empty, header, on-items and finally
 * slots. MB drives one run: Initialize evaluates the parameters and registers the call, input,
 * output and meta items with the caller, and sx receives each item, applies the paging window and
 * hands it to ProcessItem or SaveItem. Errors collect in pendingError through HandleError, and
 * MB's finally undoes what Initialize registered, then rethrows that error.
 */
using System;
using System.IO;
namespace soltabex
{
	internal class HOR : HOs, HOe, HaP
	{
		
		/// <summary>
		/// Catch handlers in the order My adds them; HandleError offers each error to them in that
		/// same order.
		/// </summary>
		protected internal HTG catchers;
		protected internal HvP returnParam;
		protected internal HvP pageParam;
		protected internal HvP pageSizeParam;
		protected internal bool hadItems;
		protected internal Hvs inputReference;
		protected internal HvP inputParam;
		protected internal Hvs metaItem;
		protected internal HvP metaParam;
		protected internal HvP httpMethodParam;
		protected internal HwB element;
		protected internal Hvs previousMetaItem;
		protected internal Hvs previousOutputItem;
		protected internal Hvs outputItem;
		protected internal HvP outputParam;
		public HvP ble;
		protected internal HvP httpHeadersParam;
		protected internal HvP passwordParam;
		protected internal bool callPushed;
		protected internal bool inputPushed;
		protected internal bool metaPushed;
		protected internal bool outputPushed;
		protected internal HvP userParam;
		protected internal HvP authTokenParam;
		/// <summary>
		/// Comma-separated list from the ignoreprefix attribute; Initialize passes it to
		/// outputItem.S only when splitting it yields at least one entry.
		/// </summary>
		private System.String ignorePrefix;
		protected internal System.String metaItemName = null;
		protected internal System.String outputItemName = null;
		protected internal HvP authTypeParam = null;
		protected internal HvF finallyBlock = null;
		/// <summary>
		/// Set through f; when true, ProcessItem calls caller.wU(caller.C()) after the children
		/// have run for each item.
		/// </summary>
		private bool emitEachItem = false;
		/// <summary>
		/// When set, sx only saves items during the operation, Initialize defaults feedName to
		/// "feed", and MB afterwards stores cacheKey under this name in callAttributes and replays
		/// the output item.
		/// </summary>
		public System.String K = null;
		protected internal bool replayingCache = false;
		protected internal HOs emptyHandler = null;
		protected internal bool firstItemSeen = false;
		protected internal System.String feedName = null;
		protected internal Hvy headerBlock = null;
		protected internal HaO formatter = null;
		protected internal HvP formatParam = null;
		protected internal bool skipOperation = false;
		protected internal int itemIndex = 0;
		protected internal HLk onItemsBlock = null;
		protected internal int sourceLine = 1;
		/// <summary>
		/// Holds _op, _index and _separator for the current run, plus the cache key under K;
		/// Initialize hands it to outputItem through Ah.
		/// </summary>
		protected internal Hvs callAttributes = new Hvs("rsb:call magicattrs");
		/// <summary>
		/// Base name passed to caller.wt to get the meta item's name each run; S below plays the
		/// same role for the output item.
		/// </summary>
		public System.String q = "_meta";
		public HOd g = null;
		protected internal System.String reservedName = null;
		public System.String S = "_out";
		protected internal int pageNumber = 1;
		/// <summary>
		/// Stays -1 unless Initialize enables paging with a positive page number or a pagesize
		/// parameter.
		/// </summary>
		protected internal int pageSize = -1;
		protected internal bool paging = false;
		/// <summary>
		/// The error left over after catch handling; ProcessItem rethrows and clears it per item,
		/// and MB's finally rethrows whatever remains.
		/// </summary>
		protected internal HOu pendingError = null;
		protected internal HOO templateWriter = null;
		/// <summary>
		/// Slot 0 holds a meta copy and each later slot one saved item; Initialize creates it only
		/// when feedName is set or paging is on.
		/// </summary>
		protected internal HTG savedFeed = null;
		protected internal System.String cacheKey = null;
		/// <summary>
		/// The caller's n.O value captured by Initialize; the authtoken parameter overwrites n.O,
		/// so MB's finally writes this value back.
		/// </summary>
		private System.String savedAuthToken = null;
		private Haa httpSettings = new Haa();
		/// <summary>
		/// Set once Initialize has called caller.X(httpSettings); MB's finally calls
		/// caller.C(httpSettings) only when it is true.
		/// </summary>
		private bool hasHttpSettings = false;
		private HvP separatorParam = null;
		private HvP proxyHostParam = null;
		private HvP proxyPortParam = null;
		private HvP proxyUserParam = null;
		private HvP proxyPasswordParam = null;
		private HvP proxyAuthTypeParam = null;
		private HvP proxySslTypeParam = null;

		public HOR()
		{
		}
		public HOR(HwB caller)
		{
			hadItems = false;
			element = caller;
			sourceLine = element.cgg;
			
			catchers = new HTG();
			this.metaParam = new HvP("_meta", element);
			// Each attribute goes to at most one branch; a value that Hdi.N flags is skipped, so
			// that attribute counts as absent, and an empty op therefore fails the op check after
			// the loop.
			HTF it = caller.l.l();
			while (it.MP())
			{
				Hwj param = (Hwj) it.MQ();
				System.String key = param.N();
				System.String value = param.g();
				if (Hdi.N(value))
				{
					continue;
				}
				// This check is lowercased and comes first, so any key starting with "op" in any
				// case, such as "operation", sets the operation; the "sep" check further down is a
				// case-sensitive prefix.
				if (key.ToLower().StartsWith("op"))
				{
					ble = new HvP(value, element);
				}
				else if (Hex.W(key, "in") || Hex.W(key, "input"))
				{
					inputParam = new HvP(value, element);
				}
				else if (Hex.W(key, "out") || Hex.W(key, "output"))
				{
					outputParam = new HvP(value, element);
				}
				else if (Hex.W(key, "meta"))
				{
					this.metaParam = new HvP(value, element);
				}
				else if (Hex.W(key, "return") || Hex.W(key, "diff"))
				{
					returnParam = new HvP(value, element);
				}
				else if (Hex.W(key, "format"))
				{
					this.formatParam = new HvP(value, element);
				}
				else if (Hex.W(key, "cache") || Hex.W(key, "save"))
				{
					// The value is parsed with Hdi.mm and rejected when that gives null or sets
					// the q or K flag; only its m part is kept as feedName.
					HdP attrValue = Hdi.mm(value);
					if (attrValue == null || attrValue.q || attrValue.K)
					{
						throw new HOM("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, element);
					}
					feedName = attrValue.m;
				}
				else if (Hex.W(key, "page"))
				{
					pageParam = new HvP(value, element);
				}
				else if (Hex.W(key, "ignoreprefix"))
				{
					ignorePrefix = value;
				}
				else if (Hex.W(key, "user"))
				{
					userParam = new HvP(value, element);
				}
				else if (Hex.W(key, "authtoken"))
				{
					authTokenParam = new HvP(value, element);
				}
				else if (Hex.W(key, "httpMethod"))
				{
					httpMethodParam = new HvP(value, element);
				}
				else if (Hex.W(key, "password"))
				{
					passwordParam = new HvP(value, element);
				}
				else if (key.StartsWith("sep"))
				{
					separatorParam = new HvP(value, element);
				}
				else if (Hex.W(key, "http_headers"))
				{
					httpHeadersParam = new HvP(value, element);
				}
				else if (Hex.W(key, "authtype"))
				{
					authTypeParam = new HvP(value, element);
					// When p() is false the literal text must be basic or digest now; Initialize
					// checks the evaluated value again on every run either way.
					if (!authTypeParam.p() && !Hex.W(value, "basic") && !Hex.W(value, "digest"))
					{
						throw new HOM("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", element);
					}
				}
				else if (Hex.W(key, "pagesize"))
				{
					pageSizeParam = new HvP(value, element);
				}
				else if (Hex.W(key, "item"))
				{
					// Uses one item for both input and output; the guard only sees in or out
					// attributes that came before item in attribute order.
					if (inputParam != null || outputParam != null)
					{
						throw new HOM("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", element);
					}
					inputParam = new HvP(value, element);
					outputParam = new HvP(value, element);
				}
				else if (Hex.W(key, "proxyHost"))
				{
					proxyHostParam = new HvP(value, element);
				}
				else if (Hex.W(key, "proxyPort"))
				{
					proxyPortParam = new HvP(value, element);
				}
				else if (Hex.W(key, "proxyuser"))
				{
					proxyUserParam = new HvP(value, element);
				}
				else if (Hex.W(key, "proxyPassword"))
				{
					proxyPasswordParam = new HvP(value, element);
				}
				else if (Hex.W(key, "proxyAuthType"))
				{
					proxyAuthTypeParam = new HvP(value, element);
					if (!proxyAuthTypeParam.p() && !Hex.W(value, "basic") && !Hex.W(value, "digest"))
					{
						throw new HOM("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", element);
					}
				}
				else if (Hex.W(key, "proxySSLType"))
				{
					proxySslTypeParam = new HvP(value, element);
					value = value.ToLower();
					// Matching is by lowercased prefix, so "Automatic" and "always" both pass.
					if (!proxySslTypeParam.p() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel"))
					{
						throw new HOM("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", element);
					}
				}
				else 
				{
					throw new HOM("rsb:call", "Unknown keyword parameter " + key + ".", element);
				}
			}

			// g is still null at this point, so in practice the op attribute is required.
			if (g == null && ble == null)
			{
				throw new HOM("rsb:call", "The parameter op must be specified.", element);
			}
			
			if (httpMethodParam != null && inputParam == null)
			{
				throw new HOM("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", element);
			}
			
			// Either none or all three of user, password and authtype must be present; for example
			// user and password without authtype throws.
			if ((userParam == null && passwordParam == null && authTypeParam == null) || (userParam != null && passwordParam != null && authTypeParam != null))
			{
			}
			else
			{
				throw new HOM("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", element);
			}
			
			// The same all-or-none rule applies to proxyuser, proxyPassword and proxyAuthType.
			if ((proxyUserParam == null && proxyPasswordParam == null && proxyAuthTypeParam == null) || (proxyUserParam != null && proxyPasswordParam != null && proxyAuthTypeParam != null))
			{
			}
			else
			{
				throw new HOM("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", element);
			}
		}
		
		protected internal void  SaveItem(HLC caller)
		{
			Hvs meta;
			// Saves only when not replaying and either a feed name is set or paging is on without
			// skipOperation; either case means Initialize created savedFeed.
			if (!(this.feedName == null && (!paging || this.skipOperation) || replayingCache))
			{
				// The meta copy from caller.O() goes into slot 0 just once, before the first item
				// copy.
				if (this.savedFeed.d() == 0)
				{
					meta = new Hvs("rsb:call saved feed - meta");
					meta.sc(caller.O(), false);
					this.savedFeed.U(0, meta);
				}
				// Any exception while copying the item is discarded, so that item is just left out
				// of savedFeed.
				try
				{
					Hvs content = new Hvs("rsb:call saved_feed");
					content.sc(caller.C(), false);
					this.savedFeed.Add(content);
				}
				catch (System.Exception)
				{
				}
			}
		}
		
		public  void  f(bool b)
		{
			emitEachItem = b;
		}
		
		protected internal void  WriteHeader(HLC caller)
		{
			Hvs content;
			 
			// Runs only when both a formatter and a template writer exist; the same guard is used
			// by WriteFooter and WriteItem.
			if (!(formatter == null || templateWriter == null))
			{
				content = caller.O();
				// The operation name is placed on caller.O() only for the formatter call and
				// removed in the finally, even when writing fails.
				content.he("operation", this.callAttributes.sy("_op", true));
				try
				{
					try
					{
						System.String output = formatter.se(new HLM(caller.O()), null);
						if (!Hdi.N(output))
						{
							templateWriter.Mt(HwQ.U(output));
						}
					}
					catch (System.IO.IOException ex)
					{
						throw new HOu("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + Hwe.m(ex));
					}
				}
				finally
				{
					content.he("operation", (HTG) null);
				}
			}
		}
		
		protected internal void  WriteFooter()
		{
			if (!(formatter == null || templateWriter == null))
			{
				try
				{
					System.String output = formatter.xP();
					if (!Hdi.N(output))
					{
						templateWriter.Mt(HwQ.U(output));
					}
				}
				catch (System.IO.IOException)
				{
					throw new HOu("rsb:call", "Unable to write feed formatter output to template stream.");
				}
			}
		}
		public virtual void MB(HLC caller)
		{
			HOu e;

			try
			{
				Initialize(caller);
				WriteHeader(caller);
				try
				{
					// A return parameter replaces the operation call, so paging and skipOperation
					// are not consulted on this path.
					if (returnParam != null)
					{
						ProcessReturnItems(caller);
					}
					else
					{
						if (paging)
						{
							StartPaging(caller);
						}
						if (!skipOperation)
						{
							g.sK(caller, false);
						}
					}
				}
				catch (HON)
				{
					// in this case we still have to run the end of this method
				}
				catch (HOu ue)
				{
					e = ue;
					HandleError(caller, e);
				}
				catch (System.Exception ex)
				{
					// Builds the message with the op name and a trailing space when known; for op
					// "list" it reads "Operation list failed with the error: ...", and with no
					// name "Operation failed with the error: ...".
					System.String opName = this.callAttributes.sy("_op", true);
					if (opName == null)
					{
						opName = "";
					}
					else
					{
						opName = opName + " ";
					}
					throw new HOM("rsb:call", "Operation " + opName + "failed with the error: " + Hwe.m(ex), element);
				}
					
				WriteFooter();

				try
				{
					// Neither block runs after an unhandled error; hadItems is set by sx even for
					// items outside the page window or with null content.
					if (pendingError == null)
					{
						if (hadItems && onItemsBlock != null)
						{
							onItemsBlock.MB(caller);
						}
						if (!hadItems && emptyHandler != null)
						{
							emptyHandler.MB(caller);
						}
					}
				}
				catch (HOu e1)
				{
					e = e1;
					HandleError(caller, e);
				}

				// Same rule as SaveItem with the pending error in place of replay; for paging
				// alone StoreFeed is reached but does nothing without feedName.
				if (!(feedName == null && (!paging || skipOperation) || pendingError != null))
				{
					StoreFeed(caller);
				}
				
				if (K != null)
				{
					// With the cache key recorded and replayingCache set, the output item passes
					// through sx once and reaches ProcessItem instead of SaveItem, subject to the
					// paging window.
					callAttributes.hG(K, this.cacheKey);
					replayingCache = true;
					sx(caller, this.outputItem);
				}
			}
			finally
			{
				// Each undo step depends on a flag or name that Initialize set, so a run that
				// failed early only undoes what was actually done.
				if (callPushed)
				{
					caller.U();
				}
				if (inputPushed)
				{
					caller.W();
				}
				if (outputPushed)
				{
					caller.k();
				}
				if (outputItemName != null)
				{
					caller.m().g(outputItemName);
				}
				if (metaItemName != null)
				{
					caller.m().g(metaItemName);
				}
				if (metaPushed)
				{
					caller.q();
				}
				caller.n.O = savedAuthToken;
				if (this.hasHttpSettings)
				{
					caller.C(this.httpSettings);
				}
				// Puts back the items that the output and meta names referred to before Initialize
				// rebound them.
				if (outputParam != null && previousOutputItem != null)
				{
					System.String name = Hdi.mr(outputParam.Y(caller));
					caller.m().O(name, previousOutputItem);
				}
				if (this.metaParam != null && previousMetaItem != null)
				{
					System.String name = Hdi.mr(this.metaParam.Y(caller));
					caller.m().O(name, previousMetaItem);
				}
				// Rethrown last, after every restore above has run.
				if (pendingError != null)
				{
					throw pendingError;
				}
			}
		}
		
		public void sx(HLC caller, Hvs content)
		{
			// The index and hadItems change before the window and null checks, so skipped items
			// still count toward the page position.
			itemIndex++;
			hadItems = true;

			// && binds tighter than ||, so without paging every item passes; with pageNumber 3 and
			// pageSize 10 only items 21 to 30 pass, since the index must be above 20 and at most
			// 30.
			if (!paging || itemIndex > (pageNumber - 1) * pageSize && itemIndex <= pageNumber * pageSize)
			{
				if (content == null)
					return;
				// While caching and not replaying, items are only saved and no child handler runs
				// for them.
				if (K != null && !replayingCache)
				{
					SaveItem(caller);
				}
				else
				{
					ProcessItem(caller, content);
				}
			}
		}
		
		protected internal void ProcessItem(HLC caller, Hvs content)
		{
			// _index is the item's 1-based position among all items seen this run, not within the
			// page.
			callAttributes.hG("_index", "" + itemIndex);
			try
			{
				try
				{
					System.String separator = ",";
					if (separatorParam != null)
					{
						separator = separatorParam.Y(caller);
					}
					caller.wL(content);
					caller.wB(content);
					// The header block runs once per run, and the first item gets an empty
					// _separator, so items read "", ",", "," with the default.
					if (!this.firstItemSeen)
					{
						if (this.headerBlock != null)
						{
							this.headerBlock.MB(caller);
						}
						separator = "";
					}
					this.firstItemSeen = true;
					callAttributes.he("_separator", separator);
					// Every child handler of the element runs for each item in declaration order;
					// children without a handler are skipped.
					HTF children = element.d().l();
					while (children.MP())
					{
						HwB child = (HwB) children.MQ();
						HOs handler = (HOs) child.e;
						if (handler != null)
						{
							handler.MB(caller);
						}
					}
					if (emitEachItem)
					{
						caller.wU(caller.C());
					}
					if (!(formatter == null || templateWriter == null))
					{
						this.WriteItem(content);
					}
					SaveItem(caller);
				}
				catch (HOF)
				{
				}
				catch (HOu ue)
				{
					HandleError(caller, ue);
				}
			}
			finally
			{
				// The finally block runs even when a handler threw; then the item is cleared and
				// the two calls made at the start of the item are undone.
				try
				{
					if (finallyBlock != null)
					{
						finallyBlock.MB(caller);
					}
				}
				finally
				{
					content.Ax("*");
					caller.W();
					caller.k();

					if (pendingError != null)
					{
						// The field is cleared before rethrowing, so it is null again when the
						// next item starts.
						HOu e = pendingError;
						pendingError = null;
						throw e;
					}
				}
			}
		}
		
		protected internal void  WriteItem(Hvs content)
		{
			if (!(formatter == null || templateWriter == null))
			{
				try
				{
					System.String outres = formatter.Mo(new HLM(Hvs.b(content, false)));
					if (!Hdi.N(outres))
					{
						templateWriter.Mt(HwQ.U(outres));
					}
				}
				catch (System.IO.IOException e)
				{
					throw new HOu("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + Hwe.m(e));
				}
			}
		}

		/// <summary>
		/// Offers the error to each catch child in declaration order and stops at the first one
		/// that reports a match. If a catch block throws, that becomes the pending error. If
		/// nothing matched, the original error is pending instead.
		/// </summary>
		protected internal void HandleError(HLC caller, HOu error)
		{
			bool caught = false;

			try
			{
				for (int i = 0; i < catchers.d(); i++)
				{
					HOw catcher = (HOw) catchers.X(i);

					// X resets the catcher's caught flag before MB runs, so k reports only this
					// error.
					catcher.X(error);
					catcher.MB(caller);

					// The assignment records whether this catcher took the error; the loop stops
					// at the first catcher that did.
					if (caught = catcher.k())
					{
						break;
					}
				}
			}
			catch (HOu ex)
			{
				pendingError = ex;
				caught = true;
			}

			if (!caught)
				pendingError = error;
		}

		protected internal void  Initialize(HLC caller)
		{
			// Resets every per-run field so the same instance can run again; the auth token is
			// captured before anything here can change it.
			savedAuthToken = caller.n.O;
			caller.H();
			caller.wd(sourceLine);
			this.firstItemSeen = false;
			hadItems = false;
			pendingError = null;
			itemIndex = 0;
			outputPushed = false;
			inputPushed = false;
			metaPushed = false;
			callPushed = false;
			replayingCache = false;
			paging = false;
			pageSize = -1;
			pageNumber = 1;
			hasHttpSettings = false;
			System.String opstr = ble.Y(caller);
			try
			{
				callAttributes.he("_op", opstr);
				// An HOu while loading the operation becomes an HOM that names the op text.
				g = Hdi.Y(caller, element.i.chj, opstr);
			}
			catch (HOu)
			{
				throw new HOM("rsb:call", "Unable to load the operation " + opstr + ".", element);
			}

			System.String format;
			System.String name;
			
			// Caching needs a feed name for the cache key, so "feed" is used when none was given.
			if (K != null && feedName == null)
			{
				feedName = "feed";
			}
			
			httpSettings.d = ble.Y(caller);
			
			if (userParam != null)
			{
				httpSettings.N = userParam.Y(caller);
			}
			
			if (passwordParam != null)
			{
				httpSettings.Y = passwordParam.Y(caller);
			}
			
			if (authTokenParam != null)
			{
				httpSettings.p = authTokenParam.Y(caller);
				caller.n.O = httpSettings.p;
			}
			
			if (httpMethodParam != null)
			{
				httpSettings.R = httpMethodParam.Y(caller);
			}
			
			if (authTypeParam != null)
			{
				System.String authtype = authTypeParam.Y(caller);
				// The evaluated value maps basic to 0 and digest to 1; anything else throws, even
				// though the constructor skipped the literal check for this value.
				if (Hex.W(authtype, "basic"))
				{
					httpSettings.Q = 0;
				}
				else if (Hex.W(authtype, "digest"))
				{
					httpSettings.Q = 1;
				}
				else
				{
					throw new HOM("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", element);
				}
			}
			
			if (httpHeadersParam != null)
			{
				httpSettings.x = httpHeadersParam.Y(caller);
			}
			
			if (proxyHostParam != null)
			{
				httpSettings.G = proxyHostParam.Y(caller);
			}
			
			if (proxyPortParam != null)
			{
				httpSettings.bjg = Hdi.I(proxyPortParam.Y(caller));
			}
			
			if (proxyUserParam != null)
			{
				httpSettings.K = proxyUserParam.Y(caller);
			}
			
			if (proxyPasswordParam != null)
			{
				httpSettings.C = proxyPasswordParam.Y(caller);
			}
			
			if (proxyAuthTypeParam != null)
			{
				System.String proxyAuthType = proxyAuthTypeParam.Y(caller);
				if (Hex.W(proxyAuthType, "basic"))
				{
					httpSettings.bjh = 0;
				}
				else if (Hex.W(proxyAuthType, "digest"))
				{
					httpSettings.bjh = 1;
				}
				else
				{
					throw new HOM("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", element);
				}
			}
			
			if (proxySslTypeParam != null)
			{
				// Lowercased prefix matching maps auto to 0, always to 1, never to 2 and tunnel to
				// 3.
				System.String proxyType = proxySslTypeParam.Y(caller).ToLower();
				if (proxyType.StartsWith("auto"))
				{
					httpSettings.bji = 0;
				}
				else if (proxyType.StartsWith("always"))
				{
					httpSettings.bji = 1;
				}
				else if (proxyType.StartsWith("never"))
				{
					httpSettings.bji = 2;
				}
				else if (proxyType.StartsWith("tunnel"))
				{
					httpSettings.bji = 3;
				}
				else
				{
					throw new HOM("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", element);
				}
			}

			caller.X(httpSettings);
			hasHttpSettings = true;

			// A page value that Hdi.v accepts turns on paging; a positive page gets size 10 unless
			// pagesize is positive, and page 0 leaves size -1, so the window needs an index above
			// 1 and at most 0 and nothing passes.
			if (pageParam != null)
			{
				format = pageParam.Y(caller); 

				if (Hdi.v(format))
				{
					pageNumber = Hdi.I(format);
			
					if (pageNumber > 0)
					{
						pageSize = 10;
				
						if (pageSizeParam != null)
						{
							System.String sz = pageSizeParam.Y(caller);

							int page_size_val = Hdi.I(sz);
							if (page_size_val > 0)
							{
								pageSize = page_size_val;
							}
						}
					}
					paging = true;
				}
			}
			
			// When pagesize is present it overrides the block above: page 2 with pagesize 0 gives
			// size 10, so items 11 to 20; a page that Hdi.v rejects becomes 1.
			if (pageSizeParam != null)
			{
				format = (pageParam != null ? pageParam.Y(caller): "1");
				
				if (Hdi.v(format))
				{
					pageNumber = Hdi.I(format);
				}
				else
				{
					pageNumber = 1;
				}

				System.String sz = pageSizeParam.Y(caller);

				int page_size_val = Hdi.I(sz);
				if (page_size_val > 0)
				{
					pageSize = page_size_val;
				}
				else
				{
					pageSize = 10;
				}

				paging = true;
			}
			
			if (this.formatParam != null)
			{
				formatter = caller.d(this.formatParam.Y(caller));
			}
			
			// The call is registered first, and callPushed tells MB's finally to undo it.
			caller.wC(this);
			callPushed = true;
			templateWriter = caller.v();
			outputItemName = caller.wt(this.S);
			this.outputItem = caller.ww(outputItemName);
			if (ignorePrefix != null)
			{
				HTG excludeTemplates = Hdi.YY(ignorePrefix, ",");
				if (excludeTemplates.d() > 0)
				{
					this.outputItem.S(excludeTemplates);
				}
			}
			
			this.outputItem.Mh();
			this.outputItem.Ah(callAttributes);
			metaItemName = caller.wt(q);
			metaItem = caller.ww(metaItemName);
			if (inputParam != null)
			{
				// Names are lowercased, split and read from last to first, so for an attribute
				// found in several items the value from the earliest listed item is applied last;
				// a missing item throws.
				HTG blocks = Hdi.YY(inputParam.Y(caller).ToLower(), null);
				inputReference = new Hvs("rsb:call input_reference");

				for (int ib = blocks.d() - 1; ib >= 0; ib--)
				{
					Hvs dataref = caller.wo((System.String) blocks.X(ib));
					
					if (dataref == null)
					{
						throw new HOM("rsb:call", "Item " + inputParam.Y(caller) + " used as an input item does not exist.", element);
					}

					HTG magic = dataref.su("*", true);
					for (int im = 0; im < magic.d(); im++)
					{
						System.String item = (System.String) magic.X(im);
						HTG itemPath = dataref.st(item, true);
						inputReference.he(item, itemPath);
					}
				}
			}
			
			if (outputParam != null)
			{
				// The old item under the output name is kept for restoring, passed into the new
				// output item, and the name is then rebound to the new item.
				name = Hdi.mr(outputParam.Y(caller));
				previousOutputItem = caller.ww(name);
				this.outputItem.Ah(previousOutputItem);
				caller.m().O(name, this.outputItem);
			}
			
			if (this.metaParam != null)
			{
				name = Hdi.mr(this.metaParam.Y(caller));
				previousMetaItem = caller.ww(name);
				metaItem.Ah(previousMetaItem);
				caller.m().O(name, metaItem);
			}
			
			if (feedName != null || paging)
			{
				savedFeed = new HTG();
				// For feed "feed", op "list?x=1" and query "a=b" this gives "feed/list?x=1&a=b",
				// since the op already has a '?'; the result goes through Hdi.U under a fixed
				// cache prefix.
				cacheKey = feedName + "/" + ble.Y(caller);
				System.String query = Hdi.O(caller.b());
				if (!query.Equals(""))
				{
					int qix = cacheKey.IndexOf('?');
					cacheKey = cacheKey + ((qix == -1) ? "?" : "&") + query;
				}
				cacheKey = "rsbcache://local/mem/" + Hdi.U(cacheKey);
			}
			
			if (inputReference != null)
			{
				caller.wL(inputReference);
				inputPushed = true;
			}
			
			if (this.outputItem != null)
			{
				caller.wB(this.outputItem);
				outputPushed = true;
			}
			
			if (metaItem != null)
			{
				caller.wK(metaItem);
				metaPushed = true;
			}
			this.outputItem.Ah(caller.b());
		}
		
		protected internal void  StartPaging(HLC caller)
		{
		}
		
		protected internal void  ProcessReturnItems(HLC caller)
		{
			// Index 0 of the result is skipped; each later entry is copied into the output item,
			// passed to caller.wA, then cleared.
			Hvu mi = new Hvu(Hdi.d(element.i.G), ble.Y(caller));
			mi.w = Hvu.bmy;
			mi.k = Hvu.s;
			mi.bmz = Hdi.z(caller, returnParam.Y(caller));
			mi.bnd = true;
			mi.q(caller);

			for ( int i = 1; i < mi.m(); i++)
			{
				this.outputItem.sc(mi.f(i), false);
				caller.wA(this.outputItem);
				this.outputItem.Ax("*");
			}
		}

		public void My(HwB child)
		{
			// Catch blocks add up in order; a later empty, header or on-items block replaces an
			// earlier one, while a second finally block throws.
			if (child.e is HOw)
			{
				element.j(child);
				catchers.m(child.e);
			}
			else if (child.e is Hvi)
			{
				element.j(child);
				this.emptyHandler = (Hvi) child.e;
			}
			else if (child.e is Hvy)
			{
				element.j(child);
				this.headerBlock = (Hvy) child.e;
			}
			else if (child.e is HLk)
			{
				element.j(child);
				onItemsBlock = (HLk) child.e;
			}
			else if (child.e is HvF)
			{
				if (this.finallyBlock == null)
				{
					this.finallyBlock = (HvF) child.e;
				}
				else
				{
					throw new HOM("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", element);
				}
				element.j(child);
			}
		}
		protected internal void StoreFeed(HLC caller)
		{
			if (feedName != null)
			{
				// The feed's g part becomes the attribute name in _feeds that points to cacheKey,
				// and savedFeed is stored in caller.Q under that key.
				HdP attr = Hdi.mm(feedName);
				Hvs feeds = caller.ww("_feeds");
				feeds.sZ(attr.g, cacheKey);
				caller.Q.O(cacheKey, savedFeed);
			}
		}
	}
}
