/*
 * Wraps an FK socket as a direct client connection behind the same CCd contract as CCR. The
 * constructor fixes buffer limits, the IP version, host and port, and most later setters pass
 * straight through to the socket. aa turns a certificate value into socket settings, and d runs
 * certificate checks against it. Incoming data reaches ME, which gives it to dataHandler or else
 * streamHandler and stores handler failures in lastError for NJ. Ml reports disconnects to an
 * optional listener before logging them.
 */
using fi240Q;
using System;
using System.Threading;
namespace fi240Q
{
	internal sealed class CCU : FY, CCd
	{
		public CCU(string host, int port)
		{
			this.socket = new FK(this);
			this.socket.A("MaxLineLength=65536");
			this.socket.A("InBufferSize=0x40000");
			// IPv6 is chosen only by a colon in the host. "::1" turns it on, while a host name, a
			// dotted address or null leaves it off.
			bool flag = host == null || host.IndexOf(":") <= -1;
			if (flag)
			{
				this.socket.A("UseIPv6=false");
			}
			else
			{
				this.socket.A("UseIPv6=true");
			}
			this.socket.A("SSLIncludeCertChain=1");
			this.socket.w(false);
			this.socket.K(host);
			this.socket.r(port);
			this.socket.s("NONE");
			this.blockSize = 40960;
			this.status = 0;
			this.connectionLabel = "ClientPort";
		}

		public void v(FY listener)
		{
			this.listener = listener;
		}

		public string aG(string setting)
		{
			string result = this.socket.A(setting);
			return result;
		}

		public void aH(bool value)
		{
			this.socket.w(value);
		}

		/// <summary>
		/// Zero is ignored, so the socket keeps its current value.
		/// </summary>
		public void aK(int value)
		{
			bool flag = value == 0;
			if (!flag)
			{
				this.socket.o(value);
			}
		}

		public void Ja(int storeType, string store, string password, string subject)
		{
			this.socket.I(storeType, store, password, subject);
		}

		/// <summary>
		/// Stores the value for d, then turns it into socket settings in up to three steps. When
		/// jF.s accepts the value, it is loaded with socket.g. The value is then converted to text
		/// by jF.oV; text containing -----BEGIN with no later -----END throws. If g did not load it
		/// and the text is non-empty, the text goes to socket.P with 9, "" and "*". A failure in g
		/// or P is logged and rethrown wrapped in Exception. Finally the text becomes
		/// SSLServerCACerts, where a failure is only logged.
		/// </summary>
		public void aa(string certificate)
		{
			this.serverCertificate = certificate;
			bool certificateLoaded = false;
			string certificateText = null;
			bool flag2 = jF.s(certificate);
			if (flag2)
			{
				try
				{
					this.socket.g(certificate);
					certificateLoaded = true;
				}
				catch (Exception ex)
				{
					flag2 = this.logger != null;
					if (flag2)
					{
						this.logger.f(4, dW.tF.JV(this.connectionId).JO("SSLServerCert File"), jF.na(ex), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + ex);
				}
			}
			try
			{
				certificateText = jF.oV(certificate, false);
			}
			catch (Exception)
			{
				throw;
			}
			flag2 = !jF.oI(certificateText);
			if (flag2)
			{
				int beginIndex = certificateText.IndexOf("-----BEGIN");
				flag2 = beginIndex != -1;
				if (flag2)
				{
					int endIndex = certificateText.IndexOf("-----END", beginIndex + 5);
					flag2 = endIndex == -1;
					if (flag2)
					{
						throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
					}
				}
			}
			flag2 = !certificateLoaded && certificateText != null && certificateText.Length > 0;
			if (flag2)
			{
				try
				{
					this.socket.P(9, certificateText, "", "*");
				}
				catch (Exception ex2)
				{
					flag2 = this.logger != null;
					if (flag2)
					{
						this.logger.f(4, dW.tF.JV(this.connectionId).JO("SSLServerCert Encoded"), jF.na(ex2), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + ex2);
				}
			}
			try
			{
				flag2 = certificateText != null && certificateText.Length > 0;
				if (flag2)
				{
					this.socket.A("SSLServerCACerts=" + certificateText);
				}
			}
			catch (Exception ex3)
			{
				flag2 = this.logger != null;
				if (flag2)
				{
					this.logger.f(4, dW.tF.JV(this.connectionId).JO("SSLServerCACert"), jF.na(ex3), new object[0]);
				}
			}
		}

		public void ai(tj logger)
		{
			this.logger = logger;
		}

		public void aZ(CF validator)
		{
			this.certificateValidator = validator;
		}

		public void aN(string value)
		{
			this.extraValue = value;
		}

		/// <summary>
		/// A null id is ignored. Otherwise both the id used in log tags and connectionLabel are
		/// updated.
		/// </summary>
		public void ic(string connectionId)
		{
			bool flag = connectionId != null;
			if (flag)
			{
				this.connectionId = connectionId;
				this.connectionLabel = "[Connection: " + connectionId + "]";
			}
		}

		public void iM(ChY handler)
		{
			this.dataHandler = handler;
		}

		public void iM(Chx handler)
		{
			this.streamHandler = handler;
		}

		public void iJ(byte[] data)
		{
			this.dO(data, 0, data.Length);
		}

		public void iq(string value)
		{
			this.socket.s(value);
		}

		public void iW(int value)
		{
			this.socket.u(value);
		}

		public void id(string value)
		{
			this.socket.h(value);
		}

		public void iE(int value)
		{
			this.socket.T(value);
		}

		public void il(string value)
		{
			this.socket.I(value);
		}

		public void iP(string value)
		{
			this.socket.N(value);
		}

		public void iU(int value)
		{
			this.socket.y(value);
		}

		public bool iO()
		{
			bool result = this.socket.v();
			return result;
		}

		public void @if(bool value)
		{
			this.socket.j(value);
		}

		public void iG()
		{
			this.socket.R();
		}

		public int iH()
		{
			int result = this.socket.m();
			return result;
		}

		public void iK()
		{
			this.socket.y();
		}

		/// <summary>
		/// Wakes all threads waiting on the socket's monitor, holding the lock that
		/// Monitor.PulseAll requires.
		/// </summary>
		public void ia()
		{
			lock (this.socket)
			{
				Monitor.PulseAll(this.socket);
			}
		}

		public void iX(string host)
		{
			this.socket.K(host);
		}

		public void ib(int port)
		{
			this.socket.r(port);
		}

		public void ii()
		{
			this.socket.G();
		}

		public void iN()
		{
		}

		public int iZ()
		{
			int result = this.socket.i();
			return result;
		}

		public void Nc()
		{
			this.socket.Dispose();
		}

		public string NM()
		{
			string result = this.socket.K();
			return result;
		}

		public tW NJ()
		{
			tW result = this.lastError;
			return result;
		}

		/// <summary>
		/// A null array or a zero count sends nothing and logs nothing. Otherwise the slice is
		/// written to the socket and "Send End." is logged.
		/// </summary>
		public void dO(byte[] data, int offset, int count)
		{
			bool flag = data == null || count == 0;
			if (!flag)
			{
				this.socket.K(data, offset, count);
				flag = this.logger != null;
				if (flag)
				{
					this.logger.f(3, dW.tP.JV(this.connectionId), "Send End.", new object[0]);
				}
			}
		}

		public void Md(int code, string description)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(2, dW.tc.JV(this.connectionId), "Connected (" + code + " - " + description + ")", new object[0]);
			}
		}

		/// <summary>
		/// When the validator's N() is false and the socket has not already accepted, CC.O compares
		/// certEncoded with the serverCertificate stored by aa and may set accept[0]. Any exception
		/// there is logged and leaves the decision as it was. After the details are logged, the
		/// validator's d runs last on the same accept array with the socket.
		/// </summary>
		public void d(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
		{
			bool flag = !this.certificateValidator.N() && !accept[0];
			if (flag)
			{
				try
				{
					accept[0] = CC.O(this.connectionId, jF.tE(this.serverCertificate), this.logger, certEncoded, accept[0]);
				}
				catch (Exception ex)
				{
					flag = this.logger != null;
					if (flag)
					{
						this.logger.f(0, dW.tF.JV(this.connectionId), hGW.r(ex), new object[0]);
					}
				}
			}
			flag = this.logger != null;
			if (flag)
			{
				this.logger.f(2, dW.tF.JV(this.connectionId), "SSLServerAuthentication", new object[0]);
				this.logger.f(3, dW.tF.JV(this.connectionId), "CertEncoded: ", new object[0]);
				this.logger.l(3, dW.tF.JV(this.connectionId), certEncoded, 0, certEncoded.Length);
				this.logger.f(3, dW.tF.JV(this.connectionId), "Subject: " + subject, new object[0]);
				this.logger.f(3, dW.tF.JV(this.connectionId), "Issuer: " + issuer, new object[0]);
				this.logger.f(3, dW.tF.JV(this.connectionId), "Status: " + status, new object[0]);
				this.logger.f(3, dW.tF.JV(this.connectionId), "Accept: " + (accept[0] ? "true" : "false"), new object[0]);
			}
			this.certificateValidator.d(this.logger, certEncoded, this.socket, accept);
		}

		/// <summary>
		/// Null data is ignored. dataHandler takes precedence and receives the array as given. Only
		/// when it is absent does streamHandler get the bytes, with the count taken from socket.o()
		/// rather than data.Length. A handler exception is logged and stored in lastError, wrapped
		/// in a tW with a null code unless it already is one, and is not rethrown.
		/// </summary>
		public void ME(byte[] data, bool endOfLine)
		{
			bool flag = data == null;
			if (!flag)
			{
				int length = data.Length;
				flag = this.streamHandler != null;
				if (flag)
				{
					length = this.socket.o();
				}
				flag = this.dataHandler != null;
				if (flag)
				{
					try
					{
						this.dataHandler.aO(data);
					}
					catch (Exception ex)
					{
						flag = this.logger != null;
						if (flag)
						{
							this.logger.f(0, dW.tc.JV(this.connectionId), hAt.I(ex), new object[0]);
						}
						flag = ex is tW;
						if (flag)
						{
							this.lastError = (tW)ex;
						}
						else
						{
							this.lastError = new tW(null, jF.na(ex), ex);
						}
					}
				}
				else
				{
					flag = this.streamHandler != null;
					if (flag)
					{
						try
						{
							this.streamHandler.dR(data, 0, this.socket.o());
						}
						catch (Exception ex2)
						{
							flag = this.logger != null;
							if (flag)
							{
								this.logger.f(0, dW.tc.JV(this.connectionId), hAt.I(ex2), new object[0]);
							}
							flag = ex2 is tW;
							if (flag)
							{
								this.lastError = (tW)ex2;
							}
							else
							{
								this.lastError = new tW(null, jF.na(ex2), ex2);
							}
						}
					}
				}
			}
		}

		public void O(string connectionEvent, int code, string description)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(2, dW.tF.JV(this.connectionId), string.Concat(new string[]
				{
					"ConnectionStatus: ",
					connectionEvent,
					" (",
					code.ToString(),
					" - ",
					description,
					")"
				}), new object[0]);
			}
		}

		/// <summary>
		/// Notifies the listener first. Its exceptions are logged and swallowed, so the disconnect
		/// is still logged afterwards.
		/// </summary>
		public void Ml(int code, string description)
		{
			try
			{
				bool flag = this.listener != null;
				if (flag)
				{
					this.listener.Ml(code, description);
				}
			}
			catch (Exception ex)
			{
				bool flag = this.logger != null;
				if (flag)
				{
					this.logger.f(0, dW.tF.JV(this.connectionId), hAt.I(ex), new object[0]);
				}
			}
			bool flag2 = this.logger != null;
			if (flag2)
			{
				this.logger.f(2, dW.tF.JV(this.connectionId), "Disconnected (" + code + " - " + description + ")", new object[0]);
			}
		}

		public void MP(int code, string description)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(0, dW.tF.JV(this.connectionId), "Socket Error (" + code + " - " + description + ")", new object[0]);
			}
		}

		public void G()
		{
		}

		public void MM(string message)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(3, dW.tF.JV(this.connectionId), "SSLStatus: " + message, new object[0]);
			}
		}

		private string serverCertificate;

		private string extraValue;

		private int blockSize;

		private int status;

		private ChY dataHandler;

		private Chx streamHandler;

		private string connectionLabel;

		private string connectionId;

		private FY listener;

		private readonly FK socket;

		/// <summary>
		/// Set only by handler failures in ME and returned by NJ; nothing here clears it.
		/// </summary>
		private tW lastError;

		private tj logger = null;

		private CF certificateValidator = Ch.Y;
	}
}
