/*
 * Runs a call element. The constructor checks its attributes and stores them as deferred
 * expressions, and He collects the child handler elements. For each invocation, Hl has U reset
 * per-run state, evaluate the operation and connection settings, set up paging and push the input,
 * output and meta items. It then runs the operation with this object registered as the context's
 * LxN, whose Kz takes each result item and runs the children through c. Errors go through s to the
 * catch handlers, and an unhandled one is held in bhd and rethrown after Hl's finally block undoes
 * each push marked by the bhe, bhf, bhg and Q flags.
 */
namespace dxo150O
{
	using System;
	using System.Collections;
	using Hashtable = System.Collections.Hashtable;
	internal class LVf : Lxs, LVV, LxN
	{
		protected internal string q = null;
		protected internal string bgj = null;
		protected internal LGY bgk;
		protected internal LfN bgl;
		protected internal LfN W = null;
		protected internal LfN bgm;
		protected internal LfN bgn;
		protected internal LfN bgo = null;
		protected internal bool R;
		protected internal LVs bgp;
		/// <summary>
		/// Per-call values exposed to children under _op, _index and _separator; U chains it into
		/// the output item.
		/// </summary>
		protected internal LVs bgr = new LVs("rsb:call magicattrs");
		protected internal LfN bgq;
		protected internal LVs bgs;
		protected internal LfN bgt;
		protected internal LfN H;
		protected internal Lkm bgu;
		protected internal LVs bgv;
		protected internal LfU D = null;
		protected internal LVs K;
		protected internal LVs bgw;
		protected internal LfN k;
		public LfN n;
		protected internal LfN bgy;
		public string t = null;
		/// <summary>
		/// Set by N(bool); when true, c hands context.Z() to context.VP after each row's children
		/// have run.
		/// </summary>
		private bool pushItem = false;
		protected internal bool i = false;
		protected internal LfN T;
		protected internal bool bhe;
		protected internal bool bhf;
		protected internal bool Q;
		protected internal Lxs j = null;
		protected internal bool B = false;
		protected internal string F = null;
		protected internal LOB h = null;
		protected internal string I = null;
		/// <summary>
		/// Taken from the element's cbd and passed to context.Va at the start of each run.
		/// </summary>
		protected internal int S = 1;
		protected internal Lfq o = null;
		protected internal LDZ p = null;
		protected internal bool f = false;
		/// <summary>
		/// Rows seen by Kz in the current run, counted from 1; U resets it to 0.
		/// </summary>
		protected internal int A = 0;
		/// <summary>
		/// Paging state: bhc turns paging on, bha is the page number and bhb the page size, which
		/// stays -1 when no paging is set.
		/// </summary>
		protected internal bool bhc = false;
		/// <summary>
		/// Pending exception, set by s when no catch handler takes an error or a handler itself
		/// throws; rethrown once cleanup is done.
		/// </summary>
		protected internal CodedException bhd = null;
		public LxT bgx = null;
		/// <summary>
		/// b and bgz are the base names handed to context.Q when U allocates the meta and output
		/// items.
		/// </summary>
		public string b = "_meta";
		public string bgz = "_out";
		protected internal bool bhg;
		protected internal LfN V;
		protected internal int bha = 1;
		protected internal int bhb = -1;
		protected internal LfN bhj;
		protected internal LxZ bhh = null;
		/// <summary>
		/// Captured result data for caching; slot 0 holds a copy of the meta item and each later
		/// slot holds one row.
		/// </summary>
		protected internal LGY bhi = null;
		/// <summary>
		/// Cache key built in U and stored by J and by the t branch of Hl.
		/// </summary>
		protected internal string e = null;
		/// <summary>
		/// Auth token the context held before this run, restored in Hl's finally block.
		/// </summary>
		private string savedAuthToken = null;
		private LDP connectionSettings = new LDP();
		private bool hasConnectionSettings = false;
		private LfN separatorParam = null;
		private LfN proxyHostParam = null;
		private LfN proxyPortParam = null;
		private LfN proxyUserParam = null;
		private LfN proxyPasswordParam = null;
		private LfN proxyAuthTypeParam = null;
		private LfN proxySslTypeParam = null;
		private string ignorePrefix;
		public LVf()
		{
		}
		public LVf(Lkm element)
		{
			R = false;
			bgu = element;
			S = bgu.cbd;
			bgk = new LGY();
			bgt = new LfN("_meta", bgu);
			LGU attributes = element.cbb.b();
			while (attributes.He())
			{
				Lkk attribute = (Lkk)attributes.HX();
				string name = attribute.O();
				string value = attribute.g();
				// Attributes whose value LDC.P accepts are skipped, so they set no parameter and
				// never reach the unknown-keyword error.
				if (LDC.P(value))
				{
					continue;
				}
				// Any name that starts with op in any case selects the operation, so operation and
				// OP both land here ahead of all other checks.
				if (name.ToLower().StartsWith("op"))
				{
					n = new LfN(value, bgu);
				}
				else if (LNG.b(name, "in") || LNG.b(name, "input"))
				{
					bgq = new LfN(value, bgu);
				}
				else if (LNG.b(name, "out") || LNG.b(name, "output"))
				{
					this.k = new LfN(value, bgu);
				}
				else if (LNG.b(name, "meta"))
				{
					bgt = new LfN(value, bgu);
				}
				else if (LNG.b(name, "return") || LNG.b(name, "diff"))
				{
					bgl = new LfN(value, bgu);
				}
				else if (LNG.b(name, "format"))
				{
					bgo = new LfN(value, bgu);
				}
				else if (LNG.b(name, "cache") || LNG.b(name, "save"))
				{
					// The value is parsed by LDC.Fc and rejected when the result is null or has M
					// or o set; only its p part is kept as the cache name.
					LDN attrName = LDC.Fc(value);
					if ((attrName == null) || attrName.M || attrName.o)
					{
						throw new LVE("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, bgu);
					}
					F = attrName.p;
				}
				else if (LNG.b(name, "page"))
				{
					bgm = new LfN(value, bgu);
				}
				else if (LNG.b(name, "ignoreprefix"))
				{
					ignorePrefix = value;
				}
				else if (LNG.b(name, "user"))
				{
					V = new LfN(value, bgu);
				}
				else if (LNG.b(name, "authtoken"))
				{
					bhj = new LfN(value, bgu);
				}
				else if (LNG.b(name, "httpMethod"))
				{
					H = new LfN(value, bgu);
				}
				else if (LNG.b(name, "password"))
				{
					T = new LfN(value, bgu);
				}
				else if (name.StartsWith("sep"))
				{
					separatorParam = new LfN(value, bgu);
				}
				else if (LNG.b(name, "http_headers"))
				{
					bgy = new LfN(value, bgu);
				}
				else if (LNG.b(name, "authtype"))
				{
					W = new LfN(value, bgu);
					// The scheme is checked here only when W.M() is false; otherwise the evaluated
					// value is checked in U at run time.
					if (!W.M() && !LNG.b(value, "basic") && !LNG.b(value, "digest"))
					{
						throw new LVE("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bgu);
					}
				}
				else if (LNG.b(name, "pagesize"))
				{
					bgn = new LfN(value, bgu);
				}
				else if (LNG.b(name, "item"))
				{
					// item fills both input and output with the same expression and is refused
					// once in or out has already been seen.
					if ((bgq != null) || (k != null))
					{
						throw new LVE("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", bgu);
					}
					bgq = new LfN(value, bgu);
					k = new LfN(value, bgu);
				}
				else if (LNG.b(name, "proxyHost"))
				{
					proxyHostParam = new LfN(value, bgu);
				}
				else if (LNG.b(name, "proxyPort"))
				{
					proxyPortParam = new LfN(value, bgu);
				}
				else if (LNG.b(name, "proxyuser"))
				{
					proxyUserParam = new LfN(value, bgu);
				}
				else if (LNG.b(name, "proxyPassword"))
				{
					proxyPasswordParam = new LfN(value, bgu);
				}
				else if (LNG.b(name, "proxyAuthType"))
				{
					proxyAuthTypeParam = new LfN(value, bgu);
					if (!proxyAuthTypeParam.M() && !LNG.b(value, "basic") && !LNG.b(value, "digest"))
					{
						throw new LVE("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bgu);
					}
				}
				else if (LNG.b(name, "proxySSLType"))
				{
					proxySslTypeParam = new LfN(value, bgu);
					value = value.ToLower();
					if (!proxySslTypeParam.M() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel"))
					{
						throw new LVE("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bgu);
					}
				}
				else
				{
					throw new LVE("rsb:call", "Unknown keyword parameter " + name + ".", bgu);
				}
			}
			if ((bgx == null) && (n == null))
			{
				throw new LVE("rsb:call", "The parameter op must be specified.", bgu);
			}
			if ((H != null) && (bgq == null))
			{
				throw new LVE("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", bgu);
			}
			// All or none: user, password and authtype must appear together, so user and password
			// without authtype throws.
			if (((((this.V == null) && (T == null)) && (W == null)) == false) && ((((this.V != null) && (T != null)) && (W != null)) == false))
			{
				throw new LVE("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", bgu);
			}
			// The same all-or-none rule covers proxyuser, proxyPassword and proxyAuthType.
			if (((((proxyUserParam == null) && (proxyPasswordParam == null)) && (proxyAuthTypeParam == null)) == false) && ((((proxyUserParam != null) && (proxyPasswordParam != null)) && (proxyAuthTypeParam != null)) == false))
			{
				throw new LVE("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", bgu);
			}
		}
		/// <summary>
		/// Runs while a cache name is set or paging is on with f false, and stops once i is set.
		/// The first call copies the context's V item into slot 0 of bhi, and each call appends a
		/// copy of Z(); a failure while copying Z is swallowed.
		/// </summary>
		protected internal void g(LOW context)
		{
			LVs savedItem;
			if (((F != null) || (bhc && !this.f)) && (!i))
			{
				if (bhi.R() == 0)
				{
					savedItem = new LVs("rsb:call saved feed - meta");
					savedItem.vq(context.V(), false);
					bhi.A(0, savedItem);
				}
				try
				{
					savedItem = new LVs("rsb:call saved_feed");
					savedItem.vq(context.Z(), false);
					bhi.Add(savedItem);
				}
				catch (Exception)
				{
				}
			}
		}
		public void N(bool push)
		{
			pushItem = push;
		}
		/// <summary>
		/// Called before the operation runs; with both a formatter and an output stream, it writes
		/// whatever p.KT produces. The operation name sits in the meta item only for the duration
		/// of that call.
		/// </summary>
		protected internal void L(LOW context)
		{
			LVs meta;
			string output;
			if ((p != null) && (bhh != null))
			{
				meta = context.V();
				meta.vT("operation", bgr.vX("_op", true));
				try
				{
					output = p.KT(new LOE(context.V()), null);
					if (!LDC.P(output))
					{
						bhh.HX(LkD.t(output));
					}
				}
				catch (System.IO.IOException ex)
				{
					throw new CodedException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + LkV.U(ex));
				}
				finally
				{
					meta.vT("operation", (LGY)null);
				}
			}
		}
		/// <summary>
		/// Called after the operation; writes the formatter's closing text from p.me() to the same
		/// stream.
		/// </summary>
		protected internal void N()
		{
			string output;
			if ((p != null) && (bhh != null))
			{
				try
				{
					output = p.me();
					if (!LDC.P(output))
					{
						bhh.HX(LkD.t(output));
					}
				}
				catch (System.IO.IOException)
				{
					throw new CodedException("rsb:call", "Unable to write feed formatter output to template stream.");
				}
			}
		}
		/// <summary>
		/// U must run first because it sets every flag and pushed item that the finally block below
		/// relies on.
		/// </summary>
		public virtual void Hl(LOW context)
		{
			CodedException error;
			try
			{
				this.U(context);
				L(context);
				// An LVi ends the run quietly, other coded errors go to the catch handlers through
				// s, and any other exception becomes an LVE naming the operation.
				try
				{
					// A return attribute replaces the operation run with P.
					if (bgl != null)
					{
						this.P(context);
					}
					else
					{
						if (bhc)
						{
							s(context);
						}
						if (!this.f)
						{
							bgx.vm(context, false);
						}
					}
				}
				catch (LVi)
				{
				}
				catch (CodedException callError)
				{
					error = callError;
					if (!(error is LVi))
					{
						s(context, error);
					}
				}
				catch (Exception ex)
				{
					// Probably an runtime exception ... Unload state & continue
					string operation = bgr.vX("_op", true);
					// For op get the message reads Operation get failed with the error…, and
					// without an op it reads Operation failed with the error….
					if (operation == null)
					{
						operation = "";
					}
					else
					{
						operation += " ";
					}
					throw new LVE("rsb:call", "Operation " + operation + "failed with the error: " + LkV.U(ex), bgu);
				}
				N();
				try
				{
					// At most one of h or j runs, and only with no error pending: h when Kz saw at
					// least one row and set R, j otherwise.
					if (bhd == null)
					{
						if ((R) && (h != null))
						{
							h.Hl(context);
						}
						if ((!R) && (j != null))
						{
							j.Hl(context);
						}
					}
				}
				catch (CodedException handlerError)
				{
					error = handlerError;
					s(context, error);
				}
				// Same condition as in g; data is saved only when the run ended without a pending
				// error.
				if (((F != null) || (bhc && !this.f)) && (bhd == null))
				{
					this.J(context);
					// Save the feed ...
				}
				// When t is set, Kz only captured rows through g during the run. Here the cache
				// key is stored under t, and i is set so that g stops and Kz takes the c path. The
				// output item is then processed once as a single row.
				if (t != null)
				{
					bgr.vS(t, e);
					i = true;
					Kz(context, bgw);
				}
			}
			finally
			{
				// Pop every entry for this rsb:call that might be left unpopped ...
				if (bhe)
				{
					// Each flag is set in U right after its push, so only pushes that actually
					// happened are undone, even when U threw part-way.
					context.lj();
				}
				if (bhf)
				{
					context.ll();
				}
				if (bhg)
				{
					context.lE();
				}
				if (bgj != null)
				{
					context.b().c(bgj);
				}
				if (q != null)
				{
					context.b().c(q);
				}
				if (Q)
				{
					context.lM();
				}
				context.I.bfc = savedAuthToken;
				if (hasConnectionSettings)
				{
					context.V(connectionSettings);
				}
				// During the call, the output and meta names point at bgw and bgs; this binds them
				// back to the items they held before U ran.
				if ((this.k != null) && (K != null))
				{
					string itemName = LDC.Fx(this.k.d(context));
					context.b().g(itemName, K);
				}
				if ((bgt != null) && (bgv != null))
				{
					string itemName = LDC.Fx(bgt.d(context));
					context.b().g(itemName, bgv);
				}
				// A pending error is rethrown only after all cleanup above has run.
				if (bhd != null)
				{
					throw bhd;
				}
			}
		}
		public void Kz(LOW context, LVs item)
		{
			this.A++;
			R = true;
			// With paging on, only rows A in the range ((bha-1)*bhb, bha*bhb] go on. For example,
			// page 2 with size 10 keeps rows 11 to 20, while skipped rows still count and still
			// set R.
			if ((bhc) && ((this.A <= ((bha - 1) * bhb)) || (this.A > (bha * bhb))))
			{
				return;
			}
			if (item == null)
			{
				return;
			}
			// With t set and i not yet set, rows are only captured for the cache; otherwise the
			// children run for this row.
			if ((t != null) && (!i))
			{
				g(context);
			}
			else
			{
				c(context, item);
			}
		}
		protected internal void c(LOW context, LVs item)
		{
			bgr.vS("_index", this.A + "");
			string separator;
			LGY children;
			LGU iterator;
			Lkm child;
			Lxs action;
			CodedException pending;
			// An LVU from a child ends the row without error, and other coded errors go through s
			// so that cleanup still happens.
			try
			{
				// Get the separator
				separator = ",";
				// Rows are separated by a comma unless a sep attribute gives another separator.
				if (separatorParam != null)
				{
					separator = separatorParam.d(context);
				}
				context.VO(item);
				context.Vl(item);
				// On the first row of a run, o runs once and the separator is blanked, so children
				// see a separator before every row except the first.
				if (!this.B)
				{
					if (o != null)
					{
						o.Hl(context);
					}
					separator = "";
				}
				this.B = true;
				bgr.vT("_separator", separator);
				// Execute
				children = bgu.Y();
				iterator = children.b();
				while (iterator.He())
				{
					child = (Lkm)iterator.HX();
					action = (Lxs)child.u;
					if (action != null)
					{
						action.Hl(context);
					}
				}
				if (pushItem)
				{
					context.VP(context.Z());
				}
				if ((p != null) && (bhh != null))
				{
					O(item);
				}
				g(context);
			}
			catch (LVU)
			{
			}
			catch (CodedException childError)
			{
				s(context, childError);
			}
			finally
			{
				// D runs after every row, even when a child throws. The item is then cleared and
				// the two pushes above are undone. A pending error is cleared before it is
				// rethrown so the next row starts clean.
				try
				{
					if (D != null)
					{
						D.Hl(context);
					}
				}
				finally
				{
					item.nu("*");
					// Pop everything even if exception from the child is caught ...
					context.ll();
					context.lE();
					// If exception from child exists, throw it first
					if (bhd != null)
					{
						pending = bhd;
						bhd = null;
						throw pending;
					}
				}
			}
		}
		/// <summary>
		/// Per-row formatter output: wraps LVs.A(item, false) in an LOE for p.HI and writes any
		/// text it returns.
		/// </summary>
		protected internal void O(LVs item)
		{
			string output;
			if ((p != null) && (bhh != null))
			{
				try
				{
					output = p.HI(new LOE(LVs.A(item, false)));
					if (!LDC.P(output))
					{
						bhh.HX(LkD.t(output));
					}
				}
				catch (System.IO.IOException ex)
				{
					throw new CodedException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + LkV.U(ex));
				}
			}
		}
		/// <summary>
		/// Handlers run in order until one reports handled; an error raised inside a handler is
		/// stored as pending in place of the original.
		/// </summary>
		protected internal void s(LOW context, CodedException error)
		{
			// Run the error handlers if any exist
			bool handled = false;
			int index;
			LVO handler;
			try
			{
				for (index = 0; index < bgk.R(); index++)
				{
					handler = (LVO)bgk.c(index);
					handler.M(error);
					handler.Hl(context);
					// The assignment in the condition keeps the handler's answer, so the check
					// after the loop sees it.
					if (handled = handler.V())
					{
						break;
					}
				}
			}
			catch (CodedException ex)
			{
				// Unhandled exception raised by the error handler ...
				bhd = ex;
				handled = true;
			}
			// If no exception handler has been found, cache the exception thrown
			if (!handled)
			{
				// With no catch handlers, bgk is empty and the original error becomes pending
				// unchanged.
				bhd = error;
			}
		}
		protected internal void U(LOW context)
		{
			// Saved so Hl's finally block can restore the token that an authtoken attribute
			// replaces below.
			savedAuthToken = context.I.bfc;
			context.i();
			context.Va(S);
			// Reset so the same element can run again; a previous run's paging, flags and pending
			// error must not carry over.
			this.B = false;
			R = false;
			bhd = null;
			this.A = 0;
			bhg = false;
			bhf = false;
			Q = false;
			bhe = false;
			i = false;
			bhc = false;
			bhb = -1;
			bha = 1;
			hasConnectionSettings = false;
			string operation = n.d(context);
			try
			{
				// _op is set before the load so that error messages in Hl can name the operation;
				// a load failure is rewrapped as an LVE.
				bgr.vT("_op", operation);
				bgx = LDC.A(context, bgu.m.cch, operation);
			}
			catch (CodedException)
			{
				throw new LVE("rsb:call", "Unable to load the operation " + operation + ".", bgu);
			}
			// A t attribute without a cache name caches under feed.
			if ((t != null) && (F == null))
			{
				F = "feed";
			}
			connectionSettings.s = n.d(context);
			if (this.V != null)
			{
				connectionSettings.A = this.V.d(context);
			}
			if (T != null)
			{
				connectionSettings.y = T.d(context);
			}
			if (bhj != null)
			{
				connectionSettings.h = bhj.d(context);
				context.I.bfc = connectionSettings.h;
			}
			if (H != null)
			{
				connectionSettings.G = H.d(context);
			}
			if (W != null)
			{
				string authType = W.d(context);
				// The scheme is checked again after evaluation because the expression can yield
				// another value at run time; basic maps to 0 and digest to 1.
				if (LNG.b(authType, "basic"))
				{
					connectionSettings.p = 0;
				}
				else if (LNG.b(authType, "digest"))
				{
					connectionSettings.p = 1;
				}
				else
				{
					throw new LVE("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bgu);
				}
			}
			if (bgy != null)
			{
				connectionSettings.e = bgy.d(context);
			}
			if (proxyHostParam != null)
			{
				connectionSettings.B = proxyHostParam.d(context);
			}
			if (proxyPortParam != null)
			{
				connectionSettings.bfi = LDC.d(proxyPortParam.d(context));
			}
			if (proxyUserParam != null)
			{
				connectionSettings.k = proxyUserParam.d(context);
			}
			if (proxyPasswordParam != null)
			{
				connectionSettings.w = proxyPasswordParam.d(context);
			}
			if (proxyAuthTypeParam != null)
			{
				string authType = proxyAuthTypeParam.d(context);
				if (LNG.b(authType, "basic"))
				{
					connectionSettings.l = 0;
				}
				else if (LNG.b(authType, "digest"))
				{
					connectionSettings.l = 1;
				}
				else
				{
					throw new LVE("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bgu);
				}
			}
			if (proxySslTypeParam != null)
			{
				string sslType = proxySslTypeParam.d(context);
				sslType = sslType.ToLower();
				// Matching is by lowercase prefix, so Automatic maps to 0, always to 1, never to 2
				// and tunnel to 3.
				if (sslType.StartsWith("auto"))
				{
					connectionSettings.R = 0;
				}
				else if (sslType.StartsWith("always"))
				{
					connectionSettings.R = 1;
				}
				else if (sslType.StartsWith("never"))
				{
					connectionSettings.R = 2;
				}
				else if (sslType.StartsWith("tunnel"))
				{
					connectionSettings.R = 3;
				}
				else
				{
					throw new LVE("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bgu);
				}
			}
			context.O(connectionSettings);
			// Lets Hl's finally block call context.V with these settings only when context.O was
			// reached.
			hasConnectionSettings = true;
			// A numeric page sets the page number, and a positive page uses size 10 unless
			// pagesize gives a positive value.
			if (bgm != null)
			{
				string page = bgm.d(context);
				if (LDC.FP(page))
				{
					bha = LDC.d(page);
					if (bha > 0)
					{
						bhb = 10;
						if (bgn != null)
						{
							string pageSizeText = bgn.d(context);
							int pageSize = LDC.d(pageSizeText);
							if (pageSize > 0)
							{
								bhb = pageSize;
							}
						}
					}
					bhc = true;
				}
			}
			// pagesize alone also turns paging on: page defaults to "1", a non-numeric page
			// becomes 1, and a size of 0 or less becomes 10. For example, page 3 with pagesize 0
			// gives page 3 of size 10.
			if (bgn != null)
			{
				string page = bgm != null ? bgm.d(context) : "1";
				if (LDC.FP(page))
				{
					bha = LDC.d(page);
				}
				else
				{
					bha = 1;
				}
				string pageSizeText = bgn.d(context);
				int pageSize = LDC.d(pageSizeText);
				if (pageSize > 0)
				{
					bhb = pageSize;
				}
				else
				{
					bhb = 10;
				}
				bhc = true;
			}
			if (bgo != null)
			{
				p = context.c(bgo.d(context));
			}
			// Registers this object as the row receiver; bhe marks it for context.lj in Hl's
			// finally block.
			context.Z((LxN)this);
			bhe = true;
			bhh = context.U();
			// The output item gets a freshly allocated name and drops any comma-separated ignore
			// prefixes. It is then reset and chained to bgr, so children can read _op, _index and
			// _separator through it.
			bgj = context.Q(bgz);
			bgw = context.J(bgj);
			if (ignorePrefix != null)
			{
				LGY prefixes = LDC.Z(ignorePrefix, ",");
				if (prefixes.R() > 0)
				{
					bgw.b(prefixes);
				}
			}
			bgw.Ha();
			bgw.Hz(bgr);
			q = context.Q(b);
			bgs = context.J(q);
			if (bgq != null)
			{
				// Input names come from LDC.Z with no explicit separator and are read last to
				// first. Every attribute of each named item is copied into bgp, and a missing item
				// throws.
				LGY inputNames = LDC.Z(bgq.d(context).ToLower(), (string)null);
				bgp = new LVs("rsb:call input_reference");
				for (int index = inputNames.R() - 1; index >= 0; index--)
				{
					LVs source = context.F((string)inputNames.c(index));
					if (source == null)
					{
						throw new LVE("rsb:call", "Item " + bgq.d(context) + " used as an input item does not exist.", bgu);
					}
					LGY attrNames = source.ve("*", true);
					for (int attrIndex = 0; attrIndex < attrNames.R(); attrIndex++)
					{
						string attrName = (string)attrNames.c(attrIndex);
						LGY values = source.vy(attrName, true);
						bgp.vT(attrName, values);
					}
				}
			}
			// The output name is bound to bgw for the call's duration, with the item previously
			// under that name kept in K and chained behind it.
			if (this.k != null)
			{
				string itemName = LDC.Fx(this.k.d(context));
				K = context.J(itemName);
				bgw.Hz(K);
				context.b().g(itemName, bgw);
			}
			if (bgt != null)
			{
				string itemName = LDC.Fx(bgt.d(context));
				bgv = context.J(itemName);
				bgs.Hz(bgv);
				context.b().g(itemName, bgs);
			}
			// The cache key is the cache name plus the op, plus any query from context.g(). For
			// example, feed, get and a=1 give feed/get?a=1, which then goes through LDC.O and gets
			// the memory-cache prefix.
			if ((F != null) || bhc)
			{
				bhi = new LGY();
				e = F + "/" + n.d(context);
				string query = LDC.s(context.g());
				if (!query.Equals(""))
				{
					int queryStart = e.IndexOf('?');
					e = e + (((queryStart == -1) ? "?" : "&") + query);
				}
				e = "rsbcache://local/mem/" + LDC.O(e);
			}
			// Pushed in the order input, output, meta, with each push flagged for undoing in Hl's
			// finally block.
			if (bgp != null)
			{
				context.VO(bgp);
				bhf = true;
			}
			if (bgw != null)
			{
				context.Vl(bgw);
				bhg = true;
			}
			if (bgs != null)
			{
				context.Vc(bgs);
				Q = true;
			}
			bgw.Hz(context.g());
		}
		protected internal void s(LOW context)
		{
		}
		protected internal void P(LOW context)
		{
			// Runs the return attribute's feed and hands each entry from index 1 on to context.VV
			// through bgw, clearing bgw after each. This skips slot 0, the same slot g fills with
			// meta data.
			LfJ feed = new LfJ(LDC.E(bgu.m.ccg), n.d(context));
			feed.B = LfJ.W;
			feed.c = LfJ.F;
			feed.bit = LDC.U(context, bgl.d(context));
			feed.biy = true;
			feed.R(context);
			for (int index = 1; index < feed.b(); index++)
			{
				bgw.vq(feed.N(index), false);
				context.VV(bgw);
				bgw.nu("*");
			}
		}
		public void He(Lkm element)
		{
			// Each accepted child is passed to bgu.V. Catch handlers are appended in order, and
			// that order is the one s tries them in. A later LfC, Lfq or LOB replaces an earlier
			// one, but a second LfU throws.
			if (element.u is LVO)
			{
				bgu.V(element);
				bgk.N(element.u);
			}
			else if (element.u is LfC)
			{
				bgu.V(element);
				j = (LfC)element.u;
			}
			else if (element.u is Lfq)
			{
				bgu.V(element);
				o = (Lfq)element.u;
			}
			else if (element.u is LOB)
			{
				bgu.V(element);
				h = (LOB)element.u;
			}
			else if (element.u is LfU)
			{
				if (D == null)
				{
					D = (LfU)element.u;
				}
				else
				{
					// Error since rsb:finally can not be repeated
					throw new LVE("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", bgu);
				}
				bgu.V(element);
			}
		}
		/// <summary>
		/// Records the cache key in the _feeds item under the cache name's K part and stores the
		/// captured data under that key in context.r.
		/// </summary>
		protected internal void J(LOW context)
		{
			LDN feedName;
			LVs feeds;
			if (F != null)
			{
				feedName = LDC.Fc(F);
				feeds = context.J("_feeds");
				feeds.vj(feedName.K, e);
				context.r.g(e, bhi);
			}
		}
	}
}
