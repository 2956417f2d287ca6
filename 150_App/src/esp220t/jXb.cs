/*
 * Wraps one bu instance, built in the constructor with this object as its argument, and handles
 * the calls that instance makes back into it. The constructor sends it a fixed set of option
 * strings plus the host and port, and most public methods pass their argument straight through to
 * it. Incoming data reaches o, which hands it to the data handler when one is set and otherwise to
 * the stream handler. Exceptions from either handler are logged and kept as lastError for jo to
 * return instead of propagating. The other callbacks mostly write to the optional logger; v also
 * forwards a disconnect to the listener set through r, and y decides certificate acceptance.
 */
using System;
namespace esp220t
{
		internal sealed class jXb : bH, jXC
		{
			private string serverCert;

			private string serverCertSetting;

			private int bufferSize;

			private int bufferOffset;

			private jpw dataHandler;

			private jpL streamHandler;

			private string logPrefix;

			private string connectionId;

			private bH listener;

			private readonly bu socket;

			private gT lastError;

			private Ej logger = null;

			public jXb(string host, int port)
			{
				this.socket = new bu(this);
				this.socket.O("MaxLineLength=65536");
				this.socket.O("InBufferSize=0x40000");
				// A colon anywhere in the host string turns the IPv6 option on; a null host or one
				// without a colon turns it off.
				if (host != null && host.IndexOf(":") > -1)
				{
					this.socket.O("UseIPv6=true");
				}
				else
				{
					this.socket.O("UseIPv6=false");
				}
				this.socket.O("SSLIncludeCertChain=1");
				this.socket.R(false);
				this.socket.Y(host);
				this.socket.a(port);
				this.socket.S("NONE");
				this.bufferSize = 40960;
				this.bufferOffset = 0;
				// Log lines use this prefix until vs supplies a connection id.
				this.logPrefix = "ClientPort";
			}

			public void r(bH value)
			{
				this.listener = value;
			}

			public string vW(string value)
			{
				return this.socket.O(value);
			}

			public void vM(bool value)
			{
				this.socket.R(value);
			}

			public void vL(int value)
			{
				// Zero is ignored and never reaches T; any other value, negative included, is
				// passed on.
				if (value == 0)
				{
					return;
				}
				this.socket.T(value);
			}

			public void yx(int certStoreType, string certStore, string password, string subject)
			{
				this.socket.d(certStoreType, certStore, password, subject);
			}

			public void vu(string certificate)
			{
				this.serverCert = certificate;
				bool loadedFromFile = false;
				string encoded = null;
				// When Ho.O accepts the argument, it is first handed to l. loadedFromFile then
				// suppresses the second install through i below, and a failure here is logged and
				// rethrown wrapped in a new exception.
				if (Ho.O(certificate))
				{
					try
					{
						this.socket.l(certificate);
						loadedFromFile = true;
					}
					catch (System.Exception ex)
					{
						if (this.logger != null)
						{
							this.logger.I(4, "SSLServerCert File", Ho.Gf(ex), "TCP", "");
						}
						throw new System.Exception("Set SSL server certificate failed: " + ex);
					}
				}
				// Ho.X runs whether or not the l call happened, and its exceptions propagate
				// unchanged.
				try
				{
					encoded = Ho.X(certificate, false);
				}
				catch (System.Exception )
				{
					throw;
				}
				// Text containing a -----BEGIN marker must also contain -----END after it,
				// searched from five characters past the marker. A header with no trailer throws
				// before i or the CA option is reached.
				if (!Ho.LO(encoded))
				{
					int beginIndex = encoded.IndexOf("-----BEGIN");
					if (beginIndex != -1)
					{
						int endIndex = encoded.IndexOf("-----END", beginIndex + 5);
						if (endIndex == -1)
						{
							throw new System.Exception("Invalid certificate, could not find trailer after -----BEGIN");
						}
					}
				}
				// A failure installing through i aborts the method, whereas a failure setting the
				// CA option below is only logged.
				if (!loadedFromFile && encoded != null && encoded.Length > 0)
				{
					try
					{
						this.socket.i(9, encoded, "", "*");
					}
					catch (System.Exception ex2)
					{
						if (this.logger != null)
						{
							this.logger.I(4, "SSLServerCert Encoded", Ho.Gf(ex2), "TCP", "");
						}
						throw new System.Exception("Set SSL server certificate failed: " + ex2);
					}
				}
				try
				{
					if (encoded != null && encoded.Length > 0)
					{
						this.socket.O("SSLServerCACerts=" + encoded);
					}
				}
				catch (System.Exception ex3)
				{
					if (this.logger != null)
					{
						this.logger.I(4, "SSLServerCACert", Ho.Gf(ex3), "TCP", "");
					}
				}
			}

			public void ve(Ej value)
			{
				this.logger = value;
			}

			public void vq(string value)
			{
				this.serverCertSetting = value;
			}

			public void vs(string value)
			{
				// A null id keeps both the previous id and the log prefix; otherwise id 7, for
				// example, gives the prefix [Connection: 7].
				if (value != null)
				{
					this.connectionId = value;
					this.logPrefix = "[Connection: " + value + "]";
				}
			}

			public void vA(jpw value)
			{
				this.dataHandler = value;
			}

			public void vA(jpL value)
			{
				this.streamHandler = value;
			}

			public void vf(byte[] data)
			{
				this.kf(data, 0, data.Length);
			}

			public void vT(string value)
			{
				this.socket.S(value);
			}

			public void vo(string value)
			{
				this.socket.f(value);
			}

			public void vv(int value)
			{
				this.socket.j(value);
			}

			public void vj(string value)
			{
				this.socket.X(value);
			}

			public void vD(string value)
			{
				this.socket.m(value);
			}

			public void vp(int value)
			{
				this.socket.e(value);
			}

			public bool jW()
			{
				return this.socket.e();
			}

			public void vR(bool value)
			{
				this.socket.d(value);
			}

			public void jM()
			{
				this.socket.G();
			}

			public int jL()
			{
				return this.socket.s();
			}

			public void ju()
			{
				this.socket.T();
			}

			/// <summary>
			/// Wakes every thread waiting in Monitor.Wait on the wrapped object, which is also the
			/// lock taken here.
			/// </summary>
			public void je()
			{
				lock (this.socket)
				{
					System.Threading.Monitor.PulseAll(this.socket);
				}
			}

			public void vz(string value)
			{
				this.socket.Y(value);
			}

			public void jg(int value)
			{
				this.socket.a(value);
			}

			public void jq()
			{
				this.socket.r();
			}

			public void js()
			{
			}

			public int jA()
			{
				return this.socket.F();
			}

			public void jf()
			{
				this.socket.Dispose();
			}

			public string jT()
			{
				return this.socket.v();
			}

			public gT jo()
			{
				return this.lastError;
			}

			public void kf(byte[] data, int offset, int length)
			{
				// A null array or a zero length returns before any logging or sending.
				if (data == null || length == 0)
				{
					return;
				}
				if (this.logger != null)
				{
					this.logger.I(3, this.logPrefix, "Send Begin - Length: " + length, "TCP", "SENT");
					this.logger.C(5, this.logPrefix, data, offset, length, "TCP", "SENT");
				}
				// If this send throws, the Send End line is never logged.
				this.socket.c(data, offset, length);
				if (this.logger != null)
				{
					this.logger.I(3, this.logPrefix, "Send End.", "TCP", "SENT");
				}
			}

			public void T(int statusCode, string description)
			{
				if (this.logger != null)
				{
					this.logger.I(2, this.logPrefix, "Connected (" + statusCode + " - " + description + ")", "TCP", "RECEIVE");
				}
			}

			public void y(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
			{
				// An accept flag that is already true is left as it is. Otherwise jj.b decides
				// from the connection id, the stored certificate passed through Ho.Lf, the setting
				// from vq and the received bytes; an exception there is logged and accept stays
				// false.
				if (!accept[0])
				{
					try
					{
						accept[0] = jj.b(this.connectionId, Ho.Lf(this.serverCert), this.serverCertSetting, certEncoded, accept[0]);
					}
					catch (System.Exception ex)
					{
						if (this.logger != null)
						{
							this.logger.I(0, this.logPrefix, bZL.d(ex), "TCP", "");
						}
					}
				}
				// The logged Accept value is the final one, after jj.b.
				if (this.logger != null)
				{
					this.logger.I(2, this.logPrefix, "SSLServerAuthentication", "TCP", "");
					this.logger.I(3, this.logPrefix, "CertEncoded: ", "TCP", "");
					this.logger.I(3, this.logPrefix, certEncoded, "TCP", "");
					this.logger.I(3, this.logPrefix, "Subject: " + subject, "TCP", "");
					this.logger.I(3, this.logPrefix, "Issuer: " + issuer, "TCP", "");
					this.logger.I(3, this.logPrefix, "Status: " + status, "TCP", "");
					this.logger.I(3, this.logPrefix, "Accept: " + (accept[0] ? "true" : "false"), "TCP", "");
				}
			}

			public void o(byte[] data, bool endOfLine)
			{
				if (data == null)
				{
					return;
				}
				int length = data.Length;
				// With a stream handler set, the logged length comes from q on the wrapped object
				// instead of the array length, and the stream handler is given that many bytes.
				// For example, a 4096-byte array with q() returning 100 logs 100.
				if (this.streamHandler != null)
				{
					length = this.socket.q();
				}
				if (this.logger != null)
				{
					this.logger.I(3, this.logPrefix, "DataIn, Length: " + length, "TCP", "RECEIVE");
					this.logger.C(5, this.logPrefix, data, 0, length, "TCP", "RECEIVE");
				}
				// Only one handler receives the data, and the data handler wins when both are set.
				if (this.dataHandler != null)
				{
					try
					{
						this.dataHandler.vI(data);
					}
					catch (System.Exception ex)
					{
						if (this.logger != null)
						{
							this.logger.I(0, this.logPrefix, jff.P(ex), "TCP", "RECEIVE");
						}
						// A gT is kept as thrown; anything else is wrapped in a new gT built from
						// Ho.Gf(ex) and the original. jo therefore returns null until the first
						// handler failure, and after that the latest one.
						if (ex is gT)
						{
							this.lastError = (gT)ex;
						}
						else
						{
							this.lastError = new gT(null, Ho.Gf(ex), ex);
						}
					}
				}
				else if (this.streamHandler != null)
				{
					try
					{
						this.streamHandler.kA(data, 0, this.socket.q());
					}
					catch (System.Exception ex2)
					{
						if (this.logger != null)
						{
							this.logger.I(0, this.logPrefix, jff.P(ex2), "TCP", "RECEIVE");
						}
						if (ex2 is gT)
						{
							this.lastError = (gT)ex2;
						}
						else
						{
							this.lastError = new gT(null, Ho.Gf(ex2), ex2);
						}
					}
				}
			}

			public void x(string status, int statusCode, string description)
			{
				if (this.logger != null)
				{
					this.logger.I(2, this.logPrefix, string.Concat(new object[]
					{
						"ConnectionStatus: ",
						status,
						" (",
						statusCode,
						" - ",
						description,
						")"
					}), "TCP", "");
				}
			}

			public void v(int statusCode, string description)
			{
				try
				{
					// Listener exceptions are caught and logged, so the Disconnected line is still
					// written afterwards.
					if (this.listener != null)
					{
						this.listener.v(statusCode, description);
					}
				}
				catch (System.Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.I(0, this.logPrefix, jff.P(ex), "TCP", "");
					}
				}
				if (this.logger != null)
				{
					this.logger.I(2, this.logPrefix, "Disconnected (" + statusCode + " - " + description + ")", "TCP", "");
				}
			}

			public void j(int errorCode, string description)
			{
				if (this.logger != null)
				{
					this.logger.I(0, this.logPrefix, "Socket Error (" + errorCode + " - " + description + ")", "TCP", "");
				}
			}

			public void e()
			{
			}

			public void q(string status)
			{
				if (this.logger != null)
				{
					this.logger.I(3, this.logPrefix, "SSLStatus: " + status, "TCP", "");
				}
			}
		}
}
