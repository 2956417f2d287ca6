/*
 * Keeps open XML readers and writers in one static table keyed by numeric string handles, and
 * builds operations on top of them. Objects are opened per mode and registered, looked up by
 * handle or opened straight from a "uri" input, and removed again on close, with writers finished
 * first. VuM forwards each writer call to a WCk and turns its WXX errors into OhT. VuN loads a uri
 * or literal text into a parser sink; sink errors are held in O and rethrown in its finally block.
 * Vur picks a text encoding, Vuk records response headers and cookies, VuP aborts its owner after
 * 4096 characters, and VuC maps XPaths to outputs once per repeat path.
 */
using System;
using System.IO;
using MelmeTro;

namespace dwo240f
{
	class VuE
	{
		/// <summary>
		/// Changed only inside NewHandle under handleLock; each handle is the decimal text of its
		/// new value, so the first is "1".
		/// </summary>
		private static int counter = 0;
		private static JAC handles = new JAC();
		private static object handleLock = new object();

		/// <summary>
		/// Open runs before the lock, so a failing open registers nothing; the new handle is made
		/// and stored inside one lock so no other thread can claim it in between. Arguments go to
		/// Open as mode c and uri d.
		/// </summary>
		public static string l(int c, string d, string e, MelmeTro.RSBContext f)
		{
			object target = Open(f, c, d);
			lock (handleLock)
			{
				// NewHandle takes handleLock again; C# monitors are reentrant, so the nested lock
				// on the same thread does not block.
				string handle = NewHandle();
				handles.j(handle, target);
				return handle;
			}
		}

		/// <summary>
		/// Null or unregistered handles throw EM. A Vuu has p called before it is removed; any
		/// other object is removed without a call.
		/// </summary>
		public static void Q(string c)
		{
			if (c != null && handles.ContainsKey(c))
			{
				object target = handles.S(c);
				if (target is Vuu)
				{
					Vuu writer = (Vuu)target;
					// If p throws, removal below is skipped and the handle stays registered.
					writer.p();
				}
				lock (handleLock)
				{
					handles.Remove(c);
					return;
				}
			}
			throw new EM("The handle '" + c + "' is invalid.");
		}

		/// <summary>
		/// A nonempty handle must name a registered VuV, or EM reports a mode mismatch. An empty
		/// handle opens a new object from the "uri" input in mode 1; that object is returned but
		/// never registered, so nothing in the table will close it.
		/// </summary>
		public static VuV b(MelmeTro.RSBContext c, string d)
		{
			VuV result;
			if (!LA.Gh(d))
			{
				object target = Lookup(d);
				if (target is VuV)
				{
					result = (VuV)target;
				}
				else
				{
					throw new EM("The mode is not matched. The handle is not a valid IXPathHandler handle.");
				}
			}
			else
			{
				result = (VuV)OpenFromUri(c, 1);
			}
			return result;
		}

		/// <summary>
		/// Same rules as b, for writers opened in mode 2; a writer opened here is not registered
		/// either.
		/// </summary>
		public static Vuu K(MelmeTro.RSBContext c, string d)
		{
			Vuu result;
			if (!LA.Gh(d))
			{
				object target = Lookup(d);
				if (target is Vuu)
				{
					result = (Vuu)target;
				}
				else
				{
					throw new EM("The mode is not matched. The handle is not a valid MyXMLWriter handle.");
				}
			}
			else
			{
				result = (Vuu)OpenFromUri(c, 2);
			}
			return result;
		}

		/// <summary>
		/// An empty "uri" throws EM asking for a handle or uri. RSBException passes through
		/// unchanged; any other failure while opening is wrapped in EM with LA.hx's text.
		/// </summary>
		private static object OpenFromUri(MelmeTro.RSBContext c, int d)
		{
			string uri = c.GetInput("uri");
			object result;
			if (!LA.Gh(uri))
			{
				try
				{
					result = Open(c, d, uri);
					return result;
				}
				catch (MelmeTro.RSBException)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					throw new EM("Opening the XML file failed. " + LA.hx(ex));
				}
			}
			throw new EM("The attribute handle or uri is required by the current operation.");
		}

		/// <summary>
		/// Modes 1 and 2 first call G on the context's connection with hD.W and an operation name,
		/// then create the object; mode 3 skips the connection. "preservewhitespace" defaults to
		/// false. Any other mode throws EM.
		/// </summary>
		private static object Open(MelmeTro.RSBContext c, int d, string e)
		{
			bool preserveWhitespace = LA.LH(c.GetInput("preservewhitespace"), false);
			fk connection;
			if (d == 1)
			{
				connection = (fk)c.GetObject("connection");
				connection.G(hD.W, "XmlRead");
				VuW reader = new VuW(e, preserveWhitespace);
				reader.Io(e);
				reader.a();
				return reader;
			}
			if (d == 2)
			{
				connection = (fk)c.GetObject("connection");
				connection.G(hD.W, "XmlWrite");
				Vuu writer = new Vuu();
				// The writer gets the stream that LA.o opens for the uri.
				writer.l(LA.o(c, e, true));
				return writer;
			}
			if (d == 3)
			{
				VuW textReader = new VuW(e, preserveWhitespace);
				textReader.ID(e);
				textReader.a();
				return textReader;
			}
			throw new EM("Unknown open mode");
		}

		/// <summary>
		/// Increments until the text is not in the table. Past int.MaxValue the counter wraps to
		/// negative values, C#'s default unchecked behaviour, and the loop skips any still in use.
		/// </summary>
		private static string NewHandle()
		{
			lock (handleLock)
			{
				string handle;
				do
				{
					handle = string.Concat(++counter);
				}
				while (handle == null || handles.ContainsKey(handle));
				return handle;
			}
		}

		/// <summary>
		/// Both the check and the read happen under the lock, so the entry cannot be removed
		/// between them.
		/// </summary>
		private static object Lookup(string c)
		{
			lock (handleLock)
			{
                if (c == null || !handles.ContainsKey(c))
                {
                    throw new EM("The handle '" + c + "' is invalid.");
                }
                return handles.S(c);
			}
		}

		/// <summary>
		/// Rejects a null reader or an empty XPath before VNA.y evaluates it.
		/// </summary>
		public static string l(VuV c, string d)
		{
			if (c == null)
			{
				throw new EM("Reader must be set");
			}
			if (LA.Gh(d))
			{
				throw new EM("Invalid XPath.");
			}
			return VNA.y(c, d);
		}

		/// <summary>
		/// Mode d picks the call. Modes 1–3 pair names e with values f and namespaces g by index;
		/// missing entries in f or g read as null. Mode 1 calls n when the value is null and x
		/// otherwise, and mode 3 calls c only for non-null values. Mode 2 calls a() once per name,
		/// or once if e is empty: three names give three calls, none gives one. Modes 4–7 loop over
		/// e's count but pass only f's entries. Any other mode does nothing.
		/// </summary>
		public static void b(Vuu c, int d, JAM<string> e, JAM<string> f, JAM<string> g)
		{
			if (c == null)
			{
				throw new EM("Writer must be set");
			}
			if (e == null || f == null || g == null)
			{
				throw new EM("names, values and namespaces should not be null");
			}
			if (d == 1 || d == 3 || d == 2)
			{
				for (int i = 0; i < e.TA(); i++)
				{
					string prefix = e.Pk(i);
					string text = (i < f.TA()) ? f.Pk(i) : null;
					string namespaceURI = (i < g.TA()) ? g.Pk(i) : null;
					if (d == 1)
					{
						if (text == null)
						{
							c.n(prefix, namespaceURI);
						}
						else
						{
							c.x(prefix, namespaceURI, text);
						}
					}
					else if (d == 3 && text != null)
					{
						c.c(prefix, namespaceURI, text);
					}
					else if (d == 2)
					{
						c.a();
					}
				}
				if (d == 2 && e.TA() <= 0)
				{
					c.a();
				}
				return;
			}
			for (int j = 0; j < e.TA(); j++)
			{
				// f is indexed up to e's count, so here f needs at least as many entries as e.
				string text = f.Pk(j);
				if (d == 4)
				{
					c.m(text);
				}
				else if (d == 5)
				{
					c.G(text);
				}
				else if (d == 6)
				{
					c.v(text);
				}
				else if (d == 7)
				{
					c.a(text);
				}
			}
		}
    }
	
	class VuM : VuL, System.IDisposable
	{
		/// <summary>
		/// Stays null if WCk setup threw WXX, and is set to null again by Dispose.
		/// </summary>
		private WCk writer = null;

		private AVZ listener = null;

		public VuM() : this((AVZ)null)
		{
		}

		public VuM(AVZ b) : this(b, (object)null)
		{
		}

		/// <summary>
		/// The writer gets this object as its first argument and d, or this object when d is null,
		/// as its second. It is then given the strings "\r\n", "\t" and "".
		/// </summary>
		public VuM(AVZ b, object d)
		{
			this.listener = b;
			try
			{
				this.writer = new WCk(this, d == null ? this : d);
				this.writer.H("\r\n");
				this.writer.a("\t");
				this.writer.K("");
			}
			catch (WXX)
			{
			}
		}

		/// <summary>
		/// Clearing the field makes a second Dispose call do nothing.
		/// </summary>
		public void Dispose()
		{
			bool b = this.writer != null;
			if (b)
			{
				this.writer.Dispose();
				this.writer = null;
			}
		}

		/// <summary>
		/// This and each method below make one WCk call and rethrow its WXX wrapped in OhT, so
		/// callers see OhT only.
		/// </summary>
		public void p()
		{
			try
			{
				this.writer.l();
			}
			catch (WXX b)
			{
				throw new OhT(b);
			}
		}

		public string t(string b)
		{
			try
			{
				return this.writer.Ir(b);
			}
			catch (WXX d)
			{
				throw new OhT(d);
			}
		}

		public void a()
		{
			try
			{
				this.writer.Q();
			}
			catch (WXX b)
			{
				throw new OhT(b);
			}
		}

		public void l(System.IO.Stream b)
		{
			try
			{
				// The stream is cast to WAI; a stream of another type raises InvalidCastException,
				// which the WXX handler does not catch.
				this.writer.m((WAI)b);
			}
			catch (WXX d)
			{
				throw new OhT(d);
			}
		}

		public void n(string b, string d)
		{
			try
			{
				this.writer.x(b, d);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public void c(string b, string d, string e)
		{
			try
			{
				this.writer.t(b, d, e);
			}
			catch (WXX f)
			{
				throw new OhT(f);
			}
		}

		public void G(string b)
		{
			try
			{
				this.writer.o(b);
			}
			catch (WXX d)
			{
				throw new OhT(d);
			}
		}

		public void v(string b)
		{
			try
			{
				this.writer.U(b);
			}
			catch (WXX d)
			{
				throw new OhT(d);
			}
		}

		public void x(string b, string d, string e)
		{
			try
			{
				this.writer.e(b, d, e);
			}
			catch (WXX f)
			{
				throw new OhT(f);
			}
		}

		public void a(string b)
		{
			try
			{
				this.writer.j(b);
			}
			catch (WXX d)
			{
				throw new OhT(d);
			}
		}

		public void m(string b)
		{
			try
			{
				this.writer.R(b);
			}
			catch (WXX d)
			{
				throw new OhT(d);
			}
		}

		/// <summary>
		/// Passes the code and text to the listener when one was supplied; with none they are
		/// dropped.
		/// </summary>
		public virtual void q(int b, string d)
		{
			bool e = this.listener != null;
			if (e)
			{
				this.listener.A(b, d);
			}
		}
    }
	
	/// <summary>
	/// Its constructor chains to VuM's, so it has no listener and is its own second WCk argument.
	/// </summary>
	class Vuu : VuM
	{
		public Vuu()
		{
		}
	}
	
	/// <summary>
	/// Close operation: an empty "handle" input raises RSBException; otherwise the handle goes to
	/// VBs.ID.
	/// </summary>
	class VuB : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string a = "";
			return a;
		}

		public void Exec(MelmeTro.RSBContext a)
		{
			string output = a.GetInput("handle");
			if (LA.Gh(output))
			{
				throw new MelmeTro.RSBException("Close", "Handle required by Close operation");
			}
			VBs.ID(output);
		}       
	}
	
	class VuN
	{
		/// <summary>
		/// When set, the text-receiving sink: Q passes it text, and n checks result codes on it and
		/// finishes it with gA.
		/// </summary>
		protected internal OT dud = null;

		protected internal VgD u = null;

		internal Vuk duc = null;

		/// <summary>
		/// Second sink. It is used by Lf only when dud is null, but Q and n drive both sinks when
		/// both are set.
		/// </summary>
		protected internal OX i = null;

		/// <summary>
		/// Error held back from Q or n; Lf's finally throws it unless another exception is already
		/// leaving.
		/// </summary>
		protected internal MelmeTro.RSBException O = null;

		/// <summary>
		/// Set by a(). While it is true, the exception raised by the stopped read is swallowed in
		/// Lf.
		/// </summary>
		private bool aborted = false;

		/// <summary>
		/// When true, n runs after loading. When false, the sink is wrapped in OV before being
		/// attached to the request.
		/// </summary>
		protected internal bool X = true;

		/// <summary>
		/// When false, local sources (type 13) are read and decoded here, and sources that reach
		/// CheckEncoding make it throw.
		/// </summary>
		protected internal bool T = true;

		/// <summary>
		/// Makes the finishing gA or c call happen once per load; Lf resets it.
		/// </summary>
		protected internal bool P = false;

		/// <summary>
		/// Decoding mode. "BASE64", "HTML" and "XML" each apply one LA transform; any other value
		/// leaves text unchanged.
		/// </summary>
		protected internal string d = "NONE";

		private WJ resultChecker = null;

		/// <summary>
		/// c is the uri. With neither uri nor text, EM is thrown; the uri wins when both are given.
		/// </summary>
		protected internal void Lf(MelmeTro.RSBContext b, string c)
		{
			kE connection = (kE)b.GetObject("connection");
			this.aborted = false;
			string fileLocation = b.GetInput("filelocation");
			string text = b.GetInput("text");
			bool ignoreContentType = LA.LS(b.GetInput("ignorecontenttype"), false);
			bool skipParsing = !LA.LS(b.GetInput("parsedata"), true);
			this.P = false;
			if (LA.Gh(c) && LA.Gh(text))
			{
				throw new EM("The uri or text attribute must be specified.");
			}
			if (!LA.Gh(c))
			{
				bool rethrown = false;
				try
				{
					VVg sourceType = VVq.K(c, connection);
					// Type 0 means the uri did not resolve.
					if (sourceType == (VVg)0)
					{
						throw new EM("Could not resolve URI " + c + ", check that a file exists there");
					}
					if (sourceType == (VVg)13)
					{
						c = LA.LL(fileLocation, LA.G(c));
						if (!this.T)
						{
							byte[] data = LA.S(b, c);
							bool[] bomFound = new bool[1];
							int[] offset = new int[1];
							string encoding = Vur.i(data, "utf-8", bomFound, offset);
							// The offset is only used when a BOM was found; without one, decoding
							// starts at byte 0.
							if (!bomFound[0])
							{
								offset[0] = 0;
							}
							string content = LA.F(data, offset[0], data.Length - offset[0], encoding);
							if (this.d.Equals("BASE64"))
							{
								content = LA.sp(content);
							}
							else if (this.d.Equals("HTML"))
							{
								content = LA.sj(content);
							}
							else if (this.d.Equals("XML"))
							{
								content = LA.Gd(content);
							}
							this.Q(content);
							if (this.X)
							{
								this.n();
							}
							return;
						}
					}
					// The request item copies the input item's attributes and sets URI to the
					// resolved value.
					MelmeTro.RSBItem rSBItem = b.CreateItem();
					LA.bP(b.GetInputItem(), rSBItem, false);
					rSBItem.SetAttr("URI", c);
					IO.a(rSBItem, connection);
					VVI.x(b, rSBItem, connection);
					VVO request = new VVO(b, rSBItem);
					if (this.dud != null)
					{
						// WJ reads result paths under other attribute names, so the configured
						// ones are copied across first.
						rSBItem.AppendAttr("errorcodepath", rSBItem.GetAttr("resultcodexpath"));
						rSBItem.AppendAttr("successcodepath", rSBItem.GetAttr("resultsuccesscode"));
						rSBItem.AppendAttr("errormessagepath", rSBItem.GetAttr("errormsgxpath"));
						this.resultChecker = new WJ(rSBItem);
						if (this.X)
						{
							request.R(this.dud);
						}
						else
						{
							request.R(new OV(this.dud));
						}
					}
					else if (this.i != null)
					{
						if (this.X)
						{
							request.R(this.i);
						}
						else
						{
							request.R(new OV(this.i));
						}
					}
					else if (skipParsing)
					{
						request.R(new VuP(this));
					}
					// ac is false only for types 11 and 12. Those get a Vuk that records headers
					// and can pass Content-Type to dud. Type 13 uses Vur, and every other type
					// passes through CheckEncoding.
					bool ac;
					if (sourceType != (VVg)11)
					{
						ac = (sourceType != (VVg)12);
					}
					else
					{
						ac = false;
					}
					if (!ac)
					{
						this.duc = new Vuk(request, this.dud);
						this.duc.j(ignoreContentType);
						this.u = VVW.w().U(request, this.duc);
					}
					else if (sourceType == (VVg)13)
					{
						this.u = VVW.w().U(request, new Vur(request));
					}
					else
					{
						VuN.CheckEncoding(true, this.T);
						this.u = VVW.w().n(request);
					}
					VVD p = new VVD(request.H(), request.t());
					this.u.Tr(p);
					if (this.X)
					{
						this.n();
					}
				}
				catch (System.Exception ex)
				{
					// An exception after a() counts as the expected result of stopping. Otherwise
					// RSBException is rethrown as is and anything else is wrapped in EM; rethrown
					// then stops the finally block from replacing it with O.
					rethrown = true;
					if (this.aborted)
					{
						rethrown = false;
					}
					else
					{
						if (ex is MelmeTro.RSBException)
						{
							throw;
						}
						throw new EM(ex);
					}
				}
				finally
				{
					// Also runs for the return on the local-file path, so an error held in O is
					// thrown there too.
					this.ReleaseReader();
					if (!rethrown && this.O != null)
					{
						throw this.O;
					}
				}
				return;
			}
			if (this.d.Equals("BASE64"))
			{
				text = LA.sp(text);
			}
			else if (this.d.Equals("HTML"))
			{
				text = LA.sj(text);
			}
			else if (this.d.Equals("XML"))
			{
				text = LA.Gd(text);
			}
			this.Q(text);
			if (this.X)
			{
				this.n();
			}
		}

		/// <summary>
		/// Throws only when b is true and c is false.
		/// </summary>
		private static void CheckEncoding(bool b, bool c)
		{
			bool flag = !b;
			if (!flag)
			{
				bool flag2 = !c;
				if (flag2)
				{
					throw new EM("Cloud sources that do not use UTF-8 encoding are not supported at this time.");
				}
			}
		}

		private void ReleaseReader()
		{
			bool flag = this.u != null;
			if (flag)
			{
				this.u.Ag();
			}
		}

		/// <summary>
		/// Runs at most once per load. aborted is set before the read is stopped so that Lf
		/// swallows the resulting failure. n finishes the sinks with what was received. All
		/// exceptions are ignored.
		/// </summary>
		public void a()
		{
			bool flag = this.aborted;
			if (!flag)
			{
				try
				{
					this.aborted = true;
					this.n();
					flag = (this.u != null);
					if (flag)
					{
						this.u.IV();
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Text goes to every sink that is set. An RSBException is held in O instead of thrown.
		/// </summary>
		public void Q(string b)
		{
			try
			{
				bool flag = this.dud != null;
				if (flag)
				{
					this.dud.n(b);
				}
				flag = (this.i != null);
				if (flag)
				{
					this.i.j(b);
				}
			}
			catch (MelmeTro.RSBException ex)
			{
				this.O = ex;
			}
		}

		/// <summary>
		/// Result checks run only when dud is set and no error is held. A WJ checker's exception
		/// wins. Without one, a VBJ sink fails when its "resultcodexpath" value differs from
		/// "resultsuccesscode" per LA.NL, or, with no result code, when o("") is nonempty. Every
		/// throw in here is caught below and held in O.
		/// </summary>
		public void n()
		{
			try
			{
				bool flag = this.dud != null;
				if (flag)
				{
					bool flag2 = this.O == null;
					if (flag2)
					{
						flag2 = (this.resultChecker != null);
						if (flag2)
						{
							MelmeTro.RSBException ex = this.resultChecker.Q();
							flag2 = (ex != null);
							if (flag2)
							{
								throw ex;
							}
						}
						else
						{
							flag2 = (this.dud is VBJ);
							if (flag2)
							{
								flag2 = !LA.Gh(((VBJ)this.dud).o("resultcodexpath"));
								if (flag2)
								{
									flag2 = !LA.NL(((VBJ)this.dud).o("resultcodexpath"), ((VBJ)this.dud).o("resultsuccesscode"));
									if (flag2)
									{
										throw new MelmeTro.RSBException("JSONGetOps", ((VBJ)this.dud).o(""));
									}
								}
								else
								{
									flag2 = !LA.Gh(((VBJ)this.dud).o(""));
									if (flag2)
									{
										throw new MelmeTro.RSBException("JSONGetOps", ((VBJ)this.dud).o(""));
									}
								}
							}
						}
					}
					flag2 = !this.P;
					if (flag2)
					{
						this.dud.gA();
						this.P = true;
					}
				}
				// P is shared by both sinks, so after dud is finished, i.c is skipped.
				flag = !(this.i == null || this.P);
				if (flag)
				{
					this.i.c();
					this.P = true;
				}
			}
			catch (MelmeTro.RSBException ex)
			{
				this.O = ex;
			}
			catch (System.Exception ex2)
			{
				this.O = new EM(ex2);
			}
		}
    }
	
	sealed class Vur : VVV
	{
		public Vur(VVO a) : base(a)
		{
		}

		/// <summary>
		/// e and f come back from LA.bj. A found BOM decides the encoding. Otherwise the XML
		/// declaration decides, and b is used when the declaration check fails.
		/// </summary>
		public static string i(byte[] a, string b, bool[] e, int[] f)
		{
			string text = LA.bj(a, e, f);
			bool flag = e[0];
			string result;
			if (flag)
			{
				result = text;
			}
			else
			{
				try
				{
					result = Vur.DetectDeclaredEncoding(a, b);
				}
				catch (MelmeTro.RSBException)
				{
					result = b;
				}
			}
			return result;
		}

		/// <summary>
		/// Only the first 100 bytes, read as UTF-8, are examined, and text must begin exactly
		/// "&lt;?xml". For "&lt;?xml encoding='x'?&gt;": encodingIndex 6, quote at 15, valueStart
		/// 16, valueEnd 17, declarationEnd 18, so 16 and 17 go to JqD.Q. An index past the end is
		/// caught and rethrown as RSBException, which makes i fall back to b.
		/// </summary>
		private static string DetectDeclaredEncoding(byte[] a, string b)
		{
			try
			{
				string result = b;
				int length = System.Math.Min(a.Length, 100);
				string text = LA.F(a, 0, length, "utf-8");
				bool flag = text.StartsWith("<?xml");
				if (flag)
				{
					int encodingIndex = text.IndexOf("encoding=");
					int declarationEnd = text.IndexOf("?>");
					flag = (encodingIndex < declarationEnd);
					if (flag)
					{
						int valueStart = encodingIndex + 10;
						char quote = text[encodingIndex + 9];
						int valueEnd = text.IndexOf(quote, valueStart);
						flag = ((quote == '\'' || quote == '"') && valueEnd != -1 && valueEnd < declarationEnd);
						if (flag)
						{
							result = JqD.Q(text, valueStart, valueEnd);
						}
					}
				}
				return result;
			}
			catch (System.Exception ex)
			{
				throw new MelmeTro.RSBException("getXMLData", ex.Message, ex);
			}
		}
		
		protected internal override string DZ(byte[] a, string b, bool[] e, int[] f)
		{
			string text = Vur.i(a, b, e, f);
			return text;
		}
	}
	
	sealed class Vuk : VVV
	{
		private readonly OT parser;
	
		private bool ignoreContentType = false;
	
		private readonly DPL<string, string> cookies = new DPL<string, string>();
	
		private readonly DPL<string, string> headers = new DPL<string, string>();
	
		public Vuk(VVO a, OT b) : base(a)
		{
			this.parser = b;
		}
		
		public void j(bool a)
		{
			this.ignoreContentType = a;
		}
		
		/// <summary>
		/// Header names are lowercased, and repeated headers are joined with commas: "Accept: a"
		/// then "accept: b" store "a,b". Set-Cookie is not stored here. Content-Type goes to the
		/// parser unless there is none or ignoreContentType is set.
		/// </summary>
		public override void gJ(string a, string b)
		{
			base.gJ(a, b);
			bool e = LA.NL(a, "Set-Cookie");
			if (!e)
			{
				e = this.headers.ContainsKey(a.ToLower());
				if (e)
				{
					b = this.headers.S(a.ToLower()) + "," + b;
				}
				this.headers.e(a.ToLower(), b);
			}
			e = (this.parser != null && !this.ignoreContentType && LA.NL(a, "Content-Type"));
			if (e)
			{
				this.parser.Q(b);
			}
		}
		
		public override void D(string a, string b, string e, string f, string m, bool o)
		{
			base.D(a, b, e, f, m, o);
			this.cookies.e(a, b);
		}
		
		/// <summary>
		/// Returns the field itself, so later callbacks still show up in it.
		/// </summary>
		public DPL<string, string> c()
		{
			DPL<string, string> result = this.cookies;
			return result;
		}
		
		public DPL<string, string> H()
		{
			DPL<string, string> result = this.headers;
			return result;
		}
	}
	
	/// <summary>
	/// Stops a load early by character count and keeps no content.
	/// </summary>
	sealed class VuP : WM
	{
		private VuN owner = null;

		private bool stopped = false;

		private int remaining = 4096;

		internal VuP(VuN a)
		{
			this.owner = a;
		}

		/// <summary>
		/// Chunks of 3000 and 1500 characters leave -404, so the second triggers the abort. Later
		/// chunks call owner.a() again, which returns at once because aborted is set.
		/// </summary>
		public void Ds(char[] a)
		{
			bool flag = this.stopped;
			if (!flag)
			{
				this.remaining -= a.Length;
				flag = (this.remaining <= 0);
				if (flag)
				{
					this.owner.a();
				}
			}
		}

		public void gD(char[] a, int b, int c)
		{
			bool flag = this.stopped;
			if (!flag)
			{
				this.remaining -= c;
				flag = (this.remaining <= 0);
				if (flag)
				{
					this.owner.a();
				}
			}
		}

		/// <summary>
		/// Restores the full 4096 budget.
		/// </summary>
		public void gD()
		{
			this.stopped = false;
			this.remaining = 4096;
		}

		public void gJ()
		{
		}
	}
	
	class VuC : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string a = "";
			return a;
		}
	
		/// <summary>
		/// DOMGet: "map:*" inputs give column-to-XPath pairs, and at least one is required. Each
		/// repeat element expands through VBs.Lh to base paths; an empty one, or none at all, means
		/// the document root.
		/// </summary>
		public void Exec(MelmeTro.RSBContext a)
		{
			VuV reader = VBs.Lf(a, a.GetInput("handle"));
			JAC map = LA.TN(a.GetInputItem(), "map:*");
			if (map.Q() == 0)
			{
				throw new MelmeTro.RSBException("DOMGet", "At least one entry for map:* required by DOMGet operation");
			}
			JAM<string> repeatPaths = new JAM<string>();
			if (a.GetInputCount("repeatelement") > 0)
			{
				for (int i = 0; i < a.GetInputCount("repeatelement"); i++)
				{
					string nodeIdentifier = LA.LU(a.GetInput("repeatelement", i), "");
					if (LA.Gh(nodeIdentifier))
					{
						repeatPaths.Add("");
					}
					else
					{
						repeatPaths.PN(VBs.Lh(reader, nodeIdentifier));
					}
				}
			}
			else
			{
				repeatPaths.Add("");
			}
			// In ITEM mode (the default), each base path pushes one item and null values are
			// skipped. Otherwise each column is set at index j with null as "", and one item is
			// pushed at the end. For paths "a/" and "b/" with column col to "x": ITEM mode pushes
			// two items, and the other mode sets col[0] and col[1] and pushes once.
			bool itemMode = LA.NL(LA.LU(a.GetInput("repeatmode"), "ITEM"), "ITEM");
			for (int j = 0; j < repeatPaths.TA(); j++)
			{
				string basePath = repeatPaths.Pk(j);
				if (!LA.Gh(basePath) && !basePath.EndsWith("/"))
				{
					basePath += "/";
				}
				JAN keys = map.H();
				while (keys.Tq())
				{
					string column = (string)keys.TA();
					string xPath = (string)map.S(column);
					string value = VBs.LX(reader, basePath + xPath);
					if (itemMode)
					{
						if (value != null)
						{
							a.SetOutput(column, value);
						}
					}
					else
					{
						a.SetOutput(column, (value == null) ? "" : value, j);
					}
				}
				if (itemMode)
				{
					a.PushItem();
				}
			}
			if (!itemMode)
			{
				a.PushItem();
			}
		}        
    }
}
