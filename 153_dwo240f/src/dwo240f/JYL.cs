/*
 * Runs a request-based operation. fr builds JYY settings from the input item, picks a JYA
 * operation for the request type, prepares the Ju client with target, content type and
 * authorization, and runs it. As the client's callback, this class logs and decodes direction-1
 * bytes and feeds the characters to the operation's WV. It calls the operation's fB when that
 * transfer ends. Errors are deferred in a and raised afterwards by TW, together with parse errors
 * and a status check on the logged bytes.
 */
using System;

namespace dwo240f
{
	internal partial class JYL : JYE, Jg, Js, VC, WW, WO, WA
	{
		public Ju K;
		/// <summary>
		/// This field hides the base O. base.O is the RSBContext, while this.O is the VJ request
		/// settings, cast to JYY where JYY members are needed.
		/// </summary>
		public VJ O;
		public JYA I;

		protected internal System.Exception a = null;
		protected internal EO m = new EO();
		private LD decoder;
		private int maxLoggedBytes = 1024;
		private readonly string tag;

		public JYL()
		{
			tag = null;
			InitDecoder();
		}

		public JYL(MelmeTro.RSBContext context)
		{
			base.O = context;
			this.O = new JYY();
			I = fP();
			tag = null;
			InitDecoder();
		}

		public override void fr()
		{
			if (base.O.GetObject("OpSettings") != null)
			{
				this.O = (JYY) (base.O.GetObject("OpSettings"));
			}
			else
			{
				this.O = new JYY();
			}
			// A failure while reading the input item is kept in a, so the rest of the setup still
			// runs. TW throws it later, from y.
			try
			{
				((JYY) (this.O)).w(base.O.GetInputItem());
				base.O.SetObject("OpSettings", this.O);
			}
			catch (System.Exception error)
			{
				this.a = error;
			}
			I = fP();
			((JYY) (this.O)).n(I.c());
			d(((JYY) (this.O)).j(), this.O.QH());
			if (((JYY) (this.O)).y() && I != null)
			{
				I.TD(this);
			}
			InitDecoder();
			y(((JYY) (this.O)).o());
		}

		public virtual void d(string content, string target)
		{
			TJ(target);
			TV(content);
		}

		public virtual void y(string method)
		{
			try
			{
				this.K.U(method);
			}
			catch (MelmeTro.RSBException error)
			{
				a = error;
				if (a is qv)
				{
					a = null;
				}
			}
			finally
			{
				base.O.SetObject("OpSettings", null);
				K.v();
			}
			TW(a);
		}

		public string w(string source)
		{
			string text = G(source, "utf-8");
			return text;
		}

		public string G(string source, string charset)
		{
			string text = null;
			// An error from JZ goes straight to TW and is thrown. Without one, TW(a) still throws
			// any error deferred during the transfer.
			try
			{
				text = new JZ().c(this.K, source, charset);
			}
			catch (MelmeTro.RSBException error)
			{
				TW(error);
			}
			finally
			{
				K.v();
			}
			TW(a);
			string result = text;
			return result;
		}

		public byte[] o(string source)
		{
			byte[] data = null;
			try
			{
				data = new JZ().b(this.K, source);
			}
			catch (MelmeTro.RSBException error)
			{
				TW(error);
			}
			finally
			{
				K.v();
			}
			TW(a);
			byte[] result = data;
			return result;
		}

		public virtual void TJ(string target)
		{
			if (this.O == null)
			{
				this.O = new JYY();
			}
			this.O.i(base.O.GetInputItem(), IO.cQ(base.O));
			this.O.jQ(target);
			this.O.WD(true);
			fk();
			fC();
		}
		public virtual void TV(string content)
		{
			// Each call creates a new client bound to the current settings and registers this
			// object as its callback.
			this.K = new Ju(this.O);
			this.K.S(this);
			this.K.c(content);
		}
		public virtual void TV(byte[] content)
		{
			this.K = new Ju(this.O);
			this.K.S(this);
			this.K.Q(content);
		}
		public virtual void y()
		{
			try
			{
				I.fB();
			}
			catch (MelmeTro.RSBException error)
			{
				a = error;
			}
		}
		public virtual void fk()
		{
			JYX type = ((JYY) (this.O)).d();
			// Data operations send and accept JSON, and list operations use XML. parsecsv sets
			// only H to text/csv, and other types change nothing.
			if (type == JYX.select || type == JYX.delete || type == JYX.insert || type == JYX.execute || type == JYX.update || type == JYX.batch || type == JYX.rawrequest)
			{
				this.O.Wv("application/json");
				this.O.H("application/json");
			}
			else if (type == JYX.listviews || type == JYX.listindices || type == JYX.listtables || type == JYX.listcolumns || type == JYX.listfunctions)
			{
				this.O.Wv("application/xml");
				this.O.H("application/xml");
			}
			else if (type == JYX.parsecsv)
			{
				this.O.H("text/csv");
			}
		}
		public virtual JYA fP()
		{
			JYA operation = JYA.S(((JYY) (this.O)).d(), base.O);
			if (((JYY) (this.O)).y())
			{
				operation.TD(this);
			}
			JYA result = operation;
			return result;
		}

		public virtual void TW(System.Exception error)
		{
			if (error != null)
			{
				if (error is Er)
				{
					throw (Er) error;
				}
				if (error is MelmeTro.RSBException)
				{
					throw (MelmeTro.RSBException) error;
				}
				throw new MelmeTro.RSBException("ExecuteRequest", LA.hx(error));
			}
			// With no deferred error, a parse error from I.T is thrown first. When there is no T
			// and Q is 0 or 1, JT checks the logged bytes, and any R text that passes the LA.Gh
			// check is thrown with code "500".
			if (I.T != null)
			{
				System.Exception parseError = I.T.Q();
				if (parseError != null)
				{
					throw new MelmeTro.RSBException("ExecuteRequest", LA.hx(parseError));
				}
			}
			else if (I.Q == 0 || I.Q == 1)
			{
				JT status = new JT(this.K, this.O);
				status.m(true);
				status.S(this.m.S());
				if (!LA.Gh(base.O.GetInput("__httptestfile")))
				{
					m.Q();
				}
				if (!LA.Gh(status.R()))
				{
					throw new MelmeTro.RSBException("500", status.R());
				}
			}
		}

		public virtual void fC()
		{
			string token = base.O.GetInput("token");
			// The "token" input falls back to "authtoken". A token always yields a Bearer header
			// and is checked before the basic scheme.
			if (LA.Gh(token))
			{
				token = base.O.GetInput("authtoken");
			}
			string user = base.O.GetInput("user");
			string password = base.O.GetInput("password");
			bool basic = LA.NL(base.O.GetInput("authscheme"), "basic");
			if (!LA.Gh(token))
			{
				this.O.Q("Bearer " + token);
			}
			else if (basic && (user != null || password != null))
			{
				// C# concatenation turns a null part into empty text. So user "a" with no password
				// yields LA.sW("a:").
				this.O.Q("Basic " + LA.sW(user + ":" + password));
			}
			else if (!LA.NL(base.O.GetInput("authscheme"), "none"))
			{
				if (basic)
				{
					throw JYu.EX("500", "Username and Password must be specified.");
				}
				throw JYu.EX("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
		}

		public int w()
		{
			int limit = maxLoggedBytes;
			return limit;
		}
		public string o()
		{
			string text = m.c();
			return text;
		}

		private void InitDecoder()
		{
			// The "charset" input overrides the utf-8 default; an RSBException while reading it
			// keeps utf-8. A JYM operation receives the same charset through H.
			string charset = "utf-8";
			if (base.O != null)
			{
				try
				{
					string requested = base.O.GetInput("charset");
					if (!LA.Gh(requested))
					{
						charset = requested;
					}
				}
				catch (MelmeTro.RSBException)
				{
				}
			}
			decoder = new LD(4096, charset, tag, this);
			if (I is JYM)
			{
				((JYM) I).H(charset);
			}
		}

		public virtual void gs(int statusCode, string description)
		{
		}
		public virtual void r(string connectionEvent, int statusCode, string description)
		{
		}
		public virtual void gg(int statusCode, string description)
		{
		}
		public virtual void gs(int direction)
		{
			// The end of the direction-1 transfer lets the operation finish through y(), which
			// keeps any failure in a.
			if (direction == 1)
			{
				y();
			}
		}
		public virtual void gD(int errorCode, string description)
		{
		}

		public virtual void gJ(string field, string value)
		{
			string charset;
			if (LA.NL(field, "Content-Type"))
			{
				I.Ts(value);
				if (value.ToLower().Contains("charset"))
				{
					charset = JqD.H(value, value.IndexOf("charset", System.StringComparison.OrdinalIgnoreCase) + 8);
					if (charset.Contains(";"))
					{
						charset = JqD.Q(charset, 0, charset.IndexOf(";"));
					}
					if (LA.NL(charset, "windows-31j"))
					{
						charset = "shift_jis";
					}
					charset = LA.hc(charset);
					try
					{
						decoder = new LD(4096, charset, tag, this);
						if (I is JYM)
						{
							((JYM) I).H(charset);
						}
					}
					catch (System.Exception error)
					{
						// If LD rejects the charset, the failure is logged through the
						// connection's logger when one can be obtained. InitDecoder then falls
						// back to the input or default charset.
						try
						{
							kE connection = (kE) base.O.GetObject("connection");
							Ak logger = connection.WO();
							logger.gW(3, qC.N, error);
						}
						catch (MelmeTro.RSBException )
						{
						}
						InitDecoder();
					}
				}
			}
		}

		public virtual void k(int logLevel, string message, string logType)
		{
		}
		public virtual void gV(string location, bool[] accept)
		{
		}
		public virtual void D(string name, string value, string expires, string domain, string path, bool secure)
		{
		}
		public virtual void V(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
		}
		public virtual void gg(string text)
		{
		}
		public virtual void gD(int direction)
		{
			m.Q();
		}
		public virtual void P(string httpVersion, int statusCode, string description)
		{
		}
		public virtual void V(int direction, long bytesTransferred, int percentDone, byte[] data)
		{
			// Unlike JIh, both logging and decoding stop once a holds an error.
			if (direction == 1 && this.a == null)
			{
				try
				{
					if (this.m.a() < maxLoggedBytes)
					{
						this.m.a(data);
					}
					this.decoder.Q(data, 0, data.Length);
				}
				catch (System.Exception error)
				{
					this.a = error;
				}
			}
		}

		public virtual void gs(char[] buffer, int offset, int count)
		{
			I.WV(buffer, offset, count);
		}

		public virtual void gY(MelmeTro.RSBContext context)
		{
			// Operation output goes through FireItem, so handlers can claim it before it is
			// pushed.
			FireItem(context.GetOutputItem());
		}

		public virtual void gX(gEA<MelmeTro.RSBItem> items)
		{
		}
	}
}
