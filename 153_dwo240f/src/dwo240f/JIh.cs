/*
 * Runs one HTTP request through a Ju client that reports its events back to this object. Response
 * bytes are decoded by an LD decoder and the characters are passed to a WM output. A Content-Type
 * header can swap the decoder for the announced charset. Decoding errors are held in U rather than
 * thrown during the transfer. Finish then either hands status, logged bytes and any error to dib,
 * or throws the converted error.
 */
namespace dwo240f
{
	internal class JIh : Jg, Js, VC
	{
		protected internal Ju K;
		protected internal VJ d;
		protected internal WM dia;
		protected internal JYs dib;
		private LD decoder;
		private string tag;

		protected internal System.Exception U = null;
		protected internal EO h = new EO();
		/// <summary>
		/// Received chunks are added to h only while its size is below this. A single large chunk
		/// can therefore push the log past 1024 bytes.
		/// </summary>
		private int maxLoggedBytes = 1024;

		public JIh(VJ settings, WM output) : this(settings, output, null)
		{
		}

		public JIh(VJ settings, WM output, string tag)
		{
			dia = output;
			d = settings;
			K = new Ju(settings);
			K.S(this);
			this.tag = tag;
		    decoder = new LD(4096,   settings.c(),   this.tag,   this);
		}

		public void p()
		{
			p("GET");
		}

		public void a()
		{
			p("POST");
		}

		/// <summary>
		/// The finally block calls K.v on both paths. On failure it runs after Finish(error); on
		/// success it runs before Finish(U), which reports any error saved while decoding.
		/// </summary>
		public virtual void p(string method)
		{
			try
			{
				K.U(method);
			}
			catch (System.Exception error)
			{
				Finish(error);
				return;
			}
			finally
			{
				K.v();
			}
			Finish(U);
		}

		private void Finish(System.Exception error)
		{
			if (dib != null)
			{
				dib.D(K.BB(), this.h.S(), error == null ? null : ToRsbException(error));
			}
			else if (error != null)
			{
				throw ToRsbException(error);
			}
		}

		/// <summary>
		/// Er is returned unchanged, while AX and gJT are rethrown from here. Other RSBExceptions
		/// are sorted by their message text. Any other exception is wrapped in EM with its LA.hx
		/// text, or with LA.hl when that text fails the LA.Gh check.
		/// </summary>
		private MelmeTro.RSBException ToRsbException(System.Exception error)
		{
			MelmeTro.RSBException result;
			if (error is Er)
			{
				result = (Er) error;
			}
			else if (error is AX)
			{
				throw (AX) error;
			}
			else if (error is gJT)
			{
				throw (gJT) error;
			}
			else if (error is MelmeTro.RSBException)
			{
				string message = LA.hx(error);
				if (LA.ob(message, "Connection reset", true))
				{
					result = new Er(J.d("e09d2bcbae2c"), message);
				}
				else if (LA.ob(message, "HTTP protocol error. 401", true))
				{
					result = new AX("401", LA.hx(error));
				}
				else
				{
					result = (MelmeTro.RSBException) error;
				}
			}
			else
			{
				result = new EM(!LA.Gh(LA.hx(error)) ? LA.hx(error) : LA.hl(error));
			}
			return result;
		}

		public Ju n()
		{
			Ju client = K;
			return client;
		}

		public void F(string content)
		{
			K.c(content);
		}

		public void gs(int statusCode, string description)
		{
		}
		public void r(string connectionEvent, int statusCode, string description)
		{
		}
		public void gg(int statusCode, string description)
		{
		}
		public void gs(int direction)
		{
		}
		public void gD(int errorCode, string description)
		{
		}

		public virtual void gJ(string field, string value)
		{
			string charset;
			if (LA.NL(field, "Content-Type"))
			{
				if (dib != null)
				{
					dib.A(value);
				}
				if (value.ToLower().Contains("charset"))
				{
					// The offset skips the 8 characters of "charset=". So "text/html;
					// charset=UTF-8; q=1" yields "UTF-8; q=1", which is then cut to "UTF-8" at the
					// semicolon.
					charset = JqD.H(value, value.IndexOf("charset", System.StringComparison.OrdinalIgnoreCase) + 8);
					if (charset.Contains(";"))
					{
						charset = JqD.Q(charset, 0, charset.IndexOf(";"));
					}
					if (LA.NL(charset, "windows-31j"))
					{
						charset = "shift_jis";
					}
					// If LD rejects the charset, the previous decoder stays in use.
					try
					{
						this.decoder = new LD(4096, charset, tag, this);
					}
					catch (System.Exception )
					{
					}
				}
			}
		}

		public void k(int logLevel, string message, string logType)
		{
		}
		public virtual void gV(string location, bool[] accept)
		{
		}
		public void D(string name, string value, string expires, string domain, string path, bool secure)
		{
		}
		public virtual void P(string httpVersion, int statusCode, string description)
		{
		}

		public virtual void V(int direction, long bytesTransferred, int percentDone, byte[] data)
		{
			// Only direction 1 is logged and decoded. Once U holds an error, logging continues but
			// decoding stops.
			if (direction == 1)
			{
				try
				{
					if (this.h.a() < maxLoggedBytes)
					{
						this.h.a(data);
					}
					if (U == null)
					{
						this.decoder.Q(data, 0, data.Length);
					}
				}
				catch (System.Exception error)
				{
					U = error;
				}
			}
		}
		public void gD(int direction)
		{
		}
		public void gg(string text)
		{
		}
		public void V(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
		}

		public virtual void gs(char[] buffer, int offset, int count)
		{
			if (dia != null)
			{
				dia.gD(buffer, offset, count);
			}
		}

		public void F()
		{
			K.U();
		}
		public void x()
		{
			K.v();
		}
	}
}
