/*
 * Executes a named operation for an rsb:call element and runs the element's child commands once
 * for each item the operation produces. The constructor validates the keyword attributes. IE then
 * calls v to reset per-run state, apply HTTP and proxy settings and bind the output, meta and
 * input items. It dispatches the operation, or a request when return/diff is set, and its finally
 * block undoes each context push that v recorded in its flags. Each produced item arrives through
 * hq, which applies paging and either caches the item or hands it to p. Y routes errors to the
 * child catch handlers, and an error that none of them handles stays pending and is rethrown
 * later.
 */
using System;
using System.IO;

namespace reo150g
{
	internal class PFF : PNa, PFN, PNt
	{
		protected internal Ptl k;
		protected internal Pst w;
		protected internal Pst B;
		protected internal Pst R;
		protected internal bool T;
		protected internal PFa bnd;
		protected internal Pst i;
		protected internal PFa bni;
		protected internal Pst bnj;
		protected internal Pst bnk;
		protected internal Poo Q;
		protected internal PFa L;
		protected internal PFa V;
		protected internal PFa bnl;
		protected internal Pst D;
		public Pst f;
		protected internal Pst g;
		protected internal Pst X;
		protected internal bool d;
		protected internal bool bns;
		protected internal bool m;
		protected internal bool r;
		protected internal Pst bnw;
		protected internal Pst K;
		private string ignorePrefix;
		protected internal string bmz = null;
		protected internal string J = null;
		protected internal Pst j = null;
		protected internal PsY bna = null;
		private bool emitItemOutput = false;
		public string U = null;
		protected internal bool C = false;
		protected internal PNa y = null;
		protected internal bool E = false;
		protected internal string h = null;
		protected internal PsJ b = null;
		protected internal PMz I = null;
		protected internal Pst bnc = null;
		protected internal bool H = false;
		protected internal int bne = 0;
		protected internal PxE bnf = null;
		protected internal int bng = 1;
		protected internal PFa bnh = new PFa("rsb:call magicattrs");
		public string c = "_meta";
		public PNb bnm = null;
		protected internal string bnn = null;
		public string x = "_out";
		protected internal int bno = 1;
		protected internal int bnp = -1;
		protected internal bool bnq = false;
		protected internal PFH bnr = null;
		protected internal PNz bnt = null;
		protected internal Ptl bnu = null;
		protected internal string bnv = null;
		private string savedAuthToken = null;
		private PMW httpSettings = new PMW();
		private bool hasHttpSettings = false;
		private Pst separatorParam = null;
		private Pst proxyHostParam = null;
		private Pst proxyPortParam = null;
		private Pst proxyUserParam = null;
		private Pst proxyPasswordParam = null;
		private Pst proxyAuthTypeParam = null;
		private Pst proxySslTypeParam = null;

		public PFF()
		{
		}

		/// <summary>
		/// Reads the element's attributes into Pst parameters one at a time. An unrecognized name
		/// throws at once, and a repeated keyword replaces the earlier value.
		/// </summary>
		public PFF(Poo node)
		{
			T = false;
			Q = node;
			// bng is the node's L value, which v passes to context.Jv at the start of every run.
			bng = Q.L;
			k = new Ptl();
			// The meta name defaults to "_meta" unless a meta attribute overrides it.
			bnj = new Pst("_meta", Q);
			PtY attributes = node.n.s();
			while (attributes.Ic())
			{
				PoD attribute = (PoD)attributes.Iy();
				string name = attribute.A();
				string value = attribute.C();
				// An attribute whose value PMx.M flags is skipped entirely, so it neither sets a
				// parameter nor raises the unknown-keyword error.
				if (PMx.M(value))
				{
					continue;
				}
				// Any name beginning with "op" in any letter case selects the operation, for
				// example "op" or "Operation".
				if (name.ToLower().StartsWith("op"))
				{
					f = new Pst(value, Q);
				}
				else if (Prv.G(name, "in") || Prv.G(name, "input"))
				{
					i = new Pst(value, Q);
				}
				else if (Prv.G(name, "out") || Prv.G(name, "output"))
				{
					D = new Pst(value, Q);
				}
				else if (Prv.G(name, "meta"))
				{
					bnj = new Pst(value, Q);
				}
				else if (Prv.G(name, "return") || Prv.G(name, "diff"))
				{
					w = new Pst(value, Q);
				}
				else if (Prv.G(name, "format"))
				{
					bnc = new Pst(value, Q);
				}
				else if (Prv.G(name, "cache") || Prv.G(name, "save"))
				{
					PMt cacheName = PMx.Lp(value);
					// The cache name must parse through PMx.Lp and must not be flagged P or l.
					// Only its t part is kept in h.
					if (cacheName == null || cacheName.P || cacheName.l)
					{
						throw new PFq("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, Q);
					}
					h = cacheName.t;
				}
				else if (Prv.G(name, "page"))
				{
					B = new Pst(value, Q);
				}
				else if (Prv.G(name, "ignoreprefix"))
				{
					ignorePrefix = value;
				}
				else if (Prv.G(name, "user"))
				{
					bnw = new Pst(value, Q);
				}
				else if (Prv.G(name, "authtoken"))
				{
					K = new Pst(value, Q);
				}
				else if (Prv.G(name, "httpMethod"))
				{
					bnk = new Pst(value, Q);
				}
				else if (Prv.G(name, "password"))
				{
					X = new Pst(value, Q);
				}
				else if (name.StartsWith("sep"))
				{
					// Unlike the op test, this prefix test is case-sensitive, so "sep" and
					// "separator" match but "Sep" does not.
					separatorParam = new Pst(value, Q);
				}
				else if (Prv.G(name, "http_headers"))
				{
					g = new Pst(value, Q);
				}
				else if (Prv.G(name, "authtype"))
				{
					j = new Pst(value, Q);
					// A value for which j() is true is let through here and checked again in v
					// once it has been evaluated. Any other value must literally be basic or
					// digest.
					if (!(j.j() || Prv.G(value, "basic") || Prv.G(value, "digest")))
					{
						throw new PFq("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Q);
					}
				}
				else if (Prv.G(name, "pagesize"))
				{
					R = new Pst(value, Q);
				}
				else if (Prv.G(name, "item"))
				{
					// Only in or out attributes read before item are detected here. Item sets both
					// the input and the output to the same value.
					if (i != null || D != null)
					{
						throw new PFq("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", Q);
					}
					i = new Pst(value, Q);
					D = new Pst(value, Q);
				}
				else if (Prv.G(name, "proxyHost"))
				{
					proxyHostParam = new Pst(value, Q);
				}
				else if (Prv.G(name, "proxyPort"))
				{
					proxyPortParam = new Pst(value, Q);
				}
				else if (Prv.G(name, "proxyuser"))
				{
					proxyUserParam = new Pst(value, Q);
				}
				else if (Prv.G(name, "proxyPassword"))
				{
					proxyPasswordParam = new Pst(value, Q);
				}
				else if (Prv.G(name, "proxyAuthType"))
				{
					proxyAuthTypeParam = new Pst(value, Q);
					if (!(proxyAuthTypeParam.j() || Prv.G(value, "basic") || Prv.G(value, "digest")))
					{
						throw new PFq("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Q);
					}
				}
				else if (Prv.G(name, "proxySSLType"))
				{
					proxySslTypeParam = new Pst(value, Q);
					value = value.ToLower();
					// The value is lowercased and matched by prefix, so "Automatic" passes because
					// it starts with "auto".
					if (!(proxySslTypeParam.j() || value.StartsWith("auto") || value.StartsWith("always") || value.StartsWith("never") || value.StartsWith("tunnel")))
					{
						throw new PFq("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Q);
					}
				}
				else
				{
					throw new PFq("rsb:call", "Unknown keyword parameter " + name + ".", Q);
				}
			}
			if (bnm == null && f == null)
			{
				throw new PFq("rsb:call", "The parameter op must be specified.", Q);
			}
			if (bnk != null && i == null)
			{
				throw new PFq("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", Q);
			}
			// user, password and authtype must be given all together or not at all. For example,
			// user and password without authtype throws.
			bool noHttpAuth = bnw == null && X == null && j == null;
			bool fullHttpAuth = bnw != null && X != null && j != null;
			if (!noHttpAuth && !fullHttpAuth)
			{
				throw new PFq("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", Q);
			}
			// The three proxy credentials follow the same all-or-none rule as the HTTP ones.
			bool noProxyAuth = proxyUserParam == null && proxyPasswordParam == null && proxyAuthTypeParam == null;
			bool fullProxyAuth = proxyUserParam != null && proxyPasswordParam != null && proxyAuthTypeParam != null;
			if (!noProxyAuth && !fullProxyAuth)
			{
				throw new PFq("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", Q);
			}
		}

		/// <summary>
		/// Appends the current item to the cache list bnu. Nothing is stored when there is no cache
		/// name and either paging is off or H is set, and nothing is stored once C is set for the
		/// replay in IE. The first call stores a copy of the meta item at position 0, so the list
		/// holds the meta item followed by the items.
		/// </summary>
		protected internal void M(Pxr context)
		{
			if (h == null && (!bnq || H) || C)
			{
				return;
			}
			if (bnu.w() == 0)
			{
				PFa meta = new PFa("rsb:call saved feed - meta");
				meta.hS(context.z(), false);
				bnu.B(0, meta);
			}
			try
			{
				PFa item = new PFa("rsb:call saved_feed");
				item.hS(context.Jl(), false);
				bnu.Add(item);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// When set, p pushes context.Jl() through context.Jx after each item's children have run.
		/// </summary>
		public void N(bool n)
		{
			emitItemOutput = n;
		}

		/// <summary>
		/// Writes the formatter header once per run, before any item. While I.hL runs, the
		/// operation name is exposed as the meta item's "operation" attribute, and the finally
		/// block clears it even if writing fails. Does nothing unless both a formatter and an
		/// output stream exist.
		/// </summary>
		protected internal void F(Pxr context)
		{
			if (I == null || bnt == null)
			{
				return;
			}
			PFa meta = context.z();
			meta.LL("operation", bnh.LD("_op", true));
			try
			{
				try
				{
					string header = I.hL(new Pxq(context.z()), null);
					if (!PMx.M(header))
					{
						bnt.af(Poc.w(header));
					}
				}
				catch (IOException ex)
				{
					throw new PFH("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + PoN.v(ex));
				}
			}
			finally
			{
				meta.LL("operation", (Ptl)null);
			}
		}

		/// <summary>
		/// Writes the formatter footer after all items. An IOException becomes a PFH.
		/// </summary>
		protected internal void l()
		{
			if (I == null || bnt == null)
			{
				return;
			}
			try
			{
				string footer = I.nc();
				if (!PMx.M(footer))
				{
					bnt.af(Poc.w(footer));
				}
			}
			catch (IOException)
			{
				throw new PFH("rsb:call", "Unable to write feed formatter output to template stream.");
			}
		}

		/// <summary>
		/// Runs one execution of the call. The order matters: v must bind items and settings before
		/// F writes the header, and l() writes the footer only after every item has passed through
		/// hq.
		/// </summary>
		public virtual void IE(Pxr n)
		{
			try
			{
				v(n);
				F(n);
				try
				{
					// With a return/diff attribute, o fetches the operation as a request instead
					// of invoking it through bnm.
					if (w != null)
					{
						o(n);
					}
					else
					{
						if (bnq)
						{
							t(n);
						}
						if (!H)
						{
							bnm.hb(n, false);
						}
					}
				}
				catch (PFu)
				{
				}
				catch (PFH ex)
				{
					// A PFH goes to the catch children through Y. If none handles it, it stays in
					// bnr and is thrown at the end of the finally block.
					Y(n, ex);
				}
				catch (Exception ex)
				{
					// Any other exception is wrapped with the operation name, as in "Operation
					// list failed with the error: ...". The name is left out if none was stored.
					string operation = bnh.LD("_op", true);
					operation = operation == null ? "" : operation + " ";
					throw new PFq("rsb:call", "Operation " + operation + "failed with the error: " + PoN.v(ex), Q);
				}
				l();
				try
				{
					// These children run only when no error is pending: bnf runs when hq saw at
					// least one item (T), and y runs when none arrived.
					if (bnr == null)
					{
						if (T && bnf != null)
						{
							bnf.IE(n);
						}
						if (!T && y != null)
						{
							y.IE(n);
						}
					}
				}
				catch (PFH ex)
				{
					Y(n, ex);
				}
				// Stores the cache under the same condition as M, and only when no error is
				// pending.
				if (!(h == null && (!bnq || H) || bnr != null))
				{
					l(n);
				}
				// When U is set, items were only cached during the run. Here the cache URL is
				// published under attribute U of bnh, C switches caching off, and hq is called
				// once with the output item so that p now runs the children.
				if (U != null)
				{
					bnh.Lh(U, bnv);
					C = true;
					hq(n, bnl);
				}
			}
			finally
			{
				// Each pop runs only if v set its flag, so a failure part-way through v undoes
				// only the pushes that actually happened.
				if (d)
				{
					n.JJ();
				}
				if (bns)
				{
					n.JU();
				}
				if (r)
				{
					n.Jc();
				}
				if (J != null)
				{
					n.i().H(J);
				}
				if (bmz != null)
				{
					n.i().H(bmz);
				}
				if (m)
				{
					n.Jh();
				}
				n.m.X = savedAuthToken;
				// hasHttpSettings is true only once v has reached context.l, so n.F runs only
				// after settings were applied.
				if (hasHttpSettings)
				{
					n.F(httpSettings);
				}
				// Rebinds the out and meta names to the items they held before v replaced them
				// with bnl and bni.
				if (D != null && V != null)
				{
					string outputName = PMx.LN(D.o(n));
					n.i().G(outputName, V);
				}
				if (bnj != null && L != null)
				{
					string metaName = PMx.LN(bnj.o(n));
					n.i().G(metaName, L);
				}
				// A pending error is thrown last, after the context has been restored.
				if (bnr != null)
				{
					throw bnr;
				}
			}
		}

		/// <summary>
		/// Receives each item the operation produces. bne counts every call, including items
		/// outside the page and null items, and T records that at least one item arrived. With
		/// paging, only counts in ((bno-1)*bnp, bno*bnp] pass; for example, page 2 with size 10
		/// keeps the 11th to 20th items.
		/// </summary>
		public void hq(Pxr n, PFa z)
		{
			bne++;
			T = true;
			bool inPage = bne > (bno - 1) * bnp && bne <= bno * bnp;
			if (bnq && !inPage)
			{
				return;
			}
			if (z == null)
			{
				return;
			}
			// While U is set and replay has not started, items are only cached. After IE sets C,
			// they go to p.
			if (U != null && !C)
			{
				M(n);
			}
			else
			{
				p(n, z);
			}
		}

		/// <summary>
		/// Runs the element's child commands for one item. The item is pushed by both Jc and JG,
		/// and in the finally block it is popped and all its attributes are cleared, so the next
		/// item starts empty.
		/// </summary>
		protected internal void p(Pxr context, PFa item)
		{
			// _index is the 1-based count kept by hq.
			bnh.Lh("_index", bne.ToString());
			try
			{
				try
				{
					string separator = ",";
					if (separatorParam != null)
					{
						separator = separatorParam.o(context);
					}
					context.Jc(item);
					context.JG(item);
					// On the first item only, b runs and the separator is blanked. Commands
					// therefore see "" as _separator for the first item and "," (or the sep value)
					// for every later one.
					if (!E)
					{
						if (b != null)
						{
							b.IE(context);
						}
						separator = "";
					}
					E = true;
					bnh.LL("_separator", separator);
					PtY children = Q.w().s();
					while (children.Ic())
					{
						Poo child = (Poo)children.Iy();
						PNa command = (PNa)child.I;
						if (command != null)
						{
							command.IE(context);
						}
					}
					if (emitItemOutput)
					{
						context.Jx(context.Jl());
					}
					if (I != null && bnt != null)
					{
						s(item);
					}
					// Caching runs last, after the children and the formatter output.
					M(context);
				}
				catch (PFY)
				{
				}
				catch (PFH ex)
				{
					Y(context, ex);
				}
			}
			finally
			{
				// bna runs even if the children failed. A pending error is then cleared from bnr
				// before it is thrown, so it is not thrown again from bnr.
				try
				{
					if (bna != null)
					{
						bna.IE(context);
					}
				}
				finally
				{
					item.aV("*");
					context.JU();
					context.Jc();
					if (bnr != null)
					{
						PFH pending = bnr;
						bnr = null;
						throw pending;
					}
				}
			}
		}

		/// <summary>
		/// Writes the formatter's output for one item. An IOException becomes a PFH so that Y can
		/// route it to the catch handlers.
		/// </summary>
		protected internal void s(PFa item)
		{
			if (I == null || bnt == null)
			{
				return;
			}
			try
			{
				string formatted = I.IU(new Pxq(PFa.v(item, false)));
				if (!PMx.M(formatted))
				{
					bnt.af(Poc.w(formatted));
				}
			}
			catch (IOException ex)
			{
				throw new PFH("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + PoN.v(ex));
			}
		}

		/// <summary>
		/// Offers an error to the catch children in the order ah added them: each one receives the
		/// error through M, is run, and is asked through N whether its code matched. The first
		/// match stops the loop. If a handler itself throws a PFH, that error becomes the pending
		/// one. If none matches, the original error stays pending in bnr.
		/// </summary>
		protected internal void Y(Pxr context, PFH error)
		{
			bool handled = false;
			try
			{
				for (int index = 0; index < k.w(); index++)
				{
					PFs handler = (PFs)k.R(index);
					handler.M(error);
					handler.IE(context);
					handled = handler.N();
					if (handled)
					{
						break;
					}
				}
			}
			catch (PFH ex)
			{
				bnr = ex;
				handled = true;
			}
			if (!handled)
			{
				bnr = error;
			}
		}

		/// <summary>
		/// Prepares one run: resets per-run state, loads the operation, applies HTTP settings,
		/// computes paging, binds the output, meta and input items, and builds the cache URL. The
		/// flags d, bns, r and m are set right after their matching context pushes so that IE's
		/// finally block can undo exactly those pushes.
		/// </summary>
		protected internal void v(Pxr context)
		{
			// Saved first, so the finally block can restore the caller's token even when loading
			// the operation fails.
			savedAuthToken = context.m.X;
			context.Q();
			context.Jv(bng);
			E = false;
			T = false;
			bnr = null;
			bne = 0;
			r = false;
			bns = false;
			m = false;
			d = false;
			C = false;
			bnq = false;
			bnp = -1;
			bno = 1;
			hasHttpSettings = false;
			string operation = f.o(context);
			try
			{
				bnh.LL("_op", operation);
				bnm = PMx.o(context, Q.ckt.clw, operation);
			}
			catch (PFH)
			{
				throw new PFq("rsb:call", "Unable to load the operation " + operation + ".", Q);
			}
			// Setting U implies caching, so a default cache name is used when none was given.
			if (U != null && h == null)
			{
				h = "feed";
			}
			// The HTTP settings are captured before any override, so IE can restore them.
			httpSettings.W = f.o(context);
			if (bnw != null)
			{
				httpSettings.Q = bnw.o(context);
			}
			if (X != null)
			{
				httpSettings.a = X.o(context);
			}
			if (K != null)
			{
				httpSettings.H = K.o(context);
				context.m.X = httpSettings.H;
			}
			if (bnk != null)
			{
				httpSettings.x = bnk.o(context);
			}
			if (j != null)
			{
				string authType = j.o(context);
				// The evaluated value is checked again here because the constructor let a dynamic
				// value through. Basic maps to 0 and digest to 1.
				if (Prv.G(authType, "basic"))
				{
					httpSettings.p = 0;
				}
				else if (Prv.G(authType, "digest"))
				{
					httpSettings.p = 1;
				}
				else
				{
					throw new PFq("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Q);
				}
			}
			if (g != null)
			{
				httpSettings.S = g.o(context);
			}
			if (proxyHostParam != null)
			{
				httpSettings.bln = proxyHostParam.o(context);
			}
			if (proxyPortParam != null)
			{
				httpSettings.Y = PMx.LK(proxyPortParam.o(context));
			}
			if (proxyUserParam != null)
			{
				httpSettings.c = proxyUserParam.o(context);
			}
			if (proxyPasswordParam != null)
			{
				httpSettings.o = proxyPasswordParam.o(context);
			}
			if (proxyAuthTypeParam != null)
			{
				string proxyAuthType = proxyAuthTypeParam.o(context);
				if (Prv.G(proxyAuthType, "basic"))
				{
					httpSettings.f = 0;
				}
				else if (Prv.G(proxyAuthType, "digest"))
				{
					httpSettings.f = 1;
				}
				else
				{
					throw new PFq("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Q);
				}
			}
			if (proxySslTypeParam != null)
			{
				// Matches by prefix on the lowercased value: auto gives 0, always 1, never 2 and
				// tunnel 3.
				string sslType = proxySslTypeParam.o(context).ToLower();
				if (sslType.StartsWith("auto"))
				{
					httpSettings.g = 0;
				}
				else if (sslType.StartsWith("always"))
				{
					httpSettings.g = 1;
				}
				else if (sslType.StartsWith("never"))
				{
					httpSettings.g = 2;
				}
				else if (sslType.StartsWith("tunnel"))
				{
					httpSettings.g = 3;
				}
				else
				{
					throw new PFq("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Q);
				}
			}
			context.l(httpSettings);
			hasHttpSettings = true;
			// A numeric page turns paging on with size 10, unless pagesize gives a positive
			// number. A page of zero or less leaves bnp at -1 but still sets bnq.
			if (B != null)
			{
				string page = B.o(context);
				if (PMx.LC(page))
				{
					bno = PMx.LK(page);
					if (bno > 0)
					{
						bnp = 10;
						if (R != null)
						{
							int size = PMx.LK(R.o(context));
							if (size > 0)
							{
								bnp = size;
							}
						}
					}
					bnq = true;
				}
			}
			// When pagesize is present, this block recomputes both values: a missing or
			// non-numeric page becomes 1 and a size that is not positive becomes 10. For example,
			// page 3 with pagesize 0 selects items 21 to 30.
			if (R != null)
			{
				string page = B != null ? B.o(context) : "1";
				bno = PMx.LC(page) ? PMx.LK(page) : 1;
				int size = PMx.LK(R.o(context));
				bnp = size > 0 ? size : 10;
				bnq = true;
			}
			if (bnc != null)
			{
				I = context.G(bnc.o(context));
			}
			context.Jh((PNt)this);
			// d records this registration so that IE's finally block calls n.JJ.
			d = true;
			bnt = context.N();
			// J and bmz are the names JJ returns for the output and meta items. IE's finally block
			// releases them through i().H.
			J = context.JJ(this.x);
			bnl = context.N(J);
			if (ignorePrefix != null)
			{
				// ignorePrefix is split on commas and applied only when the list is not empty.
				Ptl prefixes = PMx.K(ignorePrefix, ",");
				if (prefixes.w() > 0)
				{
					bnl.G(prefixes);
				}
			}
			bnl.IT();
			bnl.aT(bnh);
			bmz = context.JJ(this.c);
			bni = context.N(bmz);
			if (i != null)
			{
				// The input names are lowercased and split by PMx.K. Their attributes are merged
				// into one bnd item, walking the list from last to first. A missing input item
				// throws.
				Ptl inputNames = PMx.K(i.o(context).ToLower(), (string)null);
				bnd = new PFa("rsb:call input_reference");
				for (int inputIndex = inputNames.w() - 1; inputIndex >= 0; inputIndex--)
				{
					PFa input = context.R((string)inputNames.R(inputIndex));
					if (input == null)
					{
						throw new PFq("rsb:call", "Item " + i.o(context) + " used as an input item does not exist.", Q);
					}
					Ptl attributeNames = input.Lg("*", true);
					for (int attributeIndex = 0; attributeIndex < attributeNames.w(); attributeIndex++)
					{
						string attributeName = (string)attributeNames.R(attributeIndex);
						Ptl attributeValues = input.hZ(attributeName, true);
						bnd.LL(attributeName, attributeValues);
					}
				}
			}
			if (D != null)
			{
				// V keeps whatever item the out name referred to and is attached to bnl. The name
				// is then rebound to bnl for the rest of the run.
				string outputName = PMx.LN(D.o(context));
				V = context.N(outputName);
				bnl.aT(V);
				context.i().G(outputName, bnl);
			}
			if (bnj != null)
			{
				string metaName = PMx.LN(bnj.o(context));
				L = context.N(metaName);
				bni.aT(L);
				context.i().G(metaName, bni);
			}
			if (h != null || bnq)
			{
				bnu = new Ptl();
				// Example: cache name "feed", op "list" and query "a=1" give "feed/list?a=1"
				// before PMx.Lu and the rsbcache prefix are applied. "&" is used instead of "?"
				// when the op already contains "?".
				bnv = h + "/" + f.o(context);
				string query = PMx.C(context.R());
				if (!query.Equals(""))
				{
					int queryStart = bnv.IndexOf('?');
					bnv = bnv + (queryStart == -1 ? "?" : "&") + query;
				}
				bnv = "rsbcache://local/mem/" + PMx.Lu(bnv);
			}
			if (bnd != null)
			{
				context.Jc(bnd);
				bns = true;
			}
			if (bnl != null)
			{
				context.JG(bnl);
				r = true;
			}
			if (bni != null)
			{
				context.JQ(bni);
				m = true;
			}
			bnl.aT(context.R());
		}

		protected internal void t(Pxr n)
		{
		}

		/// <summary>
		/// Runs the request named by op, with w's value as bph. Each result item from index 1
		/// onward is copied into bnl, handed to context.JF, and cleared before the next one.
		/// </summary>
		protected internal void o(Pxr context)
		{
			PsH request = new PsH(PMx.p(Q.ckt.clv), f.o(context));
			request.Y = PsH.bpf;
			request.v = PsH.r;
			request.bph = PMx.w(context, w.o(context));
			request.bpl = true;
			request.R(context);
			for (int index = 1; index < request.w(); index++)
			{
				bnl.hS(request.l(index), false);
				context.JF(bnl);
				bnl.aV("*");
			}
		}

		/// <summary>
		/// Claims special child elements: catch handlers are appended to k in document order, Psx
		/// becomes y, PsJ becomes b, PxE becomes bnf, and a single PsY becomes bna. A second PsY
		/// throws. Each claimed child is passed to Q.d.
		/// </summary>
		public void ah(Poo n)
		{
			if (n.I is PFs)
			{
				Q.d(n);
				k.w(n.I);
			}
			else if (n.I is Psx)
			{
				Q.d(n);
				y = (Psx)n.I;
			}
			else if (n.I is PsJ)
			{
				Q.d(n);
				this.b = (PsJ)n.I;
			}
			else if (n.I is PxE)
			{
				Q.d(n);
				bnf = (PxE)n.I;
			}
			else if (n.I is PsY)
			{
				if (bna != null)
				{
					throw new PFq("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", Q);
				}
				bna = (PsY)n.I;
				Q.d(n);
			}
		}

		/// <summary>
		/// Publishes the cache: the _feeds item maps the x part of the cache name to the cache URL,
		/// and the list bnu is stored under that URL in context.S.
		/// </summary>
		protected internal void l(Pxr context)
		{
			if (h != null)
			{
				PMt cacheName = PMx.Lp(h);
				PFa feeds = context.N("_feeds");
				feeds.Lf(cacheName.x, bnv);
				context.S.G(bnv, bnu);
			}
		}
	}
}
