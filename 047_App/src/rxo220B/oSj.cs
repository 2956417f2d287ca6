/*
 * Runs the call keyword: the constructor turns the element's attributes into expressions and
 * checks their combinations, La attaches first, last, else, catch and finally children, and cd
 * writes matching Java, C# or script code. At run time cL wraps the static e, which calls Y to
 * resolve the operation and push HTTP settings, paging, input, output and meta items onto the
 * context. It then runs the operation, and each record comes back through pU. pU applies paging
 * and either saves the record for a cache or runs A, which runs the first handler once, then the
 * children, the formatter and the finally handler for that record. When the operation ends, e runs
 * last or else, stores the cache, and its outer finally undoes each context push that Y recorded
 * in a flag; ProcessException lets the first catch element that accepts an exception absorb it.
 */
using System;

namespace rxo220B
{
	/// <summary>
	/// Summary description for RSBCallKeyWord.
	/// </summary>
	internal sealed class oSj : ouh, oSk, lqS
	{
		/// <summary>
		/// F(element) picks which of these four tag names the element used, and that becomes
		/// keywordName, the name LZ returns in every error message.
		/// </summary>
		internal static RpG gdk = new RpG("call", "rsb:call", "api:call", "arc:call");
		/// <summary>
		/// Reads each attribute into its own field and rejects unknown names, then checks
		/// combinations: op is required, httpMethod needs in, and user, password and authtype, like
		/// the three proxy credentials, must be all present or all absent. Values stay Rtf
		/// expressions and are evaluated on each run in Y.
		/// </summary>
		public oSj(oZi element)
		{
			this.gdo = false;

			v = false;

			gdz = element;
			passThrough = false;
			keywordName = oSj.gdk.F(element);
			f = gdz.ghy;

			elementNamespace = this.gdz.n.gho;
			elementLocalNamespace = this.gdz.n.ghn;

			oZq next_att;
			int index = 0;
			this.l = new RoC();
			gdx = new Rtf("_meta", gdz);

			Rox atts = element.ght.t();
			while (atts.Zi())
			{
				next_att = ((oZq)atts.dZ());
				string name = next_att.R();
				string val = next_att.W();

				if (ohD.b(val))
				{
					// Attributes without a value are ignored.
				}
				else if (ohD.k(name).StartsWith("op"))
				{
					// Any name whose ohD.k form starts with op selects the operation, so both op
					// and operation match.
					gef = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "in") || RRR.A(name, "input"))
				{
					gds = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "out") || RRR.A(name, "output"))
				{
					gec = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "meta"))
				{
					gdx = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "return") || RRR.A(name, "diff"))
				{
					// return and diff both set m; when m is set, e runs t instead of executing the
					// loaded operation.
					m = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "format"))
				{
					gdr = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "cache") || RRR.A(name, "save"))
				{
					// The value must parse through ohD.kr to a syntax that is non-null and has
					// neither v nor gbp set; L stores its M and later makes Y build a cache key
					// and uS register it.
					ohk type = ohD.kr(val);
					if (type == null || type.v || type.gbp)
					{
						throw new ouZ(LZ(), "Invalid attribute name in feed parameter of " + LZ() + 
							" Name used :" + L, gdz);
					}
					L = type.M;
				}
				else if (RRR.A(name, "page"))
				{
					g = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "ignoreprefix"))
				{
					ignorePrefix = val;
				}
				else if (RRR.A(name, "user"))
				{
					N = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "authtoken"))
				{
					w = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "httpMethod"))
				{
					gdy = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "password"))
				{
					geg = new Rtf(val, gdz);
				}
				else if (name.StartsWith("sep"))
				{
					// This is a plain StartsWith prefix test rather than RRR.A, so separator and
					// any other name starting with sep also land here.
					separator = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "http_headers"))
				{
					D = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "authtype"))
				{
					R = new Rtf(val, gdz);
					// When R.v() is true the value is not checked here; Y checks the evaluated
					// value on each run and throws the same error.
					if (!R.v() && !RRR.A(val, "basic") && !RRR.A(val, "digest"))
					{
						throw new ouZ("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", gdz);
					}
				}
				else if (RRR.A(name, "pagesize"))
				{
					gdn = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "item"))
				{
					// item fills in and out with the same expression. It rejects an in or out seen
					// before it, but an in or out attribute that comes after item replaces that
					// half.
					if (gds != null || gec != null)
					{
						throw new ouZ(LZ(), "Either parameters in & out or parameter item can be specified, not both.", gdz);
					}
					gds = new Rtf(val, gdz);
					gec = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "proxyHost"))
				{
					proxyHost = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "proxyPort"))
				{
					proxyPort = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "proxyuser"))
				{
					proxyUser = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "proxyPassword"))
				{
					proxyPassword = new Rtf(val, gdz);
				}
				else if (RRR.A(name, "proxyAuthType"))
				{
					proxyAuthType = new Rtf(val, gdz);
					if (!proxyAuthType.v() && !RRR.A(val, "basic") && !RRR.A(val, "digest"))
					{
						throw new ouZ("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", gdz);
					}
				}
				else if (RRR.A(name, "proxySSLType"))
				{
					proxySslType = new Rtf(val, gdz);
					// The prefix checks run on the ohD.k form of the value, so automatic passes
					// the auto test.
					val = ohD.k(val);
					if (!proxySslType.v() && !val.StartsWith("auto") && !val.StartsWith("always") && !val.StartsWith("never") 
						&& !val.StartsWith("tunnel"))
					{
						throw new ouZ("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", gdz);
					}
				}
				else if (RRR.A(name, "sslEnabledProtocols"))
				{
					sslEnabledProtocols = new Rtf(val, gdz);
				}
				else
				{
					throw new ouZ(LZ(), "Unknown keyword parameter " + name + ".", gdz);
				}

				++index;
			}
			
			// ged is still null at this point, so this check in effect requires gef.
			if (ged == null && gef == null)
			{
				throw new ouZ(LZ(), "The parameter op must be specified.", gdz);
			}

			if (gdy != null && gds == null)
			{
				throw new ouZ("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", gdz);
			}

			// We are going to throw errors if user has specified one of these parameters without specifying the other two.
			if (!((N == null && geg == null && R == null) || (N != null && geg != null && R != null)))
			{
				throw new ouZ("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", gdz);
			}
			if (!((proxyUser == null && proxyPassword == null && proxyAuthType == null) || (proxyUser != null && proxyPassword != null && proxyAuthType != null)))
			{
				throw new ouZ("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", gdz);
			}
		}

		/// <summary>
		/// Writes RSBCallKeyWord.Exec with every attribute expression as a positional argument. If
		/// any handler exists, an anonymous body follows that overrides execFirst, execChildren,
		/// execLast, execElse and processException in this fixed order, and each missing one writes
		/// a null placeholder so the positions stay aligned. With no handlers, five nulls are
		/// written instead. The call ends with the context name from bsiCtx.Y().
		/// </summary>
		private void EmitJava(oho bsiCtx)
		{	
			
			if (gdz != null)
			{
				bsiCtx.G(gdz).e();
			}

			bsiCtx.A("RSBCallKeyWord.Exec(");
			bsiCtx.A("RSBCallKeyWord", new object[] {
				LZ(), gef, gds,
				gec, gdx, m,
				gdr, L, g, ignorePrefix, N, w,
				gdy, geg, separator, D, R,
				gdn,
				"getWorkingDirectory()", "getFileBeingParsed()",
				proxyHost, proxyPort, proxyUser, proxyPassword, proxyAuthType, proxySslType,
				passThrough, sslEnabledProtocols });

			RoC subnodes = gdz.q();
			// A body is needed when a first, last or else handler exists, when the element has
			// child nodes, or when there is at least one catch element.
			if (gdp != null || subnodes.Y() > 0 || gdu != null || this.b!=null || this.l.Y() > 0)
			{
				bsiCtx.F(1).A("/*@*/) {/*@*/").e().C();

				if (gdp != null)
				{
					bsiCtx.A("/*@*/protected void execFirst/*@*//*#, delegate#*/(RSBIntContext ")
						.A(bsiCtx.j())
						.A(") throws RSBException {").e().C();
					gdp.cd(bsiCtx);
					bsiCtx.I().A("}").e();
					bsiCtx.D();
				}
				else
				{
					bsiCtx.A("/*#, null#*/");
				}

				if (subnodes.Y() > 0)
				{
					bsiCtx.A("/*@*/protected void execChildren/*@*//*#, delegate#*/(RSBIntContext ")
						.A(bsiCtx.j())
						.A(") throws RSBException {").e().C();
					Rox iter = subnodes.t();
					while (iter.Zi())
					{
						oZi element = (oZi)iter.dZ();
						ouh pp = (ouh)element.gia;
						if (pp != null)
						{
							pp.cd(bsiCtx);
						}
					}
					bsiCtx.I().A("}").e();
					bsiCtx.D();
				}
				else
				{
					bsiCtx.A("/*#, null#*/");
				}

				if (gdu != null)
				{
					bsiCtx.A("/*@*/protected void execLast/*@*//*#, delegate#*/(RSBIntContext ")
						.A(bsiCtx.j())
						.A(") throws RSBException {").e().C();
					gdu.cd(bsiCtx);
					bsiCtx.I().A("}").e();
					bsiCtx.D();
				}
				else
				{
					bsiCtx.A("/*#, null#*/");
				}
								
				if (this.b != null)
				{
					bsiCtx.A("/*@*/protected void execElse/*@*//*#, delegate#*/(RSBIntContext ")
						.A(bsiCtx.j())
						.A(") throws RSBException {").e().C();
					this.b.cd(bsiCtx);
					bsiCtx.I().A("}").e();
					bsiCtx.D();
				}
				else
				{
					bsiCtx.A("/*#, null#*/");
				}

				if (this.l.Y() > 0)
				{
					// The generated method starts caughtEx at false, runs each catch element
					// inside the !OFFICE365 region and returns caughtEx. exr and caughtEx are
					// named through D here and released with M below.
					bsiCtx.A("/*@*/protected boolean processException/*@*//*#, delegate#*/(RSBException ").A(bsiCtx.D("exr")).A(", RSBIntContext ").A(bsiCtx.j())
						.A(") throws RSBException {").e().C();
					bsiCtx.A("boolean ").A(bsiCtx.D("caughtEx")).A(" = false")
						.k();

					bsiCtx.A("/*##if !OFFICE365#*/").e();
					for (int i=0; i < this.l.Y(); ++i)
					{
						((oSC) this.l.t(i)).cd(bsiCtx);
					}
					bsiCtx.A("/*##endif#*/").e();

					bsiCtx.A("return caughtEx")
						.k()
						.I().A("}").e().e();
					bsiCtx.M("caughtEx");
					bsiCtx.M("exr");
					bsiCtx.D();
				}
				else
				{
					bsiCtx.A("/*#, null#*/");
				}
				bsiCtx.I().A("/*@*/}/*@*//*#)#*/");
			}
			else
			{
				bsiCtx.F(1).A("/*#, null, null, null, null, null#*/)");
			}
			bsiCtx.A(", ").A(bsiCtx.Y())
				.A(")")
				.k();
		}

		/// <summary>
		/// A literal operation is written as a quoted string; otherwise it is wrapped in Eval. The
		/// passThrough text is lowercased, so op items.rsb with passThrough true gives
		/// ctx.Call("items.rsb", true).
		/// </summary>
		private void EmitCSharp(ohR bsiCtx)
		{
			if (!gef.v())
			{
				bsiCtx.A(bsiCtx.Y()).A(".Call(\"").A(gef.v(null)).A(("\", " + this.passThrough).ToLower()).A(")")
					.k();
			}
			else
			{
				bsiCtx.A(bsiCtx.Y()).A(".Call(").A(bsiCtx.Y()).A("Eval(")
					.A(gef.ToString())
					.A(("), " + this.passThrough).ToLower()).A(")")
					.k();
			}
		}

		/// <summary>
		/// Same shape as EmitCSharp, but the script form uses lowercase call and eval.
		/// </summary>
		private void EmitScript(ohf bsiCtx)
		{
			if (!gef.v())
			{
				bsiCtx.A(bsiCtx.Y()).A(".call(\"").A(gef.v(null)).A(("\", " + this.passThrough).ToLower()).A(")")
					.k();
			}
			else
			{
				bsiCtx.A(bsiCtx.Y()).A(".call(").A(bsiCtx.Y()).A("eval(")
					.A(gef.ToString())
					.A(("), " + this.passThrough).ToLower()).A(")")
					.k();
			}
		}

		/// <summary>
		/// Catch elements in the order La received them; EmitJava and ProcessException both walk
		/// them in this order.
		/// </summary>
		protected internal RoC l = null;

		/// <summary>
		/// Routes each child element to its slot by its gia type. Catch elements add up in l, while
		/// a second first, last or else child replaces the earlier one.
		/// </summary>
		public void La(oZi element)
		{
			if (element.gia is oSC)
			{
				gdz.F(element);
				this.l.v(element.gia);
			}
			else if (element.gia is Rto)
			{
				gdz.F(element);
				this.b = (Rto) element.gia;
			}
			else if (element.gia is RtV)
			{
				gdz.F(element);
				gdp = (RtV)element.gia;
			}
			else if (element.gia is Rpm)
			{
				gdz.F(element);
				gdu = (Rpm)element.gia;
			}
			else if (element.gia is Rti)
			{
				// A second finally child throws instead of replacing the first.
				if ((d != null))
				{
					throw new ouZ(RpG.F(LZ(), "script"), RpG.F(LZ(), "finally") + " can not be repeated within a " + RpG.F(LZ(), "script") + " section.", gdz);
				}
				d = (Rti)element.gia;	
				gdz.F(element);
			}
		}
		/// <summary>
		/// Registers the saved records. The cache syntax parsed from L names an attribute of the
		/// _feeds item that receives the key gei, and gko maps gei to the list i.
		/// </summary>
		protected internal void uS(Rpf bsiContext)
		{
			if (L != null)
			{
				ohk cache_syntax = ohD.kr(L);
				oZh c = bsiContext.yb("_feeds");
				c.rm(cache_syntax.T, this.gei);

				// Build cache object for future callers
				bsiContext.gko.S(this.gei, this.i);
			}
		}

		protected internal void S(Rpf bsiContext)
		{
			// Saves only when caching, or paging without J, and only until the F replay sets gdm.
			if (((L != null) || (P && !J)) && (!gdm))
			{
				// The first save puts a meta snapshot at index 0, so i holds the meta snapshot
				// followed by one snapshot for each record.
				if (i.Y() == 0)
				{
					oZh mtaggedfeed = new oZh(LZ() + " saved feed - meta");
					mtaggedfeed.ra(bsiContext.h(), false);
					i.v(0, mtaggedfeed);
				}

				try
				{
					oZh taggedfeed = new oZh(LZ() + " saved_feed");
					taggedfeed.ra(bsiContext.F(), false);
				
					i.Add(taggedfeed);
				}
				catch (Exception)
				{
					// ignore this. It may happen if user didn't specify some headers.
				}
			}

		}

		public void u(bool x)
		{
			passThrough = x;
		}
		/// <summary>
		/// Write feed to the output steam
		/// </summary>
		/// <param name="bsiContext"></param>
		protected internal void k(Rpf bsiContext)
		{
			// Writes the formatter header before any record.
			if (gdq!=null && O!=null)
			{
				oZh temp = bsiContext.h();
				// The operation name is exposed as operation on the current item only while the
				// header renders; the finally block removes it even when the write fails.
				temp.rr("operation", C.rV("_op", true));
				try
				{
					string result = gdq.nQ(new Rpq(bsiContext.h()), null);
					if (!ohD.b(result))
					{
						O.LJ(oZY.q(result));
					}
				}
				catch (System.IO.IOException io)
				{
					throw new pqV(LZ(), "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + oZb.F(io));
				}
				finally
				{
					temp.rr("operation", (RoC)null);
				}
			
			}
		}

		/// <summary>
		/// Writes the formatter footer; e calls it in a finally block, so it also runs after a
		/// failure.
		/// </summary>
		protected internal void k()
		{

			if (gdq!=null && O!=null)
			{
				try
				{
					string result = gdq.Lf();
					if (!ohD.b(result))
					{
						O.LJ(oZY.q(result));
					}
				}
				catch (System.IO.IOException )
				{
					throw new pqV(LZ(), "Unable to write feed formatter output to template stream.");
				}
			}
		}

		/// <summary>
		/// Build the feed
		/// </summary>
		/// <param name="bsiContext"></param>
		public void cL(Rpf bsiContext)
		{
			// cL registers this call with the context for the duration of e. A pqV is reported
			// through bsiContext.S and then rethrown, and M unregisters the call in every case.
			bsiContext.xM(f);
			bsiContext.R(this);
			try
			{
				oSj.e(this, bsiContext);

			}
			catch (pqV e)
			{
				bsiContext.S(this, e);
				throw;
			}
			finally
			{
				bsiContext.M(this);
			}
		}
		/// <summary>
		/// Runs one execution in a fixed order: Y for setup, the header, the operation (or t when m
		/// is set), then footer, last or else, cache and replay. The outer finally undoes context
		/// state in every case, including when Y fails partway.
		/// </summary>
		public static void e(oSj theClass, Rpf bsiContext)
		{
			// Set when an exception was not absorbed; it suppresses last or else and the cache
			// store.
			bool skipFinally = false;
			
			try
			{
				theClass.Y(bsiContext);

				theClass.k(bsiContext);

				pqV[] transformerExceptions = null;
				try
				{
					if (theClass.m!=null)
					{
						
						theClass.t(bsiContext);
						
					} 
					else
					{
						if (theClass.P)
						{
							theClass.A(bsiContext);
						}
						if (!theClass.J)
						{
							// The operation delivers its records through pU, so paging, saving and
							// per-record handlers all run inside this call.
							theClass.ged.nT(bsiContext, false);
						}
					}
				}
				catch(oSt) 
				{
					// flow the signal and process finally block. Do not process remaining of code.
				}
				catch (pqV e)
				{
					// When no catch element absorbs the exception, an exception thrown by a
					// handler takes precedence over the original.
					skipFinally = !theClass.ProcessException(e, bsiContext, out transformerExceptions);
					if (skipFinally)
					{
						if (transformerExceptions[0] != null)
						{
							throw transformerExceptions[0];
						}
						throw;
					}
				}
				catch (Exception e)
				{
					// Any other exception is wrapped. With _op getItems the message reads
					// Operation getItems failed with the error: ..., and with no _op it reads
					// Operation failed with the error: ...
					skipFinally = true;
					string opName = theClass.C.rV("_op", true);

					if (opName == null)
					{
						opName = "";
					}
					else
					{
						opName = opName + " ";
					}
					throw new ouZ(theClass.LZ(), "Operation " + opName + "failed with the error: " + oZb.F(e), 
						theClass.gdz);
				}
				finally
				{
					// display the output onto the screen
					theClass.k();
					// v shows whether any record reached pU. With at least one record the last
					// handler runs; with none, the else handler runs.
					try
					{
						if (!skipFinally)
						{
							if (theClass.v)
							{
								theClass.I(bsiContext);
							}
							
							if (!theClass.v)
							{
								theClass.e(bsiContext);
							}
						}
					}
					catch (pqV e)
					{
						skipFinally = !theClass.ProcessException(e, bsiContext, out transformerExceptions);
						if (skipFinally)
						{
							if (transformerExceptions[0] != null)
							{
								throw transformerExceptions[0];
							}

							throw;
						}
					}
					finally
					{
						// The cache is stored unless an exception escaped, or unless there is
						// neither a cache type nor paging that ran without J.
						if (! (skipFinally || (theClass.L == null && (!theClass.P || theClass.J))) )
						{
							theClass.uS(bsiContext);
						}

						// Stores the cache key in C under the name F and sets gdm so S stops
						// saving. It then sends geb through pU once more, and with gdm set pU
						// sends it to A.
						if (theClass.F != null)
						{
							theClass.C.rn(theClass.F, theClass.gei);
							theClass.gdm = true;
							theClass.pU(bsiContext, theClass.geb);
						}
					}
				}
			}
			finally
			{
				// Each flag was set in Y only after its push, so only the state that was actually
				// pushed is undone.
				if (theClass.K)
				{
					bsiContext.j();
				}

				if (theClass.geh)
				{
					bsiContext.u();
				}

				if (theClass.h)
				{
					bsiContext.G();
				}

				if (theClass.x != null)
				{
					bsiContext.l().Remove(theClass.x);
				}
				
				if (theClass.y != null)
				{
					bsiContext.l().Remove(theClass.y);
				}

				if (theClass.E)
				{
					bsiContext.Y();
				}

				// Restores the token Y saved before an authtoken attribute could replace it.
				bsiContext.gkq.x = theClass.savedAuthToken;	//reset back

				if( theClass.hasHttpSettings )
				{
					bsiContext.t(theClass.httpSettings);
				}

				// Puts back the items that were mapped under the out and meta names before this
				// call, which Y replaced with geb and gdw.
				if ((theClass.gec != null) && (theClass.r != null))
				{
					string o_name = ohD.kp(theClass.gec.v(bsiContext));
					bsiContext.l().S(o_name, theClass.r);
				}

				if ((theClass.gdx != null) && (theClass.gea != null))
				{
					string o_name = ohD.kp(theClass.gdx.v(bsiContext));
					bsiContext.l().S(o_name, theClass.gea);
				}
			}
		}
		/// <summary>
		/// A delegate handler takes precedence over the first child element; the same rule holds in
		/// I, e and W.
		/// </summary>
		protected internal void M(Rpf bsiContext)
		{
			if (execFirstHandler != null)
			{
				execFirstHandler(bsiContext);
			}
			else if (gdp != null)
			{
				gdp.cL(bsiContext);
			}
		}
		protected internal void I(Rpf bsiContext)
		{
			if (execLastHandler != null)
			{
				execLastHandler(bsiContext);
			}
			else if (gdu != null)
			{
				gdu.cL(bsiContext);
			}
		}
		protected internal void e(Rpf bsiContext)
		{
			if (execElseHandler != null)
			{
				execElseHandler(bsiContext);
			}
			else if (this.b != null)
			{
				this.b.cL(bsiContext);
			}
		}

		/// <summary>
		/// Runs the child elements in order. With passThrough set it also hands the current item to
		/// xh after the children.
		/// </summary>
		protected internal void W(Rpf bsiContext)
		{
			if (execChildrenHandler != null)
			{
				execChildrenHandler(bsiContext);
			}
			else
			{
				if (gdz != null)
				{
					RoC subNodes = gdz.q();
					for (int i = 0; i < subNodes.Y(); ++i)
					{
						oZi element = (oZi)subNodes.h(i);

						ouh ele_impl = (ouh)element.gia;
						if (ele_impl != null)
						{
							ele_impl.cL(bsiContext);
						}
					}
				}

				if (passThrough)
				{
					bsiContext.xh(bsiContext.F());
				}
			}
		}

		/// <summary>
		/// Counts every record and sets v before the page check. With page B=2 and size T=10, only
		/// records 11 to 20 are processed; when P is false, all of them are.
		/// </summary>
		public void pU(Rpf bsiContext, oZh recordItem)
		{
			gdt++;
			v = true;

			// Only records within the requested page are processed.
			if (!P || (gdt > (B - 1) * T && gdt <= B * T))
			{
				// A null record is counted but not processed.
				if (recordItem == null)
				{
					return;
				}

				// While F is set and before the replay, records are only saved, not run through
				// the children.
				if (F != null && !gdm)
				{
					S(bsiContext);
				}
				else
				{
					A(bsiContext, recordItem);
				}
			}
		}

		/// <summary>
		/// Processes one record: it becomes the current and meta-parent item, the first handler
		/// runs once, then the children, the formatter and the save. The finally handler and the
		/// context pops run even on failure.
		/// </summary>
		protected internal void A(Rpf bsiContext, oZh recordItem)
		{
			// _index holds the counter gdt and is set only when ohE.P(10) holds.
			if (ohE.P(10))
			{
				this.C.rn("_index", this.gdt.ToString());
			}
			try
			{		
				//set this record as current record	for indexbased record loop always
				bsiContext.xt(recordItem);

				//set this record as current meta data PARENT @ ALL LEVELS!//
				bsiContext.xP(recordItem);

				// gdo limits the first handler to one run per execution; Y resets it.
				if(!gdo)
				{
					M(bsiContext);
				}
				gdo = true;

				//Process any subnodes and attributes
				W(bsiContext);

				if (gdq!=null && O!=null)
				{
					G(recordItem);
				}

				S(bsiContext);


			}
			catch (oZp)
			{
				// flow the signal and process finally block. Do not process remaining of code.
			}
			catch (pqV e)
			{
				pqV[] transformerExceptions;

				if (!ProcessException(e, bsiContext, out transformerExceptions))
				{
					if (transformerExceptions[0] != null)
					{
						throw transformerExceptions[0];
					}
					throw;
				}
				
			}
			finally
			{
				try
				{
					if (d != null)
					{
						d.cL(bsiContext);
					}
				}
				finally
				{
					// Ls("*") is applied to the record unless gkq exists, gkq.T is true and
					// ohE.P(40) is false.
					if (!(bsiContext.gkq != null && bsiContext.gkq.T && !ohE.P(40)))
					{
						recordItem.Ls("*");
					}

					// These pop the xt and xP pushes made for this record.
					bsiContext.u();

					bsiContext.G();
				}
			}
		}

		/// <summary>
		/// Formats one record from an oZh.N copy of it and writes the text only when it is not
		/// empty.
		/// </summary>
		protected internal void G(oZh recordItem)
		{
			if (gdq!=null && O!=null)
			{
				try
				{
					string result = gdq.cx(new Rpq(oZh.N(recordItem, false)));
					if (!ohD.b(result))
					{
						O.LJ(oZY.q(result));
					}
				}
				catch (System.IO.IOException io)
				{
					throw new pqV(LZ(), "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + oZb.F(io));
				}
			}
		}


		/// <summary>
		/// Returns true when the exception was absorbed. A delegate decides if one is set;
		/// otherwise catch elements run in order until the first whose F() is true. A pqV thrown by
		/// a handler is stored in slot 0 and the result is false.
		/// </summary>
		private bool ProcessException(pqV exception, Rpf bsiContext, out pqV[] transformerExceptions)
		{
			// The array is always allocated so callers can read slot 0 even when no handler threw.
			transformerExceptions = new pqV[1];
			if (processExceptionHandler != null)
			{
				try
				{
					return processExceptionHandler(exception, bsiContext);
				}
				catch (pqV e)
				{
					transformerExceptions[0] = e;
					return false;
				}
			}
			else
			{
				bool isProcessed = false;
				try
				{
					// The first catch element which processes the exception stops the
					// remaining ones from being run.
					for (int i=0; i < this.l.Y(); i++)
					{
						oSC catch_element =(oSC) this.l.t(i);
						catch_element.S(exception);
						catch_element.cL(bsiContext);

						if ((isProcessed = catch_element.F()))
						{
							break;
						}
					}
					
				}
				catch(pqV e)
				{
					transformerExceptions[0] = e;
					return false;
				}

				return isProcessed;
			}
		}

		/// <summary>
		/// Resets the state of the previous run, loads the operation and pushes onto the context,
		/// in order: HTTP settings, this call, the output, meta and input items. It also sets up
		/// paging, the formatter and the cache key.
		/// </summary>
		protected internal void Y(Rpf bsiContext)
		{
			// Saved first, so the finally block can restore the caller's token even when loading
			// the operation fails.
			savedAuthToken = bsiContext.gkq.x;
			gdo = false;
			v = false;
			gdt = 0;
			this.h = false;
			geh = false;
			E = false;
			K = false;
			gdm = false;
			P = false;
			T = -1;
			B = 1;

			this.hasHttpSettings = false;
			string service_name = gef.v(bsiContext);

			try
			{
				this.C.rr("_op", service_name);
				this.ged = ohD.e(bsiContext, this.elementNamespace, service_name);
			}
			catch (pqV e)
			{
				// A failure to load is reported with the operation name and the inner message.
				throw new ouZ(LZ(), "Unable to load the operation " + service_name+ "."+ e.e(), gdz);
			}

			
			// F without a cache attribute still caches, under the type feed.
			if (this.F != null && this.L == null)
				this.L = "feed";
			

	
			this.httpSettings.v = gef.v(bsiContext);

			//Set http parameters
			if (N != null)
				this.httpSettings.b = N.v(bsiContext);

			if (geg != null)
				this.httpSettings.Y = geg.v(bsiContext);

			if (w != null)
			{
				this.httpSettings.c = w.v(bsiContext);
				bsiContext.gkq.x = this.httpSettings.c;
			}

			if (gdy != null)
			{
				this.httpSettings.U = gdy.v(bsiContext);
			}

			//Set HTTP authentication
			if (R != null)
			{
				string authType = R.v(bsiContext);
				// basic maps to 0 and digest to 1; any other evaluated value throws.
				if (RRR.A(authType, "basic"))
				{
					this.httpSettings.e = 0;
				}
				else if (RRR.A(authType, "digest"))
				{
					this.httpSettings.e = 1;
				}
				else
				{
					throw new ouZ("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", gdz);
				}
			}

			//http headers
			if (D != null)
			{
				this.httpSettings.n = D.v(bsiContext);
			}

			if (proxyHost != null)
			{
				this.httpSettings.gcb = proxyHost.v(bsiContext);
			}

			if (proxyPort != null)
			{
				this.httpSettings.S = ohD.X(proxyPort.v(bsiContext));
			}

			if (proxyUser != null)
			{
				this.httpSettings.L = proxyUser.v(bsiContext);
			}

			if (proxyPassword != null)
			{
				this.httpSettings.i = proxyPassword.v(bsiContext);
			}

			if (proxyAuthType != null)
			{
				string authType = proxyAuthType.v(bsiContext);
				if (RRR.A(authType, "basic"))
				{
					this.httpSettings.J = 0;
				}
				else if (RRR.A(authType, "digest"))
				{
					this.httpSettings.J = 1;
				}
				else
				{
					throw new ouZ("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", gdz);
				}
			}

			if (proxySslType != null)
			{
				var proxySSL = proxySslType.v(bsiContext);
				proxySSL = ohD.k(proxySSL);
				if (proxySSL.StartsWith("auto"))
				{
					// auto maps to 0, always to 1, never to 2 and tunnel to 3, matched by prefix
					// on the ohD.k form.
					this.httpSettings.A = 0;
				}
				else if (proxySSL.StartsWith("always"))
				{
					this.httpSettings.A = 1;
				}
				else if (proxySSL.StartsWith("never"))
				{
					this.httpSettings.A = 2;
				}
				else if (proxySSL.StartsWith("tunnel"))
				{
					this.httpSettings.A = 3;
				}
				else
				{
					throw new ouZ("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", gdz);
				}
			}

			if (bsiContext.gkq != null)
			{
				// The protocols default to those of gkq; an sslEnabledProtocols attribute
				// overrides them.
				this.httpSettings.R = bsiContext.gkq.gbw;
			}

			if (sslEnabledProtocols != null)
			{
				this.httpSettings.R = ohD.kl(sslEnabledProtocols.v(bsiContext));
			}

			// Settings are applied before paging and inputs are resolved; the finally block of e
			// restores them only when they were pushed here.
			bsiContext.F(this.httpSettings);
			this.hasHttpSettings = true;

			// A numeric page sets B. Only when B is above 0 does the size default to 10 or take a
			// positive pagesize. For example, page 3 with pagesize 25 processes records 51 to 75.
			if (g!=null)
			{
				string value = g.v(bsiContext);
				if (ohD.kD(value))
				{
					this.B = ohD.X(value);
					if (this.B > 0)
					{
						this.T = 10;
						if(gdn!=null)
						{
							string pageSizeAttr = gdn.v(bsiContext);
							int p =ohD.X(pageSizeAttr);
							if(p>0)
								this.T = p;
						}
					}
					P = true;
				}
			}

			if (gdn != null)
			{
				// With pagesize present, a missing or non-numeric page means page 1, and a
				// pagesize of zero or below falls back to 10.
				string pageValue = (g!=null) ? g.v(bsiContext) : "1";
				if (ohD.kD(pageValue))
				{
					this.B = ohD.X(pageValue);
				}
				else
				{
					this.B = 1;
				}

				string pageSizeAttr = gdn.v(bsiContext);
				int p =ohD.X(pageSizeAttr);
				if(p>0)
					this.T = p;
				else
					this.T = 10;				

				P = true;
			}

			if (gdr!=null)
			{
				this.gdq = bsiContext.S(this.gdr.v(bsiContext));
			}

			bsiContext.xF(this);

			this.K = true;
			this.O = bsiContext.P();
			// x is the name yS gives for n, and geb is the item under that name.
			this.x = bsiContext.yS(this.n);
			this.geb = bsiContext.yb(this.x);
			if (ignorePrefix != null)
			{
				// ignorePrefix is a comma-separated list; a non-empty list is passed to geb.R.
				RoC startTags = ohD.hi(ignorePrefix, ",");
				if (startTags.Y() > 0)
				{
					geb.R(startTags);
				}
			}

			this.geb.dQ();
			this.geb.Lo(this.C);
			
			this.y = bsiContext.yS(gdv);
			this.gdw = bsiContext.yb(this.y);

			// Add the input parameters
			if (gds!=null)
			{
				this.a = new oZh(LZ()+" input_reference");
				
				RoC inputLocations = ohD.hi(gds.v(bsiContext), null);
				
				// Input names are processed from last to first. Every name must resolve to an
				// item, and all attributes of each item are copied into a.
				for (int i = (inputLocations.Y()-1); i >=0; --i) 
				{
					oZh obj = bsiContext.yI((string)inputLocations.t(i));
					if(obj == null)
					{
						throw new ouZ(LZ(), "Item " + gds.v(bsiContext) +" used as an input item does not exist.", gdz);
					}
					
					RoC nms = obj.rQ("*", true);
					for (int j=0; j<nms.Y(); j++) 
					{
						string key = (string)nms.t(j);
						RoC theSub = obj.rp(key, true);

						a.rr(key, theSub);
					}
				}
			}

			if (gec!=null)
			{
				// r keeps whatever item already had this name while the name points at geb; e's
				// finally maps it back.
				string key = ohD.kp(gec.v(bsiContext));
				
				this.r = bsiContext.yb(key);
				
				this.geb.Lo(this.r);

				bsiContext.l().S(key, geb);
			}

			if (gdx!=null)
			{
				string key = ohD.kp(gdx.v(bsiContext));

				this.gea = bsiContext.yb(key);

				this.gdw.Lo(this.gea);

				bsiContext.l().S(key, gdw);
			}

			if (L != null || P)
			{
				this.i = new RoC();

				// The key is the cache type, then the operation, then the context query. With
				// feed, getItems and a=1 this gives feed/getItems?a=1, or & in place of ? when the
				// operation already has a query; the result goes through ohD.kk with the rsbcache
				// prefix added.
				this.gei = L + "/" + gef.v(bsiContext);
				string query = ohD.v(bsiContext.O());
				if(!query.Equals(""))
				{
					int q_loc = gei.IndexOf('?');
					gei = gei + ((q_loc==-1) ?"?":"&") + query;
				}

				gei = "rsbcache://local/mem/" + ohD.kk(gei);
			}

			// Each push sets its flag so e's finally undoes exactly the pushes that happened.
			if (a!=null)
			{
				bsiContext.xt(a);
				this.geh = true;
			}

			if (this.geb != null)
			{
				bsiContext.xP(this.geb);
				this.h = true;
			}

			if (this.gdw != null)
			{
				bsiContext.xI(gdw);
				this.E = true;
			}

			this.geb.Lo(bsiContext.O());
		}
		/// <summary>
		/// Called before the operation when paging is on; its body is empty.
		/// </summary>
		protected internal void A(Rpf bsiContext)
		{

		}
		/// <summary>
		/// Runs the operation through an Rtj with the expression from m. Each result from index 1
		/// onward is copied into geb, passed to xb, and then Ls("*") is applied to geb before the
		/// next one.
		/// </summary>
		protected internal void t(Rpf bsiContext)
		{
			Rtj exec = new Rtj(ohD.F(this.elementLocalNamespace), gef.v(bsiContext));
			exec.B = Rtj.gjb;
			exec.j = Rtj.giz;
			exec.Y = ohD.ho(bsiContext, this.m.v(bsiContext));
			exec.gjh = true;
			exec.I(bsiContext);
			for (int i=1; i<exec.v(); i++) 
			{
				this.geb.ra(exec.M(i), false);
				bsiContext.xb(this.geb);
				geb.Ls("*");
			}
		}

		public oSl ged = null;

		/// <summary>
		/// operation reference to execute 
		/// </summary>
		protected internal string gee = null;

		/// <summary>
		/// Name requested from yS for the output item.
		/// </summary>
		public string n = "_out";

		/// <summary>
		/// Requested page number, starting at 1.
		/// </summary>
		protected internal int B = 1;

		/// <summary>
		/// Page size. It is -1 until Y sets paging, and 10 when no positive pagesize is given.
		/// </summary>
		protected internal int T = -1;

		/// <summary>
		/// True when page or pagesize turned paging on for this run.
		/// </summary>
		protected internal bool P = false;

		/// <summary>
		/// Target stream for formatter output, taken from the context in Y; nothing is written
		/// without it.
		/// </summary>
		protected internal oSR O = null;

		/// <summary>
		/// Saved snapshots for the cache: the meta snapshot at index 0, then the records.
		/// </summary>
		protected internal RoC i = null;

		public string LZ()
		{
			string loc = keywordName;
			return loc;
		}

		/// <summary>
		/// Cache key built in Y, used by uS and by the F replay.
		/// </summary>
		protected internal string gei = null;

		/// <summary>
		/// Operation
		/// </summary>
		public Rtf gef = null;

		/// <summary>
		/// Input
		/// </summary>
		protected internal Rtf gds = null;

		/// <summary>
		/// Picks the emitter by the concrete context type; any other context gets the keyword name
		/// through u.
		/// </summary>
		public void cd(ohl bsiCtx)
		{
			if (bsiCtx is oho)
			{
				this.EmitJava((oho)bsiCtx);
			}
			else if (bsiCtx is ohR)
			{
				this.EmitCSharp((ohR)bsiCtx);
			}
			else if (bsiCtx is ohf )
			{
				this.EmitScript((ohf)bsiCtx);
			}
			else
			{
				bsiCtx.u(LZ());
			}
		}

		private string keywordName = null;

		private string savedAuthToken = null;

		private ohS httpSettings = new ohS();
		private bool hasHttpSettings = false;

		private Rtf separator = null;

		private string elementNamespace = null;

		private string elementLocalNamespace = null;

		private Rtf proxyHost = null;

		private Rtf proxyPort = null;

		private Rtf proxyUser = null;

		private Rtf proxyPassword = null;

		private Rtf proxyAuthType = null;

		private Rtf proxySslType = null;

		private Rtf sslEnabledProtocols = null;

		private oZf execFirstHandler = null;

		private oZf execLastHandler = null;

		private oZf execElseHandler = null;

		private oZf execChildrenHandler = null;

		private oZw processExceptionHandler = null;

		/// <summary>
		/// HTTP headers
		/// </summary>
		protected internal Rtf D = null;

		/// <summary>
		/// outpt values which are diff from the original one.
		/// </summary>
		protected internal Rtf m = null;

		/// <summary>
		/// page number for feed.
		/// </summary>
		protected internal Rtf g = null;

		/// <summary>
		/// rsb:call/@meta
		/// </summary>
		protected internal Rtf gdx = null;

		/// <summary>
		/// rsb:call/@pagesize
		/// </summary>
		protected internal Rtf gdn = null;

		/// <summary>
		/// Set by pU once any record arrives; e uses it to choose between last and else.
		/// </summary>
		protected internal bool v = false;

		protected internal oZh a = null;
		/// <summary>
		/// The user for this HTTP connection
		/// </summary>
		protected internal Rtf N = null;

		protected internal Rtf w = null;

		/// <summary>
		/// The password for this HTTP connection
		/// </summary>
		protected internal Rtf geg = null;

		/// <summary>
		/// The HTTP method for sending the request.
		/// </summary>
		protected internal Rtf gdy = null;

		protected internal Rtf R = null;

		private string ignorePrefix = null;

		/// <summary>
		/// Name that yS gave for gdv; e's finally removes it from the item map.
		/// </summary>
		protected internal string y = null;

		protected internal string x = null;

		/// <summary>
		/// Set after xF(this) in Y; e's finally then calls j.
		/// </summary>
		protected internal bool K = false;

		protected internal bool geh = false;
		protected internal bool E = false;

		protected internal bool h = false;

		protected internal oZh gdw = null;

		protected internal oZi gdz = null;

		protected internal oZh gea = null;

		protected internal oZh r = null;

		protected internal oZh geb = null;

		protected internal Rtf gec = null;

		private bool passThrough = false;
		/// <summary>
		/// When set, names the C attribute that receives the cache key, and it turns on the
		/// save-then-replay mode in pU and e.
		/// </summary>
		public string F = null;

		/// <summary>
		/// Set by the F replay so S stops saving and pU sends records to A.
		/// </summary>
		protected internal bool gdm = false;

		protected internal ouh b = null;

		protected internal Rti d = null;

		/// <summary>
		/// Whether the first handler has already run in this execution.
		/// </summary>
		protected internal bool gdo = false;

		/// <summary>
		/// Cache type name from the cache or save attribute, or feed when only F is set.
		/// </summary>
		protected internal string L = null;

		protected internal RtV gdp = null;

		/// <summary>
		/// Formatter for output
		/// </summary>
		protected internal ohZ gdq = null;
		/// <summary>
		/// format
		/// </summary>
		protected internal Rtf gdr = null;

		/// <summary>
		/// When true, e does not execute the loaded operation, and S does not save when paging
		/// alone is on.
		/// </summary>
		protected internal bool J = false;

		/// <summary>
		/// Count of records passed to pU in this run; the paging window is checked against it.
		/// </summary>
		protected internal int gdt = 0;
		
		protected internal Rpm gdu = null;

		protected internal int f = 1;

		/// <summary>
		/// Holds _op and, when enabled, _index; Y copies it into the output item.
		/// </summary>
		protected internal oZh C = new oZh("rsb:call magicattrs", false, false);

		/// <summary>
		/// If adding _meta to meta fields use this name
		/// </summary>
		public string gdv = "_meta";
	}
}
