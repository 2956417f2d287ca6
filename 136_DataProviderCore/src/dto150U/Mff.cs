/*
 * Runs a configured operation call for a script element and streams its results through optional
 * formatting, paging, caching and error handling. The Mff constructor turns the element's
 * attributes into expressions, and of() collects special children: catch handlers, empty-result
 * and per-item headers, a trailing section, and one finally block. At run time oE calls t() to
 * reset state and push items onto the context, then c() writes the formatter header, then either
 * runs the operation or a query. Each result item goes through Dj, which applies the page window,
 * then O() or N(). Errors are routed to the Mfa handlers through V and kept in bnw until a finally
 * block rethrows them, after the context pushes are undone.
 */
namespace dto150U
{

	using System;
	using System.IO;

	internal class Mff : MQt, MfQ, MQx
	{
		protected internal void N(MIw context)
		{
			Mft entry;
			if ((bne == null && (!X || bnf)) || q)
			{
				return;
			}
			// The first saved entry, filled from context.t(), goes in at index 0, so it always
			// comes before the items saved after it.
			if (bnz.I() == 0)
			{
				entry = new Mft("rsb:call saved feed - meta");
				entry.Eo(context.t(), false);
				bnz.a(0, entry);
			}
			try
			{
				entry = new Mft("rsb:call saved_feed");
				entry.Eo(context.ME(), false);
				bnz.Add(entry);
			}
			catch (Exception)
			{
			}
		}

		public void y(bool value)
		{
			appendResult = value;
		}

		/// <summary>
		/// Writes the formatter header. "operation" is set on the meta item only while Dh runs and
		/// is cleared in the finally, even when the write fails.
		/// </summary>
		protected internal void c(MIw context)
		{
			Mft meta;
			string output;
			if (x != null && bny != null)
			{
				meta = context.t();
				meta.Eh("operation", bni.Ei("_op", true));
				try
				{
					output = x.Dh(new MIY(context.t()), null);
					if (!MjI.M(output))
						bny.oR(MHK.b(output));
				}
				catch (IOException ex)
				{
					throw new MfP("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + MHQ.O(ex));
				}
				finally
				{
					meta.Eh("operation", (MxU)null);
				}
			}
		}

		/// <summary>
		/// Writes the formatter footer from xT(), after all items have been formatted.
		/// </summary>
		protected internal void N()
		{
			string output;
			if (x != null && bny != null)
			{
				try
				{
					output = x.xT();
					if (!MjI.M(output))
						bny.oR(MHK.b(output));
				}
				catch (IOException)
				{
					throw new MfP("rsb:call", "Unable to write feed formatter output to template stream.");
				}
			}
		}

		/// <summary>
		/// t() must run first because it resets every flag that the finally block below reads. If t
		/// throws partway, only the pushes it reached are undone.
		/// </summary>
		public virtual void oE(MIw context)
		{
			try
			{
				t(context);
				this.c(context);

				try
				{
					// A return/diff expression replaces the operation call with the query in g().
					if (W != null)
					{
						g(context);
					}
					else
					{
						if (X)
						{
							M(context);
						}
						if (bnf == false)
						{
							bnp.Dz(context, false);
						}
					}
				}
				catch (Mfc)
				{
				}
				catch (MfP error)
				{
					if (!(error is Mfc))
					{
						V(context, error);
					}
				}
				catch (Exception ex)
				{
					// The op name gets a trailing space only when present, so the message reads
					// "Operation x failed…" or "Operation failed…".
					string op = bni.Ei("_op", true);
					if (op == null)
					{
						op = "";
					}
					else
					{
						op += " ";
					}
					throw new MfY("rsb:call", "Operation " + op + "failed with the error: " + MHQ.O(ex), bnl);
				}

				this.N();

				try
				{
					// When there is no pending error, T chooses the follow-up section. bnh runs if
					// at least one item reached Dj, and U runs if none did.
					if (bnw == null)
					{
						if (T && bnh != null)
						{
							bnh.oE(context);
						}
						if (T == false && U != null)
						{
							U.oE(context);
						}
					}
				}
				catch (MfP error)
				{
					V(context, error);
				}
				if (!((bne == null && (!X || bnf)) || bnw != null))
				{
					e(context);
				}
				// Publishes the cache URL under attribute k of bni. Setting q first makes the
				// extra Dj call go to O() instead of saving again.
				if (k != null)
				{
					bni.En(k, boa);
					q = true;
					this.Dj(context, bnn);
				}
			}
			finally
			{
				// Each flag pairs with a push in t: bnx with context.l(), H with Ab, b with AD,
				// and p with AC.
				if (bnx)
				{
					context.MM();
				}
				if (H)
				{
					context.Mn();
				}
				if (b)
				{
					context.Mj();
				}
				if (l != null)
					context.U().N(l);
				if (bnc != null)
					context.U().N(bnc);
				if (p)
				{
					context.MK();
				}
				context.bqj.bmb = previousAuthToken;
				if (hasHttpSettings)
				{
					context.U(httpSettings);
				}
				// Rebinds the output and meta names to the items they held before t bound them to
				// bnn and bnj.
				if (bno != null && bnm != null)
				{
					string name = MjI.MI(bno.W(context));
					context.U().N(name, bnm);
				}
				if (K != null && i != null)
				{
					string name = MjI.MI(K.W(context));
					context.U().N(name, i);
				}
				// Any error a handler did not absorb is rethrown only after the context has been
				// restored.
				if (bnw != null)
				{
					throw bnw;
				}
			}
		}

		public void Dj(MIw context, Mft item)
		{
			// bng counts every item, including those outside the page. It feeds the window test
			// and the _index attribute.
			bng++;

			T = true;
			// With paging, only items in ((bnu-1)*f, bnu*f] are handled. For example, page 2 with
			// size 10 keeps items 11 to 20.
			if (!X || (bng > ((bnu - 1) * f) && !(bng > bnu * f)))
			{
				if (item == null)
				{
					return;
				}
				if (k != null && !q)
				{
					N(context);
				}
				else
				{
					O(context, item);
				}
			}
		}

		/// <summary>
		/// Runs the child elements once for one item. Before doing so it pushes the item as both
		/// input and output and sets _index and _separator.
		/// </summary>
		protected internal void O(MIw context, Mft item)
		{
			bni.En("_index", "" + bng);

			string value;
			try
			{
				try
				{
					if (separator == null)
					{
						value = ",";
					}
					else
					{
						value = separator.W(context);
					}
					context.Ab(item);
					context.AD(item);
					// Only the first item runs header j and gets an empty separator. Every later
					// item sees the configured separator, which is "," by default.
					if (!m)
					{
						if (this.j != null)
						{
							this.j.oE(context);
						}
						value = "";
					}
					m = true;
					bni.Eh("_separator", value);

					// Runs every child element's handler in document order. Children captured by
					// of() are handed to bnl.V there.
					Mxl children = bnl.X().V();
					while (children.GT())
					{
						MHH childElement = (MHH)children.Gj();
						MQt child = (MQt)childElement.cgo;
						if (child != null)
						{
							child.oE(context);
						}
					}

					if (appendResult)
					{
						context.Av(context.ME());
					}
					if (x != null && bny != null)
					{
						d(item);
					}
					N(context);
				}
				catch (Mfl)
				{
				}
				catch (MfP error)
				{
					V(context, error);
				}
			}
			finally
			{
				try
				{
					if (C != null)
					{
						C.oE(context);
					}
				}
				finally
				{
					item.ov("*");
					context.Mn();
					context.Mj();
					if (bnw != null)
					{
						MfP error = bnw;
						bnw = null;
						throw error;
					}
				}
			}
		}

		/// <summary>
		/// Formats one item with GP and writes the result to the stream taken from context.l().
		/// Empty output is not written.
		/// </summary>
		protected internal void d(Mft item)
		{
			if (x == null || bny == null)
			{
				return;
			}
			try
			{
				string output = x.GP(new MIY(Mft.U(item, false)));
				if (!MjI.M(output))
					bny.oR(MHK.b(output));
			}
			catch (IOException ex)
			{
				throw new MfP("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + MHQ.O(ex));
			}
		}

		/// <summary>
		/// Offers the error to each catch handler in order and stops at the first that reports it
		/// handled. A handler that throws replaces the error, and an error nobody handles is stored
		/// in bnw for a later rethrow.
		/// </summary>
		protected internal void V(MIw context, MfP error)
		{
			bool handled = false;
			try
			{
				for (int index = 0; index < I.I(); index++)
				{
					Mfa handler = (Mfa)I.W(index);
					handler.O(error);
					handler.oE(context);
					if (handler.H())
					{
						handled = true;
						break;
					}
				}
			}
			catch (MfP ex)
			{
				bnw = ex;
				handled = true;
			}
			if (!handled)
				bnw = error;
		}

		// Setup the rsb:call according to the parameter values passed to it.
		protected internal void t(MIw context)
		{
			// Saved so that oE's finally can restore the auth token that boc may overwrite below.
			previousAuthToken = context.bqj.bmb;
			context.a();
			context.Ai(this.w);

			// Per-run state is reset here because the same instance can run again. f at -1 and X
			// at false mean no paging.
			T = m = false;
			bnw = null;
			bng = 0;
			b = H = p = bnx = false;
			q = false;
			X = false;
			f = -1;
			bnu = 1;
			hasHttpSettings = false;

			// Resolve operation name
			string op = bnr.W(context);
			try
			{
				bni.Eh("_op", op);
				bnp = MjI.J(context, bnl.cgp.chr, op);
			}
			catch (MfP)
			{
				throw new MfY("rsb:call", "Unable to load the operation " + op + ".", bnl);
			}

			// Setting k without a cache feed makes the call cache under the feed name "feed".
			if (bne == null && k != null)
			{
				bne = "feed";
			}

			// Set http properties
			httpSettings.i = bnr.W(context);
			if (bob != null)
			{
				httpSettings.a = bob.W(context);
			}
			if (bnv != null)
			{
				httpSettings.m = bnv.W(context);
			}
			if (boc != null)
			{
				httpSettings.j = boc.W(context);
				context.bqj.bmb = httpSettings.j;
			}
			if (bnk != null)
			{
				httpSettings.O = bnk.W(context);
			}
			if (B != null)
			{
				string scheme = B.W(context);
				// The scheme maps to 0 for basic and 1 for digest. Anything else fails here,
				// because a dynamic value could not be checked in the constructor.
				if (MwB.k(scheme, "basic"))
				{
					httpSettings.L = 0;
				}
				else if (MwB.k(scheme, "digest"))
				{
					httpSettings.L = 1;
				}
				else
				{
					throw new MfY("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bnl);
				}
			}
			if (bns != null)
			{
				httpSettings.S = bns.W(context);
			}

			// Set http proxy properties
			if (proxyHost != null)
			{
				httpSettings.C = proxyHost.W(context);
			}
			if (proxyPort != null)
			{
				httpSettings.N = MjI.ME(proxyPort.W(context));
			}
			if (proxyUser != null)
			{
				httpSettings.k = proxyUser.W(context);
			}
			if (proxyPassword != null)
			{
				httpSettings.w = proxyPassword.W(context);
			}
			if (proxyAuthType != null)
			{
				string scheme = proxyAuthType.W(context);
				if (MwB.k(scheme, "basic"))
				{
					httpSettings.bmi = 0;
				}
				else if (MwB.k(scheme, "digest"))
				{
					httpSettings.bmi = 1;
				}
				else
				{
					throw new MfY("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bnl);
				}
			}
			if (proxySslType != null)
			{
				string type = proxySslType.W(context);
				type = type.ToLower();
				// Only the prefix is compared, so "automatic" and "auto" both select 0.
				if (type.StartsWith("auto"))
				{
					httpSettings.r = 0;
				}
				else if (type.StartsWith("always"))
				{
					httpSettings.r = 1;
				}
				else if (type.StartsWith("never"))
				{
					httpSettings.r = 2;
				}
				else if (type.StartsWith("tunnel"))
				{
					httpSettings.r = 3;
				}
				else
				{
					throw new MfY("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bnl);
				}
			}
			context.b(httpSettings);
			hasHttpSettings = true;

			// Setup paging if supported
			if (bnd != null)
			{
				string page = bnd.W(context);
				// When MjI.MQ accepts the page text, a positive page gets page size 10 unless
				// pagesize is positive. Page 0 with no pagesize leaves f at -1, so the window in
				// Dj is bng > 1 and bng <= 0, which no item passes.
				if (MjI.MQ(page))
				{
					bnu = MjI.ME(page);
					if (bnu > 0)
					{
						this.f = 10;
						if (this.v != null)
						{
							string ps = this.v.W(context);
							int size = MjI.ME(ps);
							if (size > 0)
							{
								this.f = size;
							}
						}
					}

					X = true;
				}
			}
			// pagesize alone turns paging on with page 1, and a non-positive size falls back to
			// 10.
			if (this.v != null)
			{
				string page = bnd != null ? bnd.W(context) : "1";
				if (MjI.MQ(page))
				{
					bnu = MjI.ME(page);
				}
				else
				{
					bnu = 1;
				}
				string ps = this.v.W(context);
				int size = MjI.ME(ps);
				if (size > 0)
				{
					this.f = size;
				}
				else
				{
					this.f = 10;
				}
				X = true;
			}

			// Setup output formatter
			if (r != null)
			{
				x = context.r(r.W(context));
			}

			context.AG(this);

			// Setup result set to work with
			bnx = true;
			// Paired with MM in oE's finally through bnx.
			bny = context.l();

			// Call the operation, process the result set and save the resulting set if required
			l = context.Ah(bnt);
			bnn = context.J(l);
			if (ignorePrefix != null)
			{
				MxU vals = MjI.YO(ignorePrefix, ",");
				if (vals.I() > 0)
				{
					bnn.U(vals);
				}
			}
			bnn.Gf();
			bnn.oB(bni);

			bnc = context.Ah(n);
			bnj = context.J(bnc);
			if (a != null)
			{
				string names = a.W(context).ToLower();
				L = new Mft("rsb:call input_reference");
				MxU items = MjI.YO(names, null);
				// Copies every attribute of each named item into L. The name list is walked from
				// last to first, and a missing item aborts the call.
				for (int itemIndex = items.I() - 1; itemIndex >= 0; itemIndex--)
				{
					Mft item = context.l((string)items.W(itemIndex));
					if (item == null)
					{
						throw new MfY("rsb:call", "Item " + a.W(context) + " used as an input item does not exist.", bnl);
					}
					else
					{
						MxU keys = item.EL("*", true);
						for (int keyIndex = 0; keyIndex < keys.I(); keyIndex++)
						{
							string key = (string)keys.W(keyIndex);
							MxU value = item.Ef(key, true);
							L.Eh(key, value);
						}
					}
				}
			}
			// bnm keeps the item previously under the output name. Its contents are copied into
			// bnn, and the name now points at bnn until oE's finally restores bnm.
			if (bno != null)
			{
				string name;

				name = MjI.MI(bno.W(context));
				bnm = context.J(name);
				bnn.oB(bnm);
				context.U().N(name, bnn);
			}
			if (K != null)
			{
				string name;

				name = MjI.MI(K.W(context));
				i = context.J(name);
				bnj.oB(i);
				context.U().N(name, bnj);
			}

			// Caching and paging both need the saved list and a cache URL.
			if (bne != null || X)
			{
				bnz = new MxU();
				// For example, feed "feed", op "list" and query string "a=1" give "feed/list?a=1",
				// which is then passed through MjI.Mn and prefixed. A null feed name adds nothing
				// before the "/".
				boa = bne + "/" + bnr.W(context);
				string qs = MjI.c(context.r());
				if (!qs.Equals(""))
				{
					int sep = boa.IndexOf('?');
					boa = boa + (sep == -1 ? "?" : "&") + qs;
				}
				boa = "rsbcache://local/mem/" + MjI.Mn(boa);
			}

			// Setup default input item if defined
			if (L != null)
			{
				context.Ab(L);
				H = true;
			}

			// Setup default output item
			if (bnn != null)
			{
				context.AD(bnn);
				b = true;
			}

			// Setup default meta data item
			if (bnj != null)
			{
				context.AC(bnj);
				p = true;
			}

			// Setup stub result set
			bnn.oB(context.r());
		}

		protected internal void M(MIw context)
		{
		}

		/// <summary>
		/// Runs the op as a query with the return/diff expression and emits rows starting at index
		/// 1, so row 0 is never emitted. bnn is reused for every row and cleared after each one.
		/// </summary>
		protected internal void g(MIw context)
		{
			MaP query = new MaP(MjI.S(bnl.cgp.chq), bnr.W(context));
			query.w = MaP.m;
			query.q = MaP.d;
			query.K = MjI.U(context, W.W(context));
			query.B = true;
			query.k(context);
			for (int row = 1; row < query.O(); row++)
			{
				bnn.Eo(query.t(row), false);
				context.AU(bnn);
				bnn.ov("*");
			}
		}

		/// <summary>
		/// Captures special child elements into fields instead of running them per item. Only one
		/// finally child is allowed.
		/// </summary>
		public void of(MHH child)
		{
			if (child.cgo is Mfa)
			{
				bnl.V(child);
				this.I.l(child.cgo);
			}
			else if (child.cgo is MaI)
			{
				bnl.V(child);
				U = (MaI)child.cgo;
			}
			else if (child.cgo is MaS)
			{
				bnl.V(child);
				this.j = (MaS)child.cgo;
			}
			else if (child.cgo is MIG)
			{
				bnl.V(child);
				bnh = (MIG)child.cgo;
			}
			else if (child.cgo is Mal)
			{
				if (C == null)
				{
					C = (Mal)child.cgo;
				}
				else
				{
					throw new MfY("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", bnl);
				}
				bnl.V(child);
			}
		}

		/// <summary>
		/// Records the cache URL under the feed's name in the _feeds item and stores the saved list
		/// under that URL.
		/// </summary>
		protected internal void e(MIw context)
		{
			Mjx listenFeed;
			Mft feeds;
			if (bne != null)
			{
				listenFeed = MjI.Ma(bne);
				feeds = context.J("_feeds");
				feeds.Es(listenFeed.n, boa);
				context.bqh.N(boa, bnz);
			}
		}

		public Mff()
		{
		}

		public Mff(MHH element)
		{
			// Parses each non-empty attribute into an expression and rejects unknown names. K
			// defaults to "_meta" so that a meta name always exists.
			T = false;
			bnl = element;
			this.w = bnl.cgm;

			this.I = new MxU();
			K = new Max("_meta", bnl);

			Mxl attributes = element.cgk.V();
			while (attributes.GT())
			{
				MHv attribute = (MHv)attributes.Gj();
				string name = attribute.d();
				string value = attribute.l();
				if (MjI.M(value))
				{
					continue;
				}
				// Any name starting with "op", in any case, is taken as the operation.
				if (name.ToLower().StartsWith("op"))
				{
					bnr = new Max(value, bnl);
				}
				else if (MwB.k(name, "in") || MwB.k(name, "input"))
				{
					this.a = new Max(value, bnl);
				}
				else if (MwB.k(name, "out") || MwB.k(name, "output"))
				{
					bno = new Max(value, bnl);
				}
				else if (MwB.k(name, "meta"))
				{
					K = new Max(value, bnl);
				}
				else if (MwB.k(name, "return") || MwB.k(name, "diff"))
				{
					W = new Max(value, bnl);
				}
				else if (MwB.k(name, "format"))
				{
					r = new Max(value, bnl);
				}
				else if (MwB.k(name, "cache") || MwB.k(name, "save"))
				{
					Mjx feed = MjI.Ma(value);
					if (feed == null || feed.q || feed.T)
					{
						throw new MfY("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + bne, bnl);
					}
					bne = feed.S;
				}
				else if (MwB.k(name, "page"))
				{
					bnd = new Max(value, bnl);
				}
				else if (MwB.k(name, "ignoreprefix"))
				{
					ignorePrefix = value;
				}
				else if (MwB.k(name, "user"))
				{
					bob = new Max(value, bnl);
				}
				else if (MwB.k(name, "authtoken"))
				{
					boc = new Max(value, bnl);
				}
				else if (MwB.k(name, "httpMethod"))
				{
					bnk = new Max(value, bnl);
				}
				else if (MwB.k(name, "password"))
				{
					bnv = new Max(value, bnl);
				}
				else if (name.StartsWith("sep"))
				{
					separator = new Max(value, bnl);
				}
				else if (MwB.k(name, "http_headers"))
				{
					bns = new Max(value, bnl);
				}
				else if (MwB.k(name, "authtype"))
				{
					B = new Max(value, bnl);
					// A literal scheme is checked here, while one for which B.M() is true is
					// checked in t().
					if (!B.M() && !MwB.k(value, "basic") && !MwB.k(value, "digest"))
					{
						throw new MfY("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bnl);
					}
				}
				else if (MwB.k(name, "pagesize"))
				{
					this.v = new Max(value, bnl);
				}
				else if (MwB.k(name, "item"))
				{
					// item sets both input and output names, so it cannot follow in or out.
					if (a != null || bno != null)
					{
						throw new MfY("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", bnl);
					}
					a = new Max(value, bnl);
					bno = new Max(value, bnl);
				}
				else if (MwB.k(name, "proxyHost"))
				{
					proxyHost = new Max(value, bnl);
				}
				else if (MwB.k(name, "proxyPort"))
				{
					proxyPort = new Max(value, bnl);
				}
				else if (MwB.k(name, "proxyuser"))
				{
					proxyUser = new Max(value, bnl);
				}
				else if (MwB.k(name, "proxyPassword"))
				{
					proxyPassword = new Max(value, bnl);
				}
				else if (MwB.k(name, "proxyAuthType"))
				{
					proxyAuthType = new Max(value, bnl);
					if (!proxyAuthType.M() && !MwB.k(value, "basic") && !MwB.k(value, "digest"))
					{
						throw new MfY("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bnl);
					}
				}
				else if (MwB.k(name, "proxySSLType"))
				{
					proxySslType = new Max(value, bnl);
					value = value.ToLower();
					if (!proxySslType.M() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel"))
					{
						throw new MfY("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bnl);
					}
				}
				else
				{
					throw new MfY("rsb:call", "Unknown keyword parameter " + name + ".", bnl);
				}
			}

			// After parsing, required combinations are enforced: an op, an input item when
			// httpMethod is used, and credentials supplied all together or not at all.
			if (bnp == null && bnr == null)
			{
				throw new MfY("rsb:call", "The parameter op must be specified.", bnl);
			}

			if (bnk != null && this.a == null)
			{
				throw new MfY("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", bnl);
			}

			// http auth: all or no parameters should be specified
			if (!((bob == null && bnv == null && B == null) || (bob != null && bnv != null && B != null)))
			{
				throw new MfY("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", bnl);
			}

			// proxy auth: all or no parameteres should be specified
			if (!((proxyUser == null && proxyPassword == null && proxyAuthType == null) || (proxyUser != null && proxyPassword != null && proxyAuthType != null)))
			{
				throw new MfY("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", bnl);
			}
		}

		/// <summary>
		/// Catch handlers (Mfa) in the order they were added by of(). V offers each error to them
		/// in that order.
		/// </summary>
		protected internal MxU I;

		protected internal Max W = null;

		protected internal Max bnd = null;

		protected internal Max bns;

		protected internal Max bnv;

		protected internal Max v = null;  // PageSize

		/// <summary>
		/// True once Dj has been reached. It chooses between bnh and U after the call.
		/// </summary>
		protected internal bool T;

		protected internal Mft L;

		protected internal Max a;

		protected internal string bnc = null;
		protected internal string l = null;

		protected internal Mft bnj;

		protected internal Max K;

		protected internal Max bnk;

		protected internal MHH bnl;

		protected internal Mft i;
		protected internal Mft bnm;
		/// <summary>
		/// The output item that results are loaded into. It is bound to the output name during the
		/// call.
		/// </summary>
		protected internal Mft bnn;

		protected internal Max bno;

		protected internal bool bnx;
		protected internal bool H;
		protected internal bool p;
		protected internal bool b;

		protected internal Max B = null;
		protected internal Max bob = null;
		protected internal Max boc = null;

		private string ignorePrefix;

		protected internal Mal C = null;

		private bool appendResult = false;

		public Max bnr;

		/// <summary>
		/// When set, names the bni attribute that receives the cache URL. It also forces caching
		/// under "feed".
		/// </summary>
		public string k = null;

		protected internal bool q = false;

		protected internal MQt U = null;

		protected internal bool m = false;

		protected internal string bne = null;

		protected internal MaS j = null;

		protected internal MQE x = null;

		protected internal Max r = null;

		protected internal bool bnf = false;

		/// <summary>
		/// Items seen so far, counted before the page window is applied.
		/// </summary>
		protected internal int bng = 0;

		protected internal MIG bnh = null;

		protected internal int w = 1;

		/// <summary>
		/// Holds _op, _index and _separator for the current run.
		/// </summary>
		protected internal Mft bni = new Mft("rsb:call magicattrs");

		public string n = "_meta";

		public MQD bnp = null;

		protected internal string bnq = null;

		public string bnt = "_out";

		protected internal int bnu = 1;

		protected internal int f = -1; // pagesize

		protected internal bool X = false;

		/// <summary>
		/// An error waiting to be rethrown after cleanup. V sets it, and O or oE rethrow it.
		/// </summary>
		protected internal MfP bnw = null;

		protected internal MfE bny = null;

		protected internal MxU bnz = null;

		protected internal string boa = null;
		private string previousAuthToken = null;
		private Mjz httpSettings = new Mjz();
		private bool hasHttpSettings = false;

		private Max separator = null;
		private Max proxyHost = null;
		private Max proxyPort = null;
		private Max proxyUser = null;
		private Max proxyPassword = null;
		private Max proxyAuthType = null;
		private Max proxySslType = null;
	}

	/// <summary>
	/// Catch section allowed only inside call, try, render or script. It runs its children with an
	/// _error input item when the error code matches its code pattern.
	/// </summary>
	internal sealed class Mfa : MQt
	{
		private bool handled;
		private Max codeMatch;
		private string codePattern;
		private Mft errorItem;
		private MfP error;
		private MHH element;
		private string errorItemName = null;

		public Mfa(MHH source)
		{
			element = source;
			handled = false;
			MIS.O(element.a());
			if (!(element.a().r().Equals("call") || element.a().r().Equals("try") || element.a().r().Equals("render") || element.a().r().Equals("script")))
			{
				throw new MfY("rsb:catch", "rsb:catch is not allowed as a child of " + element.a().O() + ".", element);
			}
			// With no code attribute the pattern is "*". Every other attribute is rejected.
			codeMatch = new Max("*", element);
			Mxl attributes = element.cgk.V();
			while (attributes.GT())
			{
				MHv attribute = (MHv)attributes.Gj();
				string name = attribute.d();
				string value = attribute.l();
				if (name.Equals("code"))
				{
					codeMatch = new Max(value, element);
				}
				else
				{
					throw new MfY("rsb:catch", "Unknown attribute " + name + ".", element);
				}
			}
		}
		public bool H()
		{
			bool result = handled;
			return result;
		}

		/// <summary>
		/// O() must be called first to supply the error, and H() reads the outcome afterwards.
		/// </summary>
		public void oE(MIw context)
		{
			context.a();
			context.Ai(element.cgm);
			if (this.error == null)
			{
				return;
			}
			// A fixed pattern is evaluated once and reused. A pattern for which codeMatch.M() is
			// true is evaluated again on every run.
			if (codeMatch.M() || codePattern == null)
			{
				codePattern = codeMatch.W(context);
			}
			if (MjI.YJ(this.error.S(), codePattern))
			{
				handled = true;

				string message = this.error.c();
				Mft current;
				current = context.r();
				// The _error item is created on first match and reused on later runs.
				if (this.errorItem == null || errorItemName == null)
				{
					errorItemName = context.Ah("_error");
					this.errorItem = context.J(errorItemName);
				}
				this.errorItem.En("_description", message);
				this.errorItem.En("_message", message);
				this.errorItem.En("_code", this.error.S());
				this.errorItem.En("_details", this.error.p());
				this.errorItem.oB(current);
				context.Ab(this.errorItem);
				try
				{
					Mxl children = element.X().V();
					while (children.GT())
					{
						MHH childElement = (MHH)children.Gj();
						MQt child = (MQt)childElement.cgo;
						if (child != null)
						{
							child.oE(context);
						}
					}
				}
				finally
				{
					context.Mn();
					this.errorItem.ov(null);
					this.errorItem.Gf();
				}
			}
		}

		/// <summary>
		/// Clears the handled flag so that a result from an earlier error is not reused.
		/// </summary>
		public void O(MfP caught)
		{
			handled = false;
			this.error = caught;
		}
	}
}
