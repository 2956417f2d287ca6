/*
 * Runs one operation call from a script, with optional paging, caching, output formatting and
 * error handling, and adds catch handlers that decide whether an error is handled. SrX reads its
 * settings from the element's attributes when it is built, and the child elements it is given
 * through qm. At run time qI does three things in turn: H(_spl) prepares the context and per-call
 * state, the operation or the pull runs, and the finally block unwinds the context. Each produced
 * row goes through Jh to the child operations. Errors go through C to the SrL handlers in order,
 * and any error left unhandled is kept in blj and rethrown after cleanup.
 */
using dyo152;
using dyo172;
using dyo192;
using dyo199;
using dyo203;
using System;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace dyo150f
{
	/// <summary>
	/// One instance is reused for each run, so H(_spl) resets every per-run flag and counter before
	/// anything reads it.
	/// </summary>
	internal class SrX : Srr, SrD, SKw
	{
		/// <summary>
		/// Runs the call: setup and header first, then either the pull path (when the return or
		/// diff attribute is set) or the loaded operation N, then the footer, the after-rows or
		/// no-rows child, feed saving and the forced replay. The finally block always unwinds, even
		/// when setup fails partway.
		/// </summary>
		public virtual void qI(SiM _spl)
		{
			Srj error;
			string text;
			try
			{
				// Setup comes first because it sets blm, bkv and the pushed items, which the
				// header write and every row callback read.
				this.H(_spl);
				this.S(_spl);
				try
				{
					if (this.T != null)
					{
						this.P(_spl);
					}
					else
					{
						// l has an empty body, so paging changes nothing at this point; the paging
						// window is applied per row in Jh.
						if (this.x)
						{
							this.l(_spl);
						}
						// bkw is never set to true anywhere in this class, so here the operation
						// always runs unless the pull path was taken.
						if (!this.bkw)
						{
							this.N.JO(_spl, false);
						}
					}
				}
				catch (SrZ)
				{
				}
				catch (Srj ex)
				{
					error = ex;
					if (!(error is SrZ))
					{
						this.C(_spl, error);
					}
				}
				catch (Exception ex2)
				{
					// Any non-script exception is wrapped with the operation name taken from the
					// "_op" magic attribute. For example, op "getItems" gives "Operation getItems
					// failed with the error: ...", and a missing name gives "Operation failed
					// ...".
					text = this.p.Jr("_op", true);
					if (text == null)
					{
						text = "";
					}
					else
					{
						text += " ";
					}
					throw new SrY("rsb:call", "Operation " + text + "failed with the error: " + SFD.o(ex2), this.q);
				}
				// The footer is written before the after-rows children run, even when the
				// operation failed and C recorded an error.
				this.H();
				try
				{
					// Once an error is pending, neither the rows child u nor the no-rows child w
					// runs. J records whether Jh saw at least one row, which selects between them.
					if (this.blj == null)
					{
						if (this.J && this.u != null)
						{
							this.u.qI(_spl);
						}
						if (!this.J && this.w != null)
						{
							this.w.qI(_spl);
						}
					}
				}
				catch (Srj ex3)
				{
					error = ex3;
					this.C(_spl, error);
				}
				// A feed is published only when there is no pending error, and only when a cache
				// name is set or paging was active.
				if ((this.U != null || (this.x && !this.bkw)) && this.blj == null)
				{
					this.A(_spl);
				}
				// When F names a magic attribute, the cache key is stored under it. D is then set
				// so that the extra Jh call on blb runs the children instead of only saving the
				// row.
				if (this.F != null)
				{
					this.p.JZ(this.F, this.blo);
					this.D = true;
					this.Jh(_spl, this.blb);
				}
			}
			finally
			{
				// Each flag was set in H(_spl) right after its matching context call, so the
				// paired call here is made only for setup steps that actually ran.
				if (this.t)
				{
					_spl.E();
				}
				if (this.L)
				{
					_spl.Q();
				}
				if (this.bll)
				{
					_spl.wj();
				}
				if (this.d != null)
				{
					_spl.M().w(this.d);
				}
				if (this.bkt != null)
				{
					_spl.M().w(this.bkt);
				}
				if (this.blk)
				{
					_spl.z();
				}
				// The auth token saved at the start of H(_spl) is put back whether or not the
				// authtoken attribute changed it.
				_spl.B.N = this.previousAuthToken;
				if (this.hasHttpSettings)
				{
					_spl.i(this.httpSettings);
				}
				// The output and meta items are registered again under their resolved names, so
				// the items saved as h and bla are the ones left under those names after the call.
				if (this.blc != null && this.h != null)
				{
					text = Stg.XP(this.blc.H(_spl));
					_spl.M().u(text, this.h);
				}
				if (this.O != null && this.bla != null)
				{
					text = Stg.XP(this.O.H(_spl));
					_spl.M().u(text, this.bla);
				}
				// A pending error is rethrown only after all cleanup, so the context is unwound
				// before the error reaches the caller.
				if (this.blj != null)
				{
					throw this.blj;
				}
			}
		}

		/// <summary>
		/// Handles one row. bkx counts every row, including null rows and rows outside the page, so
		/// the paging window is measured in row numbers. With page m=2 and size blh=10, only rows
		/// 11 through 20 pass: row 10 fails the test 10 &lt;= 10 and row 21 fails the test 21 &gt;
		/// 20.
		/// </summary>
		public void Jh(SiM _spl, SPr _rt)
		{
			this.bkx++;
			this.J = true;
			if (this.x && (this.bkx <= (this.m - 1) * this.blh || this.bkx > this.m * this.blh))
			{
				return;
			}
			if (_rt == null)
			{
				return;
			}
			// While F is set and the replay in qI has not started yet, rows are only saved to the
			// feed, without running the children.
			if (this.F != null && !this.D)
			{
				this.o(_spl);
				return;
			}
			this.o(_spl, _rt);
		}

		/// <summary>
		/// Runs the child operations for one row. First it sets "_index" to the row count and
		/// "_separator" to "" on the first row and to the separator on later rows, so rows A, B, C
		/// get "", ",", ",". The SiS child E runs once, before the first row's children.
		/// </summary>
		protected internal void o(SiM _spl, SPr _rt)
		{
			this.p.JZ("_index", "" + this.bkx);
			try
			{
				string text = ",";
				if (this.separator != null)
				{
					text = this.separator.H(_spl);
				}
				_spl.iW(_rt);
				_spl.@is(_rt);
				if (!this.I)
				{
					if (this.E != null)
					{
						this.E.qI(_spl);
					}
					text = "";
				}
				this.I = true;
				this.p.hb("_separator", text);
				Sue children = this.q.v().B();
				while (children.qf())
				{
					SFv child = (SFv)children.qV();
					Srr childOp = (Srr)child.chr;
					if (childOp != null)
					{
						childOp.qI(_spl);
					}
				}
				if (this.includeMeta)
				{
					_spl.iG(_spl.n());
				}
				// The formatted form of the row is written after the children run, so changes the
				// children make to the row can appear in the output.
				if (this.bkv != null && this.blm != null)
				{
					this.B(_rt);
				}
				this.o(_spl);
			}
			catch (SPe)
			{
			}
			catch (Srj ex)
			{
				this.C(_spl, ex);
			}
			finally
			{
				try
				{
					if (this.bku != null)
					{
						this.bku.qI(_spl);
					}
				}
				finally
				{
					// This inner finally runs even when bku throws. It clears blj before
					// rethrowing so that qI does not rethrow the same error a second time.
					_rt.Nq("*");
					_spl.Q();
					_spl.wj();
					if (this.blj != null)
					{
						Srj ex2 = this.blj;
						this.blj = null;
						throw ex2;
					}
				}
			}
		}

		/// <summary>
		/// Formats one row with the formatter bkv and writes it to blm. Empty text is skipped, and
		/// I/O failures become script errors.
		/// </summary>
		protected internal void B(SPr _rt)
		{
			if (this.bkv != null && this.blm != null)
			{
				try
				{
					string text = this.bkv.qO(new SiY(SPr.B(_rt, false)));
					if (!Stg.l(text))
					{
						this.blm.qW(SFF.v(text));
					}
				}
				catch (IOException ex)
				{
					throw new Srj("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + SFD.o(ex));
				}
			}
		}

		/// <summary>
		/// Offers the error to each catch handler in the order qm added them, and stops at the
		/// first one whose T reports it handled. An error thrown by a handler is kept as the
		/// pending error. An error that no handler takes becomes pending in blj, so the caller
		/// rethrows it after cleanup.
		/// </summary>
		protected internal void C(SiM _spl, Srj _sre)
		{
			bool flag = false;
			try
			{
				int num = 0;
				while (num < this.v.w())
				{
					SrL handler = (SrL)this.v.E(num);
					handler.B(_sre);
					handler.qI(_spl);
					if (flag = handler.T())
					{
						break;
					}
					num++;
				}
			}
			catch (Srj ex)
			{
				// An error thrown by a handler replaces the one being handled.
				this.blj = ex;
				flag = true;
			}
			if (!flag)
			{
				this.blj = _sre;
			}
		}

		/// <summary>
		/// Writes the formatter's header. The operation name is exposed as "operation" on the
		/// header item only during the Jb call, and is cleared afterward even if the write fails.
		/// </summary>
		protected internal void S(SiM _spl)
		{
			if (this.bkv != null && this.blm != null)
			{
				SPr headerItem = _spl.G();
				headerItem.hb("operation", this.p.Jr("_op", true));
				try
				{
					try
					{
						string text = this.bkv.Jb(new SiY(_spl.G()), null);
						if (!Stg.l(text))
						{
							this.blm.qW(SFF.v(text));
						}
					}
					catch (IOException ex)
					{
						throw new Srj("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + SFD.o(ex));
					}
				}
				finally
				{
					headerItem.hb("operation", (SbO)null);
				}
			}
		}

		/// <summary>
		/// Writes the formatter's closing text, if the formatter produced any.
		/// </summary>
		protected internal void H()
		{
			if (this.bkv != null && this.blm != null)
			{
				try
				{
					string text = this.bkv.af();
					if (!Stg.l(text))
					{
						this.blm.qW(SFF.v(text));
					}
				}
				catch (IOException)
				{
					throw new Srj("rsb:call", "Unable to write feed formatter output to template stream.");
				}
			}
		}

		/// <summary>
		/// Prepares one run. It resolves the operation and loads it into N, builds the HTTP and
		/// proxy settings, works out the paging window, and pushes the input, output and meta items
		/// onto the context. Every push sets a flag that the finally block in qI reads.
		/// </summary>
		protected internal void H(SiM _spl)
		{
			this.previousAuthToken = _spl.B.N;
			_spl.R();
			_spl.id(this.bky);
			this.I = false;
			this.J = false;
			this.blj = null;
			this.bkx = 0;
			this.bll = false;
			this.L = false;
			this.blk = false;
			this.t = false;
			this.D = false;
			this.x = false;
			this.blh = -1;
			this.m = 1;
			this.hasHttpSettings = false;
			// The op attribute is required by the constructor, so ble is set whenever N was not
			// set directly.
			string text = this.ble.H(_spl);
			try
			{
				this.p.hb("_op", text);
				this.N = Stg.Q(_spl, this.q.m.cis, text);
			}
			catch (Srj)
			{
				throw new SrY("rsb:call", "Unable to load the operation " + text + ".", this.q);
			}
			// Setting F without a cache name defaults the cache name to "feed", so rows are
			// collected for the replay.
			if (this.F != null && this.U == null)
			{
				this.U = "feed";
			}
			this.httpSettings.N = this.ble.H(_spl);
			if (this.g != null)
			{
				this.httpSettings.g = this.g.H(_spl);
			}
			if (this.bli != null)
			{
				this.httpSettings.w = this.bli.H(_spl);
			}
			if (this.blp != null)
			{
				this.httpSettings.F = this.blp.H(_spl);
				_spl.B.N = this.httpSettings.F;
			}
			if (this.R != null)
			{
				this.httpSettings.d = this.R.H(_spl);
			}
			if (this.f != null)
			{
				string text2 = this.f.H(_spl);
				// The comparison is repeated at run time because the attribute may only resolve to
				// its final value here. Basic maps to 0, digest maps to 1, and any other value
				// throws.
				if (Sun.R(text2, "basic"))
				{
					this.httpSettings.t = 0;
				}
				else
				{
					if (!Sun.R(text2, "digest"))
					{
						throw new SrY("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.q);
					}
					this.httpSettings.t = 1;
				}
			}
			if (this.blf != null)
			{
				this.httpSettings.o = this.blf.H(_spl);
			}
			if (this.proxyHost != null)
			{
				this.httpSettings.r = this.proxyHost.H(_spl);
			}
			if (this.proxyPort != null)
			{
				this.httpSettings.x = Stg.M(this.proxyPort.H(_spl));
			}
			if (this.proxyUser != null)
			{
				this.httpSettings.Y = this.proxyUser.H(_spl);
			}
			if (this.proxyPassword != null)
			{
				this.httpSettings.c = this.proxyPassword.H(_spl);
			}
			if (this.proxyAuthType != null)
			{
				string text3 = this.proxyAuthType.H(_spl);
				if (Sun.R(text3, "basic"))
				{
					this.httpSettings.W = 0;
				}
				else
				{
					if (!Sun.R(text3, "digest"))
					{
						throw new SrY("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.q);
					}
					this.httpSettings.W = 1;
				}
			}
			if (this.proxySslType != null)
			{
				string text4 = this.proxySslType.H(_spl);
				// Matching is done by lowercase prefix, so "Automatic" maps to 0, "always" to 1,
				// "never" to 2 and "tunnel" to 3.
				text4 = text4.ToLower();
				if (text4.StartsWith("auto"))
				{
					this.httpSettings.bjm = 0;
				}
				else if (text4.StartsWith("always"))
				{
					this.httpSettings.bjm = 1;
				}
				else if (text4.StartsWith("never"))
				{
					this.httpSettings.bjm = 2;
				}
				else if (text4.StartsWith("tunnel"))
				{
					this.httpSettings.bjm = 3;
				}
				else
				{
					throw new SrY("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.q);
				}
			}
			_spl.o(this.httpSettings);
			this.hasHttpSettings = true;
			// A numeric page value turns paging on. A page above zero gets size 10 unless pagesize
			// is positive. For example, page=3 with pagesize=25 gives m=3 and blh=25, which
			// selects rows 51 through 75.
			if (this.a != null)
			{
				string text5 = this.a.H(_spl);
				if (Stg.Xv(text5))
				{
					this.m = Stg.M(text5);
					if (this.m > 0)
					{
						this.blh = 10;
						if (this.i != null)
						{
							int num = Stg.M(this.i.H(_spl));
							if (num > 0)
							{
								this.blh = num;
							}
						}
					}
					this.x = true;
				}
			}
			// When pagesize is set it overrides the page block: a missing or non-numeric page
			// means page 1, and a pagesize of zero or less means 10.
			if (this.i != null)
			{
				string text6 = ((this.a != null) ? this.a.H(_spl) : "1");
				if (Stg.Xv(text6))
				{
					this.m = Stg.M(text6);
				}
				else
				{
					this.m = 1;
				}
				int num2 = Stg.M(this.i.H(_spl));
				if (num2 > 0)
				{
					this.blh = num2;
				}
				else
				{
					this.blh = 10;
				}
				this.x = true;
			}
			if (this.W != null)
			{
				this.bkv = _spl.G(this.W.H(_spl));
			}
			// t is set immediately after this call so that cleanup makes the paired call only if
			// this point was reached.
			_spl.@in(this);
			this.t = true;
			this.blm = _spl.C();
			this.d = _spl.io(this.blg);
			this.blb = _spl.T(this.d);
			// The ignore prefixes are split on commas and applied only when at least one name
			// results.
			if (this.ignorePrefix != null)
			{
				SbO prefixes = Stg.Nx(this.ignorePrefix, ",");
				if (prefixes.w() > 0)
				{
					this.blb.T(prefixes);
				}
			}
			this.blb.qO();
			this.blb.Na(this.p);
			this.bkt = _spl.io(this.bkz);
			this.X = _spl.T(this.bkt);
			if (this.Y != null)
			{
				// Input item names are lowercased and read from the last to the first. A missing
				// name fails the call. Every attribute value of each item is copied into one
				// combined input item b.
				SbO inputNames = Stg.Nx(this.Y.H(_spl).ToLower(), null);
				this.b = new SPr("rsb:call input_reference");
				for (int i = inputNames.w() - 1; i >= 0; i--)
				{
					SPr inputItem = _spl.Q((string)inputNames.E(i));
					if (inputItem == null)
					{
						throw new SrY("rsb:call", "Item " + this.Y.H(_spl) + " used as an input item does not exist.", this.q);
					}
					SbO attributes = inputItem.JW("*", true);
					for (int j = 0; j < attributes.w(); j++)
					{
						string attrName = (string)attributes.E(j);
						SbO attrValues = inputItem.Jt(attrName, true);
						this.b.hb(attrName, attrValues);
					}
				}
			}
			// When an output name is given, blb is registered under that name for the duration of
			// the call, and the previous item is kept in h so the finally block in qI can register
			// it again.
			if (this.blc != null)
			{
				string text7 = Stg.XP(this.blc.H(_spl));
				this.h = _spl.T(text7);
				this.blb.Na(this.h);
				_spl.M().u(text7, this.blb);
			}
			if (this.O != null)
			{
				string text7 = Stg.XP(this.O.H(_spl));
				this.bla = _spl.T(text7);
				this.X.Na(this.bla);
				_spl.M().u(text7, this.X);
			}
			// Builds the cache key from the cache name and operation, adds the current query text
			// with "?" or "&" depending on whether the key already has a "?", then adds the memory
			// cache prefix. For example, "feed/getItems" with query "a=1" becomes
			// "feed/getItems?a=1" before the prefix is added. A null cache name contributes
			// nothing, which leaves "/getItems".
			if (this.U != null || this.x)
			{
				this.bln = new SbO();
				this.blo = this.U + "/" + this.ble.H(_spl);
				string text8 = Stg.P(_spl.v());
				if (!text8.Equals(""))
				{
					int num3 = this.blo.IndexOf('?');
					this.blo = this.blo + ((num3 == -1) ? "?" : "&") + text8;
				}
				this.blo = "rsbcache://local/mem/" + Stg.Xl(this.blo);
			}
			if (this.b != null)
			{
				_spl.iW(this.b);
				this.L = true;
			}
			if (this.blb != null)
			{
				_spl.@is(this.blb);
				this.bll = true;
			}
			if (this.X != null)
			{
				_spl.ia(this.X);
				this.blk = true;
			}
			this.blb.Na(_spl.v());
		}

		protected internal void l(SiM _spl)
		{
		}

		/// <summary>
		/// Saves the current row into bln when caching or paging is active and the replay has not
		/// started. The first entry is built from the header item when the list is still empty.
		/// Failures while saving a row are ignored, so caching never stops the call.
		/// </summary>
		protected internal void o(SiM _spl)
		{
			bool flag = (this.U == null && (!this.x || this.bkw)) || this.D;
			if (!flag)
			{
				if (this.bln.w() == 0)
				{
					SPr spr = new SPr("rsb:call saved feed - meta");
					spr.JI(_spl.G(), false);
					this.bln.G(0, spr);
				}
				try
				{
					SPr spr2 = new SPr("rsb:call saved_feed");
					spr2.JI(_spl.n(), false);
					this.bln.Add(spr2);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Pull path: fetches through SPj using the resolved return value, then hands each result
		/// except index 0 to the context through blb, one result at a time.
		/// </summary>
		protected internal void P(SiM _spl)
		{
			SPj pull = new SPj(Stg.K(this.q.m.cir), this.ble.H(_spl));
			pull.S = SPj.bmv;
			pull.d = SPj.bmu;
			pull.L = Stg.NN(_spl, this.T.H(_spl));
			pull.H = true;
			pull.D(_spl);
			for (int i = 1; i < pull.G(); i++)
			{
				this.blb.JI(pull.x(i), false);
				_spl.iV(this.blb);
				this.blb.Nq("*");
			}
		}

		/// <summary>
		/// Files child elements by type. Catch handlers accumulate in v. SPg, SiS and SHt children
		/// keep only the last one given. Only one finally block is allowed. Child types not listed
		/// here are ignored.
		/// </summary>
		public void qm(SFv _se)
		{
			if (_se.chr is SrL)
			{
				this.q.F(_se);
				this.v.x(_se.chr);
				return;
			}
			if (_se.chr is SPg)
			{
				this.q.F(_se);
				this.w = (SPg)_se.chr;
				return;
			}
			if (_se.chr is SiS)
			{
				this.q.F(_se);
				this.E = (SiS)_se.chr;
				return;
			}
			if (_se.chr is SHt)
			{
				this.q.F(_se);
				this.u = (SHt)_se.chr;
				return;
			}
			if (_se.chr is Sie)
			{
				if (this.bku != null)
				{
					throw new SrY("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.q);
				}
				this.bku = (Sie)_se.chr;
				this.q.F(_se);
			}
		}

		/// <summary>
		/// Publishes the collected rows: the cache key is recorded under the feed's name in
		/// "_feeds", and bln is stored under that key.
		/// </summary>
		protected internal void A(SiM _spl)
		{
			if (this.U != null)
			{
				Stw feedName = Stg.XE(this.U);
				SPr spr = _spl.T("_feeds");
				spr.Jm(feedName.u, this.blo);
				_spl.bny.u(this.blo, this.bln);
			}
		}

		public void C(bool _incMetaInResults)
		{
			this.includeMeta = _incMetaInResults;
		}

		public SrX()
		{
		}

		/// <summary>
		/// Reads the call element's attributes. Attributes with empty values are skipped, "op" and
		/// "sep" match by prefix, and unknown names throw. Authentication and proxy SSL values that
		/// can be checked now are checked here as well. "item" sets both input and output, but is
		/// rejected only when in or out came before it.
		/// </summary>
		public SrX(SFv _fe)
		{
			this.J = false;
			this.q = _fe;
			this.bky = this.q.cho;
			this.v = new SbO();
			// Meta defaults to the name "_meta" unless a meta attribute replaces it.
			this.O = new SPw("_meta", this.q);
			Sue attributes = _fe.X.B();
			while (attributes.qf())
			{
				SFA attribute = (SFA)attributes.qV();
				string text = attribute.K();
				string text2 = attribute.E();
				if (!Stg.l(text2))
				{
					if (text.ToLower().StartsWith("op"))
					{
						this.ble = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "in") || Sun.R(text, "input"))
					{
						this.Y = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "out") || Sun.R(text, "output"))
					{
						this.blc = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "meta"))
					{
						this.O = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "return") || Sun.R(text, "diff"))
					{
						this.T = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "format"))
					{
						this.W = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "cache") || Sun.R(text, "save"))
					{
						Stw feedName = Stg.XE(text2);
						if (feedName == null || feedName.bio || feedName.bip)
						{
							throw new SrY("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + text2, this.q);
						}
						this.U = feedName.f;
					}
					else if (Sun.R(text, "page"))
					{
						this.a = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "ignoreprefix"))
					{
						this.ignorePrefix = text2;
					}
					else if (Sun.R(text, "user"))
					{
						this.g = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "authtoken"))
					{
						this.blp = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "httpMethod"))
					{
						this.R = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "password"))
					{
						this.bli = new SPw(text2, this.q);
					}
					else if (text.StartsWith("sep"))
					{
						this.separator = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "http_headers"))
					{
						this.blf = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "authtype"))
					{
						this.f = new SPw(text2, this.q);
						if (!this.f.C() && !Sun.R(text2, "basic") && !Sun.R(text2, "digest"))
						{
							throw new SrY("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.q);
						}
					}
					else if (Sun.R(text, "pagesize"))
					{
						this.i = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "item"))
					{
						if (this.Y != null || this.blc != null)
						{
							throw new SrY("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", this.q);
						}
						this.Y = new SPw(text2, this.q);
						this.blc = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "proxyHost"))
					{
						this.proxyHost = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "proxyPort"))
					{
						this.proxyPort = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "proxyuser"))
					{
						this.proxyUser = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "proxyPassword"))
					{
						this.proxyPassword = new SPw(text2, this.q);
					}
					else if (Sun.R(text, "proxyAuthType"))
					{
						this.proxyAuthType = new SPw(text2, this.q);
						if (!this.proxyAuthType.C() && !Sun.R(text2, "basic") && !Sun.R(text2, "digest"))
						{
							throw new SrY("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.q);
						}
					}
					else
					{
						if (!Sun.R(text, "proxySSLType"))
						{
							throw new SrY("rsb:call", "Unknown keyword parameter " + text + ".", this.q);
						}
						this.proxySslType = new SPw(text2, this.q);
						text2 = text2.ToLower();
						if (!this.proxySslType.C() && !text2.StartsWith("auto") && !text2.StartsWith("always") && !text2.StartsWith("never") && !text2.StartsWith("tunnel"))
						{
							throw new SrY("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.q);
						}
					}
				}
			}
			if (this.N == null && this.ble == null)
			{
				throw new SrY("rsb:call", "The parameter op must be specified.", this.q);
			}
			if (this.R != null && this.Y == null)
			{
				throw new SrY("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", this.q);
			}
			// The HTTP credentials user, password and authtype must be given all together or not
			// at all. The proxy credentials follow the same rule.
			if (!(this.g == null && this.bli == null && this.f == null) && !(this.g != null && this.bli != null && this.f != null))
			{
				throw new SrY("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", this.q);
			}
			if (!(this.proxyUser == null && this.proxyPassword == null && this.proxyAuthType == null) && !(this.proxyUser != null && this.proxyPassword != null && this.proxyAuthType != null))
			{
				throw new SrY("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", this.q);
			}
		}

		/// <summary>
		/// Catch handlers, in the order they were added, that C tries.
		/// </summary>
		protected internal SbO v = null;

		protected internal string bkt = null;

		protected internal string d = null;

		protected internal SPw T = null;

		protected internal SPw a = null;

		protected internal SPw i = null;

		protected internal SPw f = null;

		protected internal bool J = false;

		protected internal SPr b = null;

		protected internal SPw Y = null;

		protected internal SPr X = null;

		protected internal SPw O = null;

		protected internal SPw R = null;

		protected internal Sie bku = null;

		protected internal SFv q = null;

		private bool includeMeta = false;

		public string F = null;

		protected internal bool D = false;

		protected internal Srr w = null;

		protected internal SPr bla = null;

		protected internal bool I = false;

		protected internal string U = null;

		protected internal SiS E = null;

		protected internal SPr h = null;

		protected internal SPr blb = null;

		protected internal SPw blc = null;

		public SPw ble = null;

		protected internal SPw blf = null;

		protected internal SKb bkv = null;

		protected internal SPw bli = null;

		protected internal bool t = false;

		protected internal SPw W = null;

		protected internal bool bkw = false;

		/// <summary>
		/// Row counter for the current run, compared against the paging window.
		/// </summary>
		protected internal int bkx = 0;

		protected internal SHt u = null;

		protected internal int bky = 1;

		protected internal SPr p = new SPr("rsb:call magicattrs");

		public string bkz = "_meta";

		public Sri N = null;

		protected internal string bld = null;

		protected internal bool L = false;

		public string blg = "_out";

		protected internal bool blk = false;

		/// <summary>
		/// Current page number; blh holds the page size, and -1 means no page size has been set.
		/// </summary>
		protected internal int m = 1;

		protected internal int blh = -1;

		/// <summary>
		/// True when the page or pagesize attribute is set, which limits the rows Jh processes.
		/// </summary>
		protected internal bool x = false;

		protected internal bool bll = false;

		/// <summary>
		/// Pending error, rethrown after cleanup by qI or by the row method o.
		/// </summary>
		protected internal Srj blj = null;

		protected internal SPw g = null;

		protected internal Srb blm = null;

		/// <summary>
		/// Rows saved for the feed, stored under the cache key blo when the run finishes.
		/// </summary>
		protected internal SbO bln = null;

		protected internal SPw blp = null;

		protected internal string blo = null;

		private string previousAuthToken = null;

		private SKH httpSettings = new SKH();
		private bool hasHttpSettings = false;

		private SPw separator = null;

		private SPw proxyHost = null;

		private SPw proxyPort = null;

		private SPw proxyUser = null;

		private SPw proxyPassword = null;

		private SPw proxyAuthType = null;

		private SPw proxySslType = null;

		private string ignorePrefix = null;
	}

	/// <summary>
	/// Catch handler for rsb:catch. It matches an error's code against a pattern and, when they
	/// match, runs its children with an error item that describes the error.
	/// </summary>
	internal sealed class SrL : Srr
	{
		public bool T()
		{
			return this.handled;
		}

		/// <summary>
		/// The code pattern is resolved again on each run only while C() reports true; otherwise
		/// the first resolved value is kept. A match sets handled and fills "_description" and
		/// "_message" with the same text. The error item is created once and reused. The finally
		/// block unwinds the context whether or not a child fails.
		/// </summary>
		public void qI(SiM _spl)
		{
			_spl.R();
			_spl.id(this.element.cho);
			if (this.error != null)
			{
				if (this.codePattern.C() || this.code == null)
				{
					this.code = this.codePattern.H(_spl);
				}
				if (Stg.Nd(this.error.P(), this.code))
				{
					this.handled = true;
					string description = this.error.S();
					SPr spr = _spl.v();
					if (this.errorItem == null || this.errorItemName == null)
					{
						this.errorItemName = _spl.io("_error");
						this.errorItem = _spl.T(this.errorItemName);
					}
					this.errorItem.JZ("_description", description);
					this.errorItem.JZ("_message", description);
					this.errorItem.JZ("_code", this.error.P());
					this.errorItem.JZ("_details", this.error.K());
					this.errorItem.Na(spr);
					_spl.iW(this.errorItem);
					try
					{
						SbO children = this.element.v();
						Sue iterator = children.B();
						while (iterator.qf())
						{
							SFv child = (SFv)iterator.qV();
							Srr childOp = (Srr)child.chr;
							if (childOp != null)
							{
								childOp.qI(_spl);
							}
						}
					}
					finally
					{
						_spl.Q();
						this.errorItem.Nq(null);
						this.errorItem.qO();
					}
				}
			}
		}

		/// <summary>
		/// Called before each qI, so that "handled" describes only the latest error.
		/// </summary>
		public void B(Srj _cd)
		{
			this.handled = false;
			this.error = _cd;
		}

		/// <summary>
		/// rsb:catch is allowed only under call, try, render or script. "code" is its only
		/// attribute, and without it the pattern "*" is used.
		/// </summary>
		public SrL(SFv _fe)
		{
			this.element = _fe;
			this.handled = false;
			SHS.S(this.element.D());
			if (!this.element.D().G().Equals("call") && !this.element.D().G().Equals("try") && !this.element.D().G().Equals("render") && !this.element.D().G().Equals("script"))
			{
				throw new SrY("rsb:catch", "rsb:catch is not allowed as a child of " + this.element.D().x() + ".", this.element);
			}
			this.codePattern = new SPw("*", this.element);
			Sue attributes = this.element.X.B();
			while (attributes.qf())
			{
				SFA attribute = (SFA)attributes.qV();
				string text = attribute.K();
				string text2 = attribute.E();
				if (text.Equals("code"))
				{
					this.codePattern = new SPw(text2, this.element);
				}
				else
				{
					throw new SrY("rsb:catch", "Unknown attribute " + text + ".", this.element);
				}
			}
		}

		private bool handled;

		private string errorItemName = null;

		private SPr errorItem;

		private Srj error;

		private SPw codePattern;

		private string code;

		private SFv element;
	}
}
