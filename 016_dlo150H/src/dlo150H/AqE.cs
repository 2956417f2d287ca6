using System;
using System.IO;

using dlo350;
using dlo439;
using dlo350.Api;
using dlo150.Mem;
using dlo241;
using dlo278;
using evdefen.ondemand.services.oauth;

namespace dlo150H
{
	/// <summary>
	/// AqE realizes the rsb:call block which is used to support requests to the feeds.
	/// </summary>
	internal class AqE:AFC, AqA, AFF 
	{
		/// <summary>
		///  The collection containing the 'catch' directive.
		/// </summary>
		protected internal AHW M;

		/// <summary>
		/// The attribute used to hold the 'return' item.
		/// </summary>
		protected internal ADF r;

		/// <summary>
		/// The attribute used to hold the page number.
		/// </summary>
		protected internal ADF bnd;
				
		/// <summary>
		///  The attribute used to hold the page size.
		/// </summary>
		protected internal ADF O;
		protected internal string d = null;
		protected internal string bnb = null;
		protected internal ADF m = null;
		protected internal bool h;
		protected internal AqC bng;
		protected internal ADF v;
		protected internal ADG bnc = null;
		private bool emitItem = false;
		public string E = null;
		protected internal AqC L;
		protected internal ADF bni;
		protected internal bool q = false;
		protected internal AFC B = null;
		protected internal bool e = false;
		protected internal string bne = null;
		protected internal ADF t;
		protected internal ADs a = null;
		protected internal AJx bnf = null;
		protected internal ADF n = null;
		protected internal AGp bnj;
		protected internal AqC bnk;
		protected internal AqC X;
		protected internal AqC Y;
		protected internal ADF D;
		public ADF bnn;
		/// <summary>
		/// The attribute used to hold the additional HTTP headers.
		/// </summary>
		protected internal ADF bno;
		protected internal bool w = false;
		/// <summary>
		/// Hold the index of the current item.
		/// </summary>
		protected internal int s = 0;
		/// <summary>
		/// Hold the output instruction.
		/// </summary>
		protected internal ApB Q = null;
		/// <summary>
		/// The attribute used to hold the password.
		/// </summary>
		protected internal ADF I;
		protected internal bool f;
		protected internal bool bnt;
		protected internal bool y;
		protected internal bool K;
		private bool settingsPushed = false;
		/// <summary>
		/// The attribute used to hold the User name.
		/// </summary>
		protected internal ADF x;
		/// <summary>
		/// The attribute used to hold the authentication token.
		/// </summary>
		protected internal ADF bnw;
		/// <summary>
		/// Hold the magic attributes of the call.
		/// </summary>
		protected internal AqC bnh = new AqC("rsb:call magicattrs");
		protected internal AHW bnv = null;
		/// <summary>
		/// Meta data item name default.
		/// </summary>
		public string H = "_meta";
		/// <summary>
		/// Hold the template that will be execute an operation.
		/// </summary>
		public AFr bnl = null;
		protected internal string i = null;
		protected internal string bnm = null;
		/// <summary>
		/// The prefix used to hold the output results.
		/// </summary>
		public string bnp = "_out";
		protected internal int A = 1;
		// Hold the page number
		protected internal int bnq = 1;
		// The number of items per page
		protected internal int bnr = -1;
		/// <summary>
		/// Is the result of this operation to be paged?
		/// </summary>
		protected internal bool p = false;
		protected internal AqH bns = null;
		protected internal AFx bnu = null;
		private string savedAuthToken = null;
        private AJK connectionSettings = new AJK();
		private string ignorePrefix;
        private ADF separator = null;
        private ADF proxyHost = null;
        private ADF proxyPort = null;
        private ADF proxyUser = null;
        private ADF proxyPassword = null;
        private ADF proxyAuthType = null;
        private ADF proxySslType = null;
		public AqE() { }

		/// <summary>
		///  Construct a version of the object with the information parsed from the node.
		/// </summary>
		/// <param name="node">
		///  The node to parse
		/// </param>
		public AqE(AGp node)
		{
			h = false;
			bnj = node;
			A = bnj.cff;
			int index = 0;
			M = new AHW();
			bni = new ADF(this.H, bnj);
			/* start parsing the element */
			AHG attributes = node.cfb.m();
			while (attributes.LX())
			{
				AGD attribute = (AGD)attributes.LM();
				string name = attribute.j();
				string value = attribute.n();
				if (!AJn.F(value))
				{
					// the set of attributes that can be used in the operation
					if (name.ToLower().StartsWith("op"))
					{
						// this is the name of the operation
						this.bnn = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "in") || AoJ.W(name, "input"))
					{
						this.v = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "out") || AoJ.W(name, "output"))
					{
						this.D = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "meta"))
					{
						this.bni = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "return") || AoJ.W(name, "diff"))
					{
						// save to the designated memory
						this.r = new ADF(value, bnj);
						
					}
					else if (AoJ.W(name, "format"))
					{
						n = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "cache") || AoJ.W(name, "save"))
					{
						AJF feedName = AJn.Lb(value);
						// The cache name must parse, and names flagged V or r are rejected.
						if (feedName == null || feedName.V || feedName.r)
						{
							throw new Aqo("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + this.bne, bnj);
						}
						// we now do not need extra quotes for cache, just set name as
						// is
						this.bne = feedName.v;
					}
					else if (AoJ.W(name, "page"))
					{
						bnd = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "ignoreprefix"))
					{
						ignorePrefix = value;
					}
					else if (AoJ.W(name, "user"))
					{
						x = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "authtoken"))
					{
						bnw = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "httpMethod"))
					{
						t = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "password"))
					{
						I = new ADF(value, bnj);
					}
					else if (name.StartsWith("sep"))
					{
                        separator = new ADF(value, bnj);
					}
                    else if (AoJ.W(name, "http_headers"))
					{
						bno = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "authtype"))
					{
						m = new ADF(value, bnj);
						// Names that are not dynamic are checked here at parse time; dynamic ones
						// are checked again in T after they are evaluated.
						if (!m.b() && !AoJ.W(value, "basic") && !AoJ.W(value, "digest"))
						{
							throw new Aqo("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bnj);
						}
					}
					else if (AoJ.W(name, "pagesize"))
					{
						O = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "item"))
					{
						// The item attribute sets both input and output to the same name, so it
						// cannot be combined with in or out.
						if (this.v != null || this.D != null)
						{
							throw new Aqo("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", bnj);
						}

						v = new ADF(value, bnj);
						this.D = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "proxyHost"))
					{
						proxyHost = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "proxyPort"))
					{
						proxyPort = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "proxyuser"))
					{
						proxyUser = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "proxyPassword"))
					{
						proxyPassword = new ADF(value, bnj);
					}
					else if (AoJ.W(name, "proxyAuthType"))
					{
						this.proxyAuthType = new ADF(value, bnj);
						if (!proxyAuthType.b() && !AoJ.W(value, "basic") && !AoJ.W(value, "digest"))
						{
							throw new Aqo("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bnj);
						}
					}
					else if (AoJ.W(name, "proxySSLType"))
					{
						proxySslType = new ADF(value, bnj);
						value = value.ToLower();
						if (!proxySslType.b() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel"))
						{
							throw new Aqo("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bnj);
						}
					}
					else
					{
						throw new Aqo("rsb:call", "Unknown keyword parameter " + name + ".", bnj);
					}
				}
				index++;
			} 
			/* 
			* so we're done parsing the call arguments,
			* now we know that we must have at least the "op" parameter
			*/
			if (bnl == null && this.bnn == null)
			{
				throw new Aqo("rsb:call", "The parameter op must be specified.", bnj);
			}

			// Http method validations
			if (this.t != null)
			{
				// Validation rule 1 - if the 'httpMethod' parameter is provided,
				// the input attribute has to be provided as well
				if (this.v == null)
				{
					throw new Aqo("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", bnj);
				}
			}
			// Validation rule 2 - if the attribute password is supplied, the attribute user has to be supplied as well
			// and also the authtype has to be supplied as well
			if ((x == null && this.I == null && m == null) == false)
			{
				if ((x != null && this.I != null && m != null) == false)
				{
					throw new Aqo("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", bnj);
				}
			}

			// The proxy credentials follow the same all-or-nothing rule.
			if ((proxyUser == null && proxyPassword == null && this.proxyAuthType == null) == false)
			{
				if ((proxyUser != null && proxyPassword != null && this.proxyAuthType != null) == false)
				{
					throw new Aqo("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", bnj);
				}
			}
		}

		
		protected internal void C(Apq context)
		{
			// lets make sure we only save feed information
			// if its not a paging request, have no use for it but
			// special case for the _meta item
			if ((bne != null || (this.p && !w)) && !this.q)
			{
				// Slot 0 of the buffer always holds the meta item; it is inserted before the first
				// row, giving one meta entry followed by the data rows.
				if (bnv.v() == 0)
				{
					// insert the meta descriptor of the feed
					AqC savedItem = new AqC("rsb:call saved feed - meta");
					savedItem.PZ(context.E(), false);
					bnv.p(0, savedItem);
				}
				try
				{
					// insert rest of _feed item into array
					AqC savedItem = new AqC("rsb:call saved_feed");
					savedItem.PZ(context.m(), false);
					bnv.Add(savedItem);
				}
				catch (System.Exception)
				{
				}

			}


		}


		public void o(bool value)
		{
			emitItem = value;
		}

		protected internal void l(Apq context)
		{
			// format top half
			if (bnf != null && bnu != null)
			{
				AqC metaItem = context.E();
				// The operation name is put on the meta item only for the formatter header call.
				metaItem.dL("operation", bnh.dP("_op", true));
				try
				{
					string formatted = bnf.PL(new Apo(context.E()), null);
					if (!AJn.F(formatted))
					{
						bnu.LO(AYZ.o(formatted));
					}
				}
				catch (IOException ex)
				{
					throw new AqH("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + AGA.k(ex));
				}
				finally
				{
					// The temporary "operation" attribute is removed even when writing fails, so
					// it does not stay on the meta item.
					metaItem.dL("operation", (AHW)null);
				}
			}
		}

		protected internal void j()
		{
			// format bottom half
			if (bnf != null && bnu != null)
			{
				try
				{
					string formatted = bnf.JX();
					if (!AJn.F(formatted))
					{
						bnu.LO(AYZ.o(formatted));
					}
				}
				catch (IOException)
				{
					throw new AqH("rsb:call", "Unable to write feed formatter output to template stream.");
				}
			}
		}

		// Execute...
		public virtual void Ld(Apq context)
		{
			AqH error;
			try
			{
				// Handle the input paramters
				this.T(context);
				// for 'start' event of csv and xml formatter...
				this.l(context);
				// Do the operation, for the 'all' part aggregate feed is not available
				// therefore directly return to the caller and format the result
				try
				{
					if (this.r != null)
					{
						this.U(context);
					}
					else
					{
						if (this.p)
						{
							this.b(context);
						}
						if (!w)
						{
							// single entity response
							bnl.Pq(context, false);
						}
					}
				}
				catch (AqY)
				{
				}
				catch (AqH caught)
				{
					error = caught;
					// AqY is already caught by the handler above, so this check does not route it
					// to the catch handlers.
					if (!(error is AqY))
					{
						this.W(context, error);
					}
				}
				catch (Exception ex)
				{
					// relay the error that occured...
					string operation = bnh.dP("_op", true);
					if (operation == null)
					{
						operation = "";
					}
					else
					{
						operation = operation + " ";
					}
					throw new Aqo("rsb:call", "Operation " + operation + "failed with the error: " + AGA.k(ex), this.bnj);
				}

				// call atlast the 'end' event of formatters...
				this.j();

				try
				{
					// process the 'script' element if given...
					if (this.bns == null)
					{
						// Finally
						if (h)
						{
							if (Q != null)
							{
								Q.Ld(context);
							}
						}
						else
						{
							if (this.B != null)
							{
								this.B.Ld(context);
							}
						}
					}
				}
				catch (AqH caught)
				{
					error = caught;
					this.W(context, error);
				}
				// Save the feed that can be paged on subsequent calls...
				if ((bne != null || (this.p && !w)) && this.bns == null)
				{
					this.W(context);
				}
				// Handle the block
				if (this.E != null)
				{
					bnh.dJ(this.E, i);
					this.q = true;
					this.PM(context, this.Y);
				}
				
			}
			finally
			{
				// Each flag records a push done in T; only pushes that actually happened are
				// popped, so an exception part way through T does not pop another block's state.
				if (f)
				{
					context.Al();
				}
				if (bnt)
				{
					context.AA();
				}
				if (this.K)
				{
					context.Ax();
				}
				if (bnb != null)
				{
					context.Q().i(bnb);
				}
				if (d != null)
				{
					context.Q().i(d);
				}
				if (y)
				{
					context.AS();
				}
				// The auth token saved in T is always put back here, so an authtoken attribute on
				// this call does not leak into later calls in the same context.
				context.bpx.g = savedAuthToken;
                if (settingsPushed)
				{
					context.y(connectionSettings);
				}
				if (this.D != null && X != null)
				{
					string outputName;
					outputName = AJn.Lw(this.D.R(context));
					context.Q().C(outputName, X);
				}
				if (bni != null && bnk != null)
				{
					string metaName;
					metaName = AJn.Lw(bni.R(context));
					context.Q().C(metaName, bnk);
				}
				// A pending error left by the catch handlers is rethrown only after every context
				// push has been undone.
				if (this.bns != null)
				{
					throw this.bns;
				}				
			}			
		}


		// Paging...
		public void PM(Apq context, AqC item)
		{
			// we use this to index the feed includes
			// paging requests too, but ignore the output if not in the page
			this.s++;
			h = true;
			// check if requests is in the page
			// page 1 -> index <= pagesize				< n >
			// page 2 -> pagesize < index <= pagesize*2   < pagesize , n+pagesize >
			// page 3 -> pagesize*2 < index <= pagesize*3	< pagesize*2 , n+pagesize*2 >
			if (this.p && (this.s <= (bnq - 1) * bnr || this.s > bnq * bnr))
			{
				return;
			}
			// skip outputting an empty element
			if (item == null)
			{
				return;
			}

			// While E is set and no replay has happened yet, each item is only buffered and no
			// output is produced.
			if ((this.E != null && !this.q))
			{
				this.C(context);
				return;
			}
			this.b(context, item);
		}


		protected internal void b(Apq context, AqC item)
		{
			// set the _index to the correct value
			// mark the _index as magic var
            this.bnh.dJ("_index", s.ToString());
            string separatorValue;
			try
			{
				// setup separator
				separatorValue = ",";
                if (separator != null)
				{
                    separatorValue = separator.R(context);
				}
				context.by(item);
				context.bT(item);
				// Only the first emitted item gets an empty separator and triggers the optional
				// else element, so a list reads "a,b,c" without a leading separator.
				if (!this.e)
				{
					if (this.a != null)
					{
						this.a.Ld(context);
					}
					separatorValue = "";
				}
				this.e = true;
				bnh.dL("_separator", separatorValue);

				AHW children = bnj.o();
				AHG enumerator = children.m();
				while (enumerator.LX())
				{
					AGp child = (AGp)enumerator.LM();
					AFC processor = (AFC)child.S;
					if (processor != null)
					{
						processor.Ld(context);
					}
				}
				if (this.emitItem)
				{
					context.bW(context.m());
				}
				// format the item as xml or csv if formatter indicated
				// a pass with a '*' name is a building pass, we only save
				// the data in a meta structure
				if (this.bnf != null && this.bnu != null)
				{
					this.G(item);
				}
				this.C(context);
			}
			catch (AqG)
			{
			}
			catch (AqH error)
			{
				this.W(context, error);
			}
			finally
			{
				try
				{
					// Handle the block
					if (this.bnc != null)
					{
						this.bnc.Ld(context);
					}
				}
				finally
				{
					// Every attribute of the item is cleared after each pass so values from one
					// result row cannot show up in the next.
					item.LK("*");
					context.AA();
					context.Ax();
					// A pending error from the catch handlers is cleared before it is rethrown, so
					// the next item starts with no pending error.
					if (this.bns != null)
					{
						AqH pending = bns;
						bns = null;
						throw pending;
					}
				}
				
			}
		}


		protected internal void G(AqC item)
		{
			// do the formatting of the input, the output of this will become the
			// output of this operation
			if (bnf != null && bnu != null)
			{
				try
				{
					string formatted = bnf.Jt(new Apo(AqC.v(item, false)));
					if (!AJn.F(formatted))
					{
						bnu.LO(AYZ.o(formatted));
					}
				}
				catch (IOException ex)
				{
					throw new AqH("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + AGA.k(ex));
				}
			}
		}


		/// <summary>
		/// Execute the global catch handlers that have been defined as child
		/// nodes of this node
		/// </summary>
		protected internal void W(Apq context, AqH error)
		{
			bool handled = false;
			int index;
			Aqt handler;
			try
			{
				for (index = 0; index < M.v(); index++)
				{
					handler = (Aqt)M.n(index);
					handler.v(error);
					handler.Ld(context);
					// Handlers run in declaration order, and the first one that reports the error
					// as caught stops the loop; the assignment inside the condition keeps that
					// result for the check below.
					if (handled = handler.Q())
					{
						break;
					}
				}
			}
			catch (AqH handlerError)
			{
				// An error thrown by a handler replaces the original as the pending error.
				this.bns = handlerError;
				handled = true;
			}
			// An error no handler caught becomes pending and is rethrown by Ld or by the item
			// loop.
			if (!handled)
			{
				this.bns = error;
			}
		}


		protected internal void T(Apq context)
		{
			savedAuthToken = context.bpx.g;
			context.p();
			context.bq(this.A);


			// Per-run state is reset because the same node can run many times, for example inside
			// a loop.
			this.e = false;
			h = false;
			bns = null;
			this.s = 0;
			K = false;
			bnt = false;
			y = false;
			f = false;
			q = false;
			p = false;
			bnr = -1;
			bnq = 1;
			settingsPushed = false;

			// get the name string...
			string operation = bnn.R(context);
			try
			{
				// store the current operation as the magic var
				this.bnh.dL("_op", operation);
				// set the child processor
				this.bnl = AJn.C(context, this.bnj.cfh.cgf, operation);
			}
			catch (AqH)
			{
				throw new Aqo("rsb:call", "Unable to load the operation " + operation + ".", bnj);
			}

			/*
			* setup attributes and such
			* */
			if (this.E != null && bne == null)
			{
				// Buffering results for the block needs a cache name, so "feed" is used when none
				// is given.
				bne = "feed";
			}
			connectionSettings.Q = bnn.R(context);
			if (x != null)
			{
                connectionSettings.u = x.R(context);
			}
			if (this.I != null)
			{
				connectionSettings.i = this.I.R(context);
			}

			if (bnw != null)
			{
                connectionSettings.X = bnw.R(context);
                context.bpx.g = connectionSettings.X;
			}

			// http method ... 
			if (this.t != null)
			{
                connectionSettings.c = this.t.R(context);
			}
			// http auth schemes...
			if (m != null)
			{
				string authType = m.R(context);
				if (AoJ.W(authType, "basic"))
				{
                    connectionSettings.d = 0;
				}
				else if (AoJ.W(authType, "digest"))
				{
                    connectionSettings.d = 1;
				}
				else
				{
					throw new Aqo("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bnj);
				}
			}
			// Map the additional HTTP headers...
			if (bno != null)
			{
                connectionSettings.j = bno.R(context);
			}

            if (proxyHost != null)
            {
                connectionSettings.m = proxyHost.R(context);
            }
            if (proxyPort != null)
            {
                connectionSettings.bma = AJn.s(proxyPort.R(context));
            }

            if (proxyUser != null)
            {
                connectionSettings.h = proxyUser.R(context);
            }
            if (proxyPassword != null)
            {
                connectionSettings.a = proxyPassword.R(context);
            }

            // http auth schemes...
			if (proxyAuthType != null)
			{
				string authType = this.proxyAuthType.R(context);
				if (AoJ.W(authType, "basic"))
				{
					connectionSettings.L = 0;
				}
				else if (AoJ.W(authType, "digest"))
				{
                    connectionSettings.L = 1;
				}
				else
				{
					throw new Aqo("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bnj);
				}
			}

			if (proxySslType != null)
			{
				string sslType = proxySslType.R(context);
				sslType = sslType.ToLower();
				if (sslType.StartsWith("auto"))
				{
					connectionSettings.s = 0;
				}
				else if (sslType.StartsWith("always"))
				{
					connectionSettings.s = 1;
				}
				else if (sslType.StartsWith("never"))
				{
					connectionSettings.s = 2;
				}
				else if (sslType.StartsWith("tunnel"))
				{
					connectionSettings.s = 3;
				}
				else
				{
					throw new Aqo("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bnj);
				}
			}
			context.b(connectionSettings);
			settingsPushed = true;


			if (this.bnd != null)
			{
				// get the page size and page number attributes if applicable...
				string page = bnd.R(context);
				if (AJn.LP(page))
				{
					// get the page number...
					bnq = AJn.s(page);
					// A page number of zero or less sets paging without a default size, leaving
					// bnr at -1 unless pagesize sets it below.
					if (bnq > 0)
					{
						// Enforce the page size to by default to 10...
						bnr = 10;
						if (O != null)
						{
							string pageSizeValue = O.R(context);
							int pageSize = AJn.s(pageSizeValue);
							if (pageSize > 0)
							{
								bnr = pageSize;
							}
						}
					}
					this.p = true;
				}
			}
			// A page size alone turns on paging starting at page 1; a size that does not parse or
			// is not positive falls back to 10.
			if (this.O != null)
			{
				// get the page size attribute if applicable...
				string page = (bnd == null) ? "1" : bnd.R(context);
				if (AJn.LP(page))
				{
					bnq = AJn.s(page);
				}
				else
				{
					bnq = 1;
				}
				string pageSizeValue = this.O.R(context);
				int pageSize = AJn.s(pageSizeValue);
				if (pageSize > 0)
				{
					bnr = pageSize;
				}
				else
				{
					bnr = 10;
				}
				this.p = true;
			}

			// get the formater
			if (n != null)
			{
				bnf = context.T(n.R(context));
			}

			// setup our error handler
			context.bb(this);

			f = true;

			// setup the out stream
			bnu = context.n();
			bnb = context.U(this.bnp);
			this.Y = context.o(bnb);
			// handle ignore prefix ...
			if (ignorePrefix != null)
			{
				// The ignore prefix is a comma-separated list; an empty list leaves Y unchanged.
				AHW prefixes = AJn.Q(ignorePrefix, ",");
				if (prefixes.v() > 0)
				{
					// set the ignore prefix
					Y.j(prefixes);
				}
			}
			Y.Lr();
			// add the magic root ref
			Y.Lq(bnh);

			// Handle meta data
			d = context.U(H);
			L = context.o(d);

			// handle the input from the passed in feed..
			if (v != null)
			{
				AHW inputNames = AJn.Q(v.R(context).ToLower(), (string)null);
				bng = new AqC("rsb:call input_reference");
				// Input items are merged last to first, so when names repeat, the attributes of
				// the item listed first win.
				for (int nameIndex = inputNames.v() - 1; nameIndex >= 0; nameIndex--)
				{
					AqC inputItem = context.k((string)inputNames.n(nameIndex));
					if (inputItem == null)
					{
						// A missing input item fails the call before anything is sent.
						throw new Aqo("rsb:call", "Item " + v.R(context) + " used as an input item does not exist.", bnj);
					}
					AHW attributeNames = inputItem.dd("*", true);
					for (int attributeIndex = 0; attributeIndex < attributeNames.v(); attributeIndex++)
					{
						string attributeName = (string)attributeNames.n(attributeIndex);
						AHW attributeValue = inputItem.dr(attributeName, true);
						bng.dL(attributeName, attributeValue);
					}
				}
			}

			// handle the output override..
			if (this.D != null)
			{
				string outputName;
				outputName = AJn.Lw(D.R(context));
				X = context.o(outputName);
				// The output item is linked under Y, and the output name is temporarily bound to
				// Y; the finally block in Ld binds it back to the item saved in X.
				Y.Lq(this.X);
				context.Q().C(outputName, Y);
			}
			// handle the meta override...
			if (bni != null)
			{
				string metaName;
				metaName = AJn.Lw(bni.R(context));
				bnk = context.o(metaName);
				L.Lq(bnk);
				context.Q().C(metaName, L);
			}
			if (bne != null || this.p)
			{
				bnv = new AHW();
				i = bne + "/" + bnn.R(context);
				// add URI... (this handles the with clause...)
				// extract it
				string query = AJn.j(context.i());
				if (!query.Equals(""))
				{
					// If the combined name already carries a query part, the extra query is joined
					// with '&' instead of a second '?'.
					int questionMark = i.IndexOf('?');
					i = i + ((questionMark != -1) ? "&" : "?") + query;
				}
				
				i = "rsbcache://local/mem/" + AJn.LF(i);
			}
			/*
			* handle input, input is passed to the include in parameter element.
			* */
			if (this.bng != null)
			{
				context.by(this.bng);
				this.bnt = true;
			}
			/*
			* handle output, optional output mechanism just before result is send to 
			* client at the end of rsb path lookup.
			* */
			if (this.Y != null)
			{
				context.bT(this.Y);
				this.K = true;
			}
			// initialize metadata tree...
			if (this.L != null)
			{
				context.br(this.L);
				y = true;
			}
			// Handle the block
			this.Y.Lq(context.i());
		}

		protected internal void b(Apq context)
		{
			
		}


		protected internal void U(Apq context)
		{
			ADH request = new ADH(AJn.C(bnj.cfh.Y), this.bnn.R(context));
			request.bpa = ADH.d;
			request.A = ADH.M;
			request.t = AJn.x(context, this.r.R(context));
			request.bpc = true;
			request.l(context);
			// Entry 0 of the cached result is skipped because it holds the meta descriptor written
			// by C.
			for (int index = 1; index < request.a(); index++)
			{
				Y.PZ(request.y(index), false);
				context.bc(Y);
				Y.LK("*");
			}
		}


		public void Lu(AGp node)
		{
			if (node.S is Aqt)
			{
				// add to the global error handling pool
				bnj.h(node);
				M.T(node.S);
			}
			else if (node.S is ADn)
			{
				// set this node as the 'finally' element, make sure only one is on a
				// rsb:call block
				bnj.h(node);
				this.B = (ADn)node.S;
			}
			else if (node.S is ADs)
			{
				// the optional else element ...
				bnj.h(node);
				a = (ADs)node.S;
			}
			else if (node.S is ApB)
			{
				// the output instruction
				bnj.h(node);
				Q = (ApB)node.S;
			}
			else if (node.S is ADG)
			{
				// Only one finally-type element is allowed per block; a second one fails at parse
				// time.
				if (this.bnc == null)
				{
					this.bnc = (ADG)node.S;
				}
				else
				{
					throw new Aqo("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.bnj);
				}
				bnj.h(node);
			}
		}


		protected internal void W(Apq context)
		{
			if (bne != null)
			{
				AJF feedName = AJn.Lb(bne);
				AqC feeds = context.o("_feeds");
				feeds.dB(feedName.L, this.i);
				context.N.C(this.i, bnv);
			}
		}



	}
	

	internal sealed class Aqt : AFC
	{
		private bool caught;
		private ADF code;
		private string codeValue;

		private AqC errorItem;
		private AqH error;
		private AGp node;

		private string errorItemName = null;
		public Aqt (AGp node)
		{
			this.node = node;
			this.caught = false;
		
			Aps.G(this.node.x());
			int index;
			AHG attributes;
			AGD attribute;
			string name, value;
			// A catch is accepted only directly under call, try, render or script.
			bool allowed = this.node.x().y().Equals("call") || this.node.x().y().Equals("try") || this.node.x().y().Equals("render") || this.node.x().y().Equals("script");
			if (!allowed)
			{
				throw new Aqo("rsb:catch", "rsb:catch is not allowed as a child of " + this.node.x().v() + ".", this.node);
			}
			index = 0;
			code = new ADF("*", this.node);
			attributes = this.node.cfb.m();
			while (attributes.LX())
			{
				attribute = (AGD)attributes.LM();
				name = attribute.j();
				value = attribute.n();
				if (name.Equals("code"))
				{
					code = new ADF(value, this.node);
				}
				else
				{
					throw new Aqo("rsb:catch", "Unknown attribute " + name + ".", this.node);
				}
				index++;
			}
		}


		public bool Q()
		{
			return (this.caught);
		}


		public void Ld(Apq context)
		{
			context.p();
			context.bq(this.node.cff);
			if (error == null)
			{
				return;
			}
			// A fixed code is evaluated once and reused; a dynamic code is evaluated on every
			// error.
			if (code.b() || this.codeValue == null)
			{
				codeValue = code.R(context);
			}
			if (!AJn.E(error.U(), codeValue))
			{
				return;
			}
			this.caught = true;
			string description = error.R();

			AqC current = context.i();
			// The error item is created once per handler and reused; its attributes are cleared in
			// the finally block after each run.
			if (errorItem == null || this.errorItemName == null)
			{
				this.errorItemName = context.U("_error");
				errorItem = context.o(errorItemName);
			}
			errorItem.dJ("_description", description);
			// compatibility ...
			errorItem.dJ("_message", description);
			errorItem.dJ("_code", error.U());
			errorItem.dJ("_details", error.j());
			errorItem.Lq(current);
			context.by(errorItem);
			AHW children;
			try
			{				
				children = this.node.o();
				AHG enumerator = children.m();
				while (enumerator.LX())
				{
					AGp child = (AGp)enumerator.LM();
					AFC processor = (AFC)child.S;
					if (processor != null)
					{
						processor.Ld(context);
					}
				}
			}
			finally
			{
				context.AA();
				// Clearing and unlinking the error item stops one error's details from leaking
				// into the next.
				errorItem.LK(null);
				errorItem.Lr();
			}
		}

		public void v(AqH error)
		{
			// caught is reset for each new error so a handler's result from an earlier error is
			// not reported again.
			caught = false;
			this.error = error;		
		}


	}
}
