/*
 * Sends an HTTP request through HttpRequestHandler2 and streams the response body as characters
 * into an IJsonEventSink. The handler calls back into this object. yj sees headers and replaces
 * the text decoder when Content-Type names a charset. AV receives body bytes, keeps the first ones
 * in Buffer and feeds them to the decoder, which was given this object as its character target,
 * and TD forwards characters to ResponseSink. Execute then reports the status code, the buffered
 * bytes and any error to the listener, or throws if no listener is set.
 */
using System;
using dlb211e;
using dlb216i;
using dlb218f;
namespace QueryEngine
{
	internal class HttpRequestExecutor: IBodyFormatter, IFeedValueListener, ICharSink
	{
		protected internal HttpRequestHandler2 Client;
		
		protected internal HttpRequest Connection;
		
		protected internal IJsonEventSink ResponseSink;
		
		protected internal IResponseListener Listener;
        private StreamingTextDecoder decoder;
        private String sourceName;
        public HttpRequestExecutor(HttpRequest x, IJsonEventSink n): this(x, n, null)
		{
		}
		
		protected internal System.Exception Failure = null;
        protected internal FeedBuffer Buffer = new FeedBuffer();

        /// <summary>
        /// Buffer.k() is compared with this limit before each append, so the last chunk appended
        /// can go past it. At 1000, for example, a 4096-byte chunk is still added.
        /// </summary>
        private int maxBufferedBytes = 1024;
        public HttpRequestExecutor(HttpRequest x, IJsonEventSink n, String Q)
		{
			this.ResponseSink = n;
			this.Connection = x;
            this.Client = new HttpRequestHandler2(x);
            this.Client.SetPrimaryListener((IBodyFormatter)this);
			this.sourceName = Q;
            // The first decoder takes x.t() as its encoding argument. yj replaces it once a
            // Content-Type header with a charset arrives.
            this.decoder = new StreamingTextDecoder(4096, x.t(), sourceName, this);
		}
		public void Get()
		{
			Execute("GET");
		}
		public void Post()
		{
			Execute("POST");
		}
		public void Delete()
		{
			Execute("DELETE");
		}
		
		/// <summary>
		/// Client.Reset runs even when sending fails. A send error is reported and ends the call;
		/// otherwise Failure from body decoding is reported.
		/// </summary>
		public void Execute(String cmd)
		{
			try
			{
				try
				{
					Client.Send(cmd);
				}
				catch(System.Exception e)
				{
					// The Failure report after finally is skipped.
					ReportResult(e);
					return;
				}
			}
			finally
			{
                Client.Reset();
			}
			ReportResult(Failure);
		}
		
		/// <summary>
		/// With a listener, the converted error, the status code and the buffered bytes go to it
		/// and nothing is thrown. Without a listener, only a non-null error is thrown.
		/// </summary>
		private void ReportResult(System.Exception k_X)
		{
			if(Listener != null)
			{
				Listener.IP(this.Client.GetStatusCode(), this.Buffer.a(), k_X == null?null:ToSinkException(k_X));
			}
			else if(k_X != null)
			{
				throw ToSinkException(k_X);
			}
		}
		
		/// <summary>
		/// ParseErrorInfo is returned as it is. NamedPair and KeyNotFoundError are thrown from here
		/// instead of being returned, so they escape ReportResult even when a listener is set.
		/// Other SinkExceptions whose StringUtil.vb text passes the StringUtil.FY check for the
		/// connection-reset or 401 phrases are rewrapped. Any non-SinkException becomes a
		/// TimeParseException carrying vb's text, or vw's text when vb's fails StringUtil.yv.
		/// </summary>
		private SinkException ToSinkException(System.Exception e)
		{
			if(e is ParseErrorInfo)
			{
				return (ParseErrorInfo) e;
			}
			else if(e is NamedPair)
			{
				throw (NamedPair) e;
			}
			else if(e is KeyNotFoundError)
			{
				throw (KeyNotFoundError) e;
			}
			else if(e is SinkException)
			{
				String s_Y = StringUtil.vb(e);
                if (StringUtil.FY(s_Y, "Connection reset", true))
                {
                    return new ParseErrorInfo("", s_Y);
                }
                else if (StringUtil.FY(s_Y, "HTTP protocol error. 401", true))
                {
                    return new NamedPair("401", StringUtil.vb(e));
                }
                else
                {
                    return (SinkException)e;
                }
			}
			else
			{
				return new TimeParseException(!StringUtil.yv(StringUtil.vb(e))?StringUtil.vb(e):StringUtil.vw(e));
			}
		}
		
		public void SetPath(String f)
		{
			Client.SetRequestBody(f);
		}
		
		public void SetListener(IResponseListener f)
		{
			Listener = f;
		}
		
		/// <summary>
		/// These callbacks do nothing here.
		/// </summary>
		public void TN(int e, String s)
		{
		}
		
		public void Tj(String e, int x, String a)
		{
		}
		
		public void TU(int e, String p_X)
		{
		}
		
		public void lG(int i_FD)
		{
		}
		
		public void Tz(int e, String p_X)
		{
		}
		
		/// <summary>
		/// The header name is compared with StringUtil.Qn. The listener sees every Content-Type
		/// value, even one without a charset.
		/// </summary>
		public virtual void yj(String v, String n)
		{
			if(StringUtil.Qn(v, "Content-Type"))
			{
				if(Listener != null)
				{
					Listener.Uy(n);
				}
				if(n.ToLower().Contains("charset"))
				{
					// The offset of 8 skips the seven letters of charset plus the next character.
					// The text is cut at any following semicolon, and windows-31j is renamed
					// shift_jis.
					String r_A = StringUtil2.S(n, n.ToLower().IndexOf("charset") + 8);
					if(r_A.Contains(";"))
					{
						r_A = StringUtil2.C(r_A, 0, r_A.IndexOf(";"));
					}
					if (StringUtil.Qn(r_A, "windows-31j"))
						r_A = "shift_jis";
					// If the new decoder cannot be built, the exception is dropped and the
					// previous decoder stays in use.
					try
					{
						decoder = new StreamingTextDecoder(4096, r_A, sourceName, this);
					}
					catch(System.Exception)
					{
					}
				}
			}
		}
		
		public void TA(int e, String v, String s)
		{
		}
		
		public void yA(String v, bool[] X)
		{
		}
		
		public void I(String v, String s, String x, String a, String v_, bool e)
		{
		}
		
		public void TT(String v, int e, String a)
		{
		}
		
		public void AV(int v, long X, int e, byte[] v_)
		{
			// Only callbacks with v == 1 are handled. After the first decoding error, bytes are
			// still buffered but no longer decoded, and that error is the one Execute reports.
			if(v == 1)
			{
				try
				{
                    if(Buffer.k() < maxBufferedBytes)
					    Buffer.rN(v_);
					if(Failure == null)
					{
						decoder.Write(v_, 0, v_.Length);
					}
				}
				catch(System.Exception d)
				{
					this.Failure = d;
				}
			}
		}
		
		public void ll(int e)
		{
		}
		
		public void lI(String s)
		{
		}
		
		public void c(byte[] b, String p_X, String e, String s, bool[] d)
		{
		}
		
		public void TD(char[] v, int e, int X)
		{
			if(ResponseSink != null)
			{
				ResponseSink.Tx(v, e, X);
			}
		}
	}
}
