/*
 * Runs an HTTP request, built on SVS. cZ loads the request settings (an SVt cached under
 * "OpSettings"), picks an output sink N that matches the format, and sets the URL, content headers
 * and authorization. It then builds a ct request with the post data and runs it with the request
 * type. The response body arrives through s, where the first bytes are captured in dfn and the
 * rest is decoded by pI into characters that Q passes to N. A Content-Type header, handled in J,
 * can switch the charset. Errors are stored in dfm during the request and raised by Fs afterwards.
 */
using System;
namespace rxo220u
{
	internal partial class SVW : SVS, cl, cd, Bh, Sn, SM, St
	{
		public ct dfl;
		public SB X;
		public SVJ N;
		private pI decoder;
		/// <summary>
		/// Holds the first error seen while the request runs. Once it is set, s ignores further
		/// body chunks.
		/// </summary>
		protected internal System.Exception dfm = null;
		protected internal Bk dfn = new Bk();
		/// <summary>
		/// The limit is checked before a chunk is added, so dfn can pass it by up to one chunk. For
		/// example, with 1000 bytes captured, a 500-byte chunk is still added, making 1500, and
		/// later chunks are not captured.
		/// </summary>
		private int maxCapturedBytes = 1024;
		public SVW()
		{
			InitDecoder();
		}
		public SVW(cef context)
		{
			dfj = context;
			N = Bs();
			InitDecoder();
		}
		/// <summary>
		/// A failure while reading settings from the input is stored in dfm instead of being
		/// thrown, and Fs raises it after the request.
		/// </summary>
		public override void cZ()
		{
			if (dfj.kX("OpSettings") != null)
			{
				X = (SVt)dfj.kX("OpSettings");
			}
			else
			{
				X = new SVt();
			}
			try
			{
				((SVt)X).n(dfj.JQ());
				dfj.av("OpSettings", X);
			}
			catch (System.Exception ex)
			{
				dfm = ex;
			}
			N = Bs();
			((SVt)X).m(N.p());
			K(((SVt)X).i(), X.iM());
			if (((SVt)X).p() && N != null)
			{
				N.JX(this);
			}
			// The decoder is rebuilt after N exists, so an SVA sink also receives the charset.
			InitDecoder();
			i(((SVt)X).K());
		}
		public virtual void K(string postData, string url)
		{
			this.JZ(url);
			FL(postData);
		}
		/// <summary>
		/// An Af of type SVW.PG is cleared and treated as success. In every case the finally block
		/// removes "OpSettings" from the context and calls dfl.j before Fs raises any remaining
		/// error.
		/// </summary>
		public virtual void i(string requestType)
		{
			try
			{
				try
				{
					dfl.G(requestType);
				}
				catch (Af ex)
				{
					dfm = ex;
					if (dfm is SVW.PG)
					{
						dfm = null;
					}
				}
			}
			finally
			{
				dfj.av("OpSettings", null);
				dfl.j();
			}
			Fs(dfm);
		}
		public string n(string url)
		{
			string result = G(url, "utf-8");
			return result;
		}
		/// <summary>
		/// An Af from the fetch is thrown at once through Fs, though dfl.j still runs in finally.
		/// After a fetch without errors, Fs(dfm) still checks the stored error and the sink state.
		/// </summary>
		public string G(string url, string charset)
		{
			string result = null;
			try
			{
				try
				{
					result = new Sc().G(dfl, url, charset);
				}
				catch (Af ex)
				{
					Fs(ex);
				}
			}
			finally
			{
				dfl.j();
			}
			Fs(dfm);
			return result;
		}
		public byte[] R(string url)
		{
			byte[] result = null;
			try
			{
				try
				{
					result = new Sc().A(dfl, url);
				}
				catch (Af ex)
				{
					Fs(ex);
				}
			}
			finally
			{
				dfl.j();
			}
			Fs(dfm);
			return result;
		}
		/// <summary>
		/// The steps run in order: settings from the input, the URL, dF(true), content headers by
		/// format, then authorization.
		/// </summary>
		public virtual void JZ(string url)
		{
			if (X == null)
			{
				X = new SVt();
			}
			X.d(dfj.JQ());
			X.lx(url);
			X.dF(true);
			BL();
			this.BW();
		}
		/// <summary>
		/// Each call builds a new ct from the current settings, with this object registered as its
		/// listener.
		/// </summary>
		public virtual void FL(string postData)
		{
			dfl = new ct(X);
			dfl.d((cl)this);
			dfl.f(postData);
		}
		public virtual void FL(byte[] postData)
		{
			dfl = new ct(X);
			dfl.d((cl)this);
			dfl.w(postData);
		}
		/// <summary>
		/// Called from the v callback, so an Af from closing the sink is stored in dfm and raised
		/// later by Fs.
		/// </summary>
		public virtual void m()
		{
			try
			{
				N.cg();
			}
			catch (Af ex)
			{
				dfm = ex;
			}
		}
		public virtual void BL()
		{
			SVI format = ((SVt)X).j();
			// Auto and all JSON formats set both headers to application/json. All XML formats use
			// application/xml, and any other format leaves both headers unchanged.
			bool b = format != SVI.Json && format != SVI.JsonPath && format != SVI.JsonRows && format != SVI.JsonDocument && format != SVI.JsonFlat && format != SVI.JsonRaw && format != SVI.Auto;
			if (!b)
			{
				X.dW("application/json");
				X.x("application/json");
			}
			else
			{
				b = format != SVI.Xml && format != SVI.XmlPath && format != SVI.XmlRows && format != SVI.XmlDocument && format != SVI.XmlFlat;
				if (!b)
				{
					X.dW("application/xml");
					X.x("application/xml");
				}
			}
		}
		public virtual SVJ Bs()
		{
			// SVJ.i builds the sink for the format in the settings. When useTransformSink is set,
			// this object is registered as its listener.
			SVJ sink = SVJ.i(((SVt)X).j(), dfj);
			if (((SVt)X).p())
			{
				sink.JX(this);
			}
			return sink;
		}
		/// <summary>
		/// An explicit error is rethrown as it is when it is a pp or an Af, and any other error is
		/// wrapped in an Af with code "ExecuteRequest". Without one, an exception reported by the
		/// sink's dfi is raised instead.
		/// </summary>
		public virtual void Fs(System.Exception error)
		{
			if (error != null)
			{
				if (error is pp)
				{
					throw (pp)error;
				}
				if (error is Af)
				{
					throw (Af)error;
				}
				throw new Af("ExecuteRequest", pO.Fh(error));
			}
			if (N.dfi != null)
			{
				System.Exception inner = N.dfi.n();
				if (inner != null)
				{
					throw new Af("ExecuteRequest", pO.Fh(inner));
				}
			}
			else
			{
				// When dfi is null and N.h is 0 or 1, a cu is built from the response and the
				// captured bytes. Fs throws if its h() text is not empty. With any other value of
				// N.h, for example 2, this check is skipped.
				bool d = N.h != 0 && !(N.h == 1);
				if (!d)
				{
					cu response = new cu(dfl.h(), X);
					response.S(true);
					response.m(dfn.w());
					d = pO.YF(dfj.kc(""));
					if (!d)
					{
						dfn.m();
					}
					d = pO.YF(response.h());
					if (!d)
					{
						throw new Af("500", response.h());
					}
				}
			}
		}
		public virtual void BW()
		{
			// "token" is used when it is not empty, and "authtoken" otherwise.
			string token = dfj.kc("token");
			string user;
			string password;
			bool isBasic;
			bool g = !pO.YF(token);
			if (!g)
			{
				token = dfj.kc("authtoken");
			}
			user = dfj.kc("user");
			password = dfj.kc("password");
			isBasic = pO.QN(dfj.kc(""), "basic");
			g = pO.YF(token);
			// A token always wins and produces a Bearer header.
			if (!g)
			{
				X.dI("Bearer " + token);
			}
			else
			{
				// A Basic header, the pO.FW result of "user:password", is built only when the
				// value compared with "basic" matches and at least one of user or password is not
				// null.
				g = !isBasic || user == null && password == null;
				if (!g)
				{
					X.dI("Basic " + pO.FW(user + ":" + password));
				}
				else
				{
					// With no header set, the request goes on only if the same value matches
					// "none". Otherwise a basic mode with no credentials throws the credentials
					// message, and any other mode throws the OAuth token message.
					g = pO.QN(dfj.kc(""), "none");
					if (!g)
					{
						g = !isBasic;
						if (!g)
						{
							throw SVB.j("500", "Username and Password must be specified.");
						}
						throw SVB.j("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
					}
				}
			}
		}
		public int f()
		{
			int a = maxCapturedBytes;
			return a;
		}
		public string q()
		{
			string a = dfn.E();
			return a;
		}
		private void InitDecoder()
		{
			// Defaults to utf-8. A non-empty "charset" option replaces it, and an Af raised while
			// reading that option is ignored.
			string charset = "utf-8";
			if (dfj != null)
			{
				try
				{
					string configured = dfj.kc("charset");
					if (!pO.YF(configured))
					{
						charset = configured;
					}
				}
				catch (Af)
				{
				}
			}
			decoder = new pI(charset, (Bh)this);
			// An SVA sink is told the charset too, so its buffered copy is encoded the same way as
			// the decoded text.
			if (N is SVA)
			{
				((SVA)N).K(charset);
			}
		}
		public virtual void u(int a, string b)
		{
		}
		public virtual void e(string a, int b, string c)
		{
		}
		public virtual void k(int a, string b)
		{
		}
		public virtual void v(int state)
		{
			// State 1 closes the sink through m.
			if (state == 1)
			{
				m();
			}
		}
		public virtual void M(int a, string b)
		{
		}
		public virtual void J(string name, string value)
		{
			string charset;
			Xl connection;
			Ou logger;
			// Only a Content-Type header is acted on, and its value is always passed to the sink
			// through N.JQ.
			bool x = !pO.QN(name, "Content-Type");
			if (!x)
			{
				N.JQ(value);
				x = !value.ToLower().Contains("charset");
				if (!x)
				{
					// The position is the lowercase index of "charset" plus 8, the length of
					// "charset=". For "text/html; charset=UTF-8; x" that index is 11, so reading
					// starts at 19. Any text from a following ";" on is cut off, which leaves
					// "UTF-8".
					charset = cuZ.l(value, value.ToLower().IndexOf("charset") + 8);
					x = !charset.Contains(";");
					if (!x)
					{
						charset = cuZ.m(charset, 0, charset.IndexOf(";"));
					}
					// The name windows-31j is replaced with shift_jis before pO.jU processes it.
					x = !pO.QN(charset, "windows-31j");
					if (!x)
					{
						charset = "shift_jis";
					}
					charset = pO.jU(charset);
					try
					{
						decoder = new pI(charset, (Bh)this);
						if (N is SVA)
						{
							((SVA)N).K(charset);
						}
					}
					catch (System.Exception ex)
					{
						// If the decoder cannot be built for the header's charset, the failure is
						// logged through the connection's logger when that logger can be reached.
						// The decoder then falls back to the configured or default charset.
						try
						{
							connection = (Xl)dfj.kX("connection");
							logger = connection.IH();
							logger.Wr(3, "300", ex);
						}
						catch (Af)
						{
						}
						InitDecoder();
					}
				}
			}
		}
		public virtual void o(int a, string b, string c)
		{
		}
		public virtual void F(string a, bool[] b)
		{
		}
		public virtual void W(string a, string b, string c, string d, string g, bool t)
		{
		}
		public virtual void s(byte[] a, string b, string c, string d, bool[] g)
		{
		}
		public virtual void u(string a)
		{
		}
		public virtual void k(int a)
		{
			dfn.m();
		}
		public virtual void r(string a, int b, string c)
		{
		}
		public virtual void s(int kind, long offset, int length, byte[] data)
		{
			// Only chunks of kind 1 are processed, and only while no error is stored. An exception
			// from capturing or decoding becomes dfm and stops later chunks.
			if (kind == 1 && dfm == null)
			{
				try
				{
					if (dfn.x() < maxCapturedBytes)
					{
						dfn.n(data);
					}
					decoder.Y(data, 0, data.Length);
				}
				catch (System.Exception ex)
				{
					dfm = ex;
				}
			}
		}
		/// <summary>
		/// Receives decoded characters from the decoder and writes them to the output sink.
		/// </summary>
		public virtual void Q(char[] chars, int offset, int count)
		{
			N.Iu(chars, offset, count);
		}
		public virtual void sL(cef context)
		{
			yJ(context.Jg());
		}
		public virtual void ss(JQl<cOA> a)
		{
		}
	}
}
