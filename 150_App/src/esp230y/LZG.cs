/*
 * Wraps one fE instance and exposes it through the LZJ members. Most methods forward a setting or
 * call straight to it. The rest write log entries through an optional Tc logger, tagged with the
 * connection id. The constructor passes itself to fE, applies fixed buffer and certificate-chain
 * settings, and picks IPv6 by whether the host string contains a colon. Incoming data goes to the
 * data listener if one is set, otherwise to the bytes listener, and any failure they throw is kept
 * for te rather than rethrown. Certificate acceptance in e is settled first by sa.Q when the
 * validator's K returns false, then by the validator's e.
 */
using System;
using System.Threading;

namespace esp230y
{
	internal sealed class LZG : fG, LZJ
	{
		public LZG(string dataSource, int port)
			: base()
		{
			// Passing this gives the fE instance a reference back to this object; socket is
			// readonly, so every later setter on this class acts on this same instance.
			this.socket = new fE(this);
			this.socket.y("MaxLineLength=65536");
			this.socket.y("InBufferSize=0x40000");
			// A colon in the host string selects IPv6, as a literal IPv6 address would; host
			// names, IPv4 addresses and null select IPv4.
			if (dataSource != null && dataSource.IndexOf(":") > -1)
			{
				this.socket.y("UseIPv6=true");
			}
			else
			{
				this.socket.y("UseIPv6=false");
			}
			this.socket.y("SSLIncludeCertChain=1");
			this.socket.l(false);
			this.socket.g(dataSource);
			this.socket.E(port);
			this.socket.u("NONE");
			this.bufferLength = 40960;
			this.bufferOffset = 0;
			this.logPrefix = "ClientPort";
		}

		/// <summary>
		/// Sets the fG that Sd forwards to before logging a disconnect; LZN reaches this only while
		/// its connection is still an LZG.
		/// </summary>
		public void k(fG notifyListener)
		{
			this.notifyListener = notifyListener;
		}

		public string ru(string s)
		{
			return this.socket.y(s);
		}

		public void rt(bool b)
		{
			this.socket.l(b);
		}

		public void rK(int value)
		{
			// A value of 0 is ignored and fE.t is not called, so whatever fE already holds stays
			// in place.
			if (value == 0)
			{
				return;
			}
			this.socket.t(value);
		}

		public void Ob(int protocol, string host, string fileName, string extension)
		{
			this.socket.i(protocol, host, fileName, extension);
		}

		/// <summary>
		/// Applies a server certificate in up to three ways. When co.V accepts the value, it is
		/// handed to fE.F and the separate encoded load is skipped; a failure there is logged at
		/// level 4 and rethrown wrapped in a plain Exception. The value is then converted by co.X
		/// and checked for a PEM trailer. It is loaded as encoded data if F was not used, and
		/// finally passed as SSLServerCACerts.
		/// </summary>
		public void rz(string value)
		{
			// Kept so e can pass it through co.hR to sa.Q during certificate checks.
			this.serverCertificate = value;
			bool storeLoaded = false;
			if (co.V(value))
			{
				try
				{
					this.socket.F(value);
					storeLoaded = true;
				}
				catch (Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.f(4, EY.GY.X(this.connectionId).W("SSLServerCert File"), co.xw(ex), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + ex);
				}
			}
			string encodedCert = co.X(value, false);
			if (!co.hG(encodedCert))
			{
				int certStart;
				// Only text containing -----BEGIN is checked: -----END must appear after it,
				// searching from five characters past the BEGIN marker's start, or the method
				// throws before anything is loaded. Text without -----BEGIN passes unchecked.
				if ((certStart = encodedCert.IndexOf("-----BEGIN")) != -1)
				{
					if (encodedCert.IndexOf("-----END", certStart + 5) == -1)
					{
						throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
					}
				}
			}
			// Runs only when F was not used and the converted text is non-empty, so a value
			// already loaded through F is not loaded a second time by this path.
			if (!storeLoaded && encodedCert != null && encodedCert.Length > 0)
			{
				try
				{
					this.socket.y(9, encodedCert, string.Empty, "*");
				}
				catch (Exception ex3)
				{
					if (this.logger != null)
					{
						this.logger.f(4, EY.GY.X(this.connectionId).W("SSLServerCert Encoded"), co.xw(ex3), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + ex3);
				}
			}
			// Unlike the two load steps above, a failure here is logged at level 4 and swallowed,
			// so the method still returns normally.
			try
			{
				if (encodedCert != null && encodedCert.Length > 0)
				{
					this.socket.y("SSLServerCACerts=" + encodedCert);
				}
			}
			catch (Exception ex4)
			{
				if (this.logger != null)
				{
					this.logger.f(4, EY.GY.X(this.connectionId).W("SSLServerCACert"), co.xw(ex4), new object[0]);
				}
			}
		}

		public void um(Tc logger)
		{
			this.logger = logger;
		}

		public void uO(sL validator)
		{
			this.certificateValidator = validator;
		}

		public void uS(string value)
		{
			this.sslSetting = value;
		}

		public void uY(string value)
		{
			// Null is ignored and the previous id stays. The id is passed to EY's tag builders for
			// every log entry and replaces the default ClientPort log prefix.
			if (value == null)
			{
				return;
			}
			this.connectionId = value;
			this.logPrefix = "[Connection: " + value + "]";
		}

		public void uI(LZc dataListener)
		{
			this.dataListener = dataListener;
		}

		public void uI(LZh bytesReceivedListenerWrapper)
		{
			this.bytesListener = bytesReceivedListenerWrapper;
		}

		/// <summary>
		/// Sends the whole array through ef; a null array throws here on array.Length before ef's
		/// null check can apply.
		/// </summary>
		public void ue(byte[] array)
		{
			this.ef(array, 0, array.Length);
		}

		public void uc(string value)
		{
			this.socket.u(value);
		}

		public void ud(int value)
		{
			this.socket.x(value);
		}

		public void un(string value)
		{
			this.socket.w(value);
		}

		public void uJ(int port)
		{
			this.socket.N(port);
		}

		public void uf(string value)
		{
			this.socket.M(value);
		}

		public void uq(string value)
		{
			this.socket.j(value);
		}

		public void uH(int value)
		{
			this.socket.a(value);
		}

		public bool ur()
		{
			return this.socket.X();
		}

		public void uw(bool b)
		{
			this.socket.B(b);
		}

		public void uu()
		{
			this.socket.C();
		}

		public int ut()
		{
			return this.socket.p();
		}

		public void uK()
		{
			this.socket.D();
		}

		public void uz()
		{
			// PulseAll needs the monitor of socket, so it is taken here.
			lock (this.socket)
			{
				Monitor.PulseAll(this.socket);
			}
		}

		public void ul(string dataSource)
		{
			this.socket.g(dataSource);
		}

		public void uv(int port)
		{
			this.socket.E(port);
		}

		public void tm()
		{
			this.socket.r();
		}

		public void tS()
		{
		}

		public int tO()
		{
			return this.socket.M();
		}

		public void tY()
		{
			this.socket.Dispose();
		}

		public string tI()
		{
			return this.socket.j();
		}

		public Th te()
		{
			return this.lastError;
		}

		/// <summary>
		/// Null or zero-length sends return without logging or calling fE. Otherwise the length is
		/// logged at level 3 and the bytes are dumped at level 5 before fE.f. If fE.f throws, the
		/// exception propagates and the Send End entry is never written.
		/// </summary>
		public void ef(byte[] array, int offset, int count)
		{
			if (array == null || count == 0)
			{
				return;
			}
			if (this.logger != null)
			{
				this.logger.f(3, EY.Gf.X(this.connectionId), 
					"Send Begin - Length: " + count, new object[0]);
				this.logger.d(5, EY.Gf.X(this.connectionId), array, offset, count);
			}
			this.socket.f(array, offset, count);
			if (this.logger != null)
			{
				this.logger.f(3, EY.Gf.X(this.connectionId), "Send End.", new object[0]);
			}
		}

		public void Se(int status, string desc)
		{
			if (this.logger != null)
			{
				this.logger.f(2, EY.Gx.X(this.connectionId), 
					"Connected (" + status + " - " + desc + ")", new object[0]);
			}
		}

		/// <summary>
		/// accepted is a one-element array used as an in-out flag. When the validator's K returns
		/// false and the flag is still false, sa.Q recomputes the flag from the stored server
		/// certificate; an exception there is logged at level 0 and leaves the flag false. The
		/// details are then logged, and the validator's e is always called last with the same
		/// array.
		/// </summary>
		public void e(byte[] array, string subject, string issuer, string status, bool[] accepted)
		{
			if (!this.certificateValidator.K() && !accepted[0])
			{
				try
				{
					accepted[0] = sa.Q(this.connectionId, co.hR(this.serverCertificate), this.logger, array, accepted[0]);
				}
				catch (Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.f(0, EY.GY.X(this.connectionId), Las.E(ex), new object[0]);
					}
				}
			}
			if (this.logger != null)
			{
				this.logger.f(2, EY.GY.X(this.connectionId), "SSLServerAuthentication", new object[0]);
				this.logger.f(3, EY.GY.X(this.connectionId), "CertEncoded: ", new object[0]);
				// Dumps the whole certificate whenever a logger is set, so array must be non-null
				// here.
				this.logger.d(3, EY.GY.X(this.connectionId), array, 0, array.Length);
				this.logger.f(3, EY.GY.X(this.connectionId), "Subject: " + subject, new object[0]);
				this.logger.f(3, EY.GY.X(this.connectionId), "Issuer: " + issuer, new object[0]);
				this.logger.f(3, EY.GY.X(this.connectionId), "Status: " + status, new object[0]);
				this.logger.f(3, EY.GY.X(this.connectionId), 
					"Accept: " + (accepted[0] ? "true" : "false"), new object[0]);
			}
			this.certificateValidator.e(this.logger, array, this.socket, accepted);
		}

		/// <summary>
		/// Routes one received array to at most one listener: the data listener when it is set,
		/// otherwise the bytes listener, otherwise to the log alone. A null array is dropped
		/// without logging.
		/// </summary>
		public void Sc(byte[] array, bool notifyData)
		{
			if (array == null)
			{
				return;
			}
			int sslBytesRead;
			// With a bytes listener, the logged length comes from fE.N rather than array.Length,
			// even if a data listener then receives the whole array. For example, N returning 100
			// for a 4096-byte array logs and dumps only the first 100 bytes.
			if (this.bytesListener != null)
			{
				sslBytesRead = this.socket.N();
			}
			else
			{
				sslBytesRead = array.Length;
			}
			if (this.logger != null)
			{
				this.logger.f(3, EY.Gx.X(this.connectionId), 
					"DataIn, Length: " + sslBytesRead, new object[0]);
				this.logger.d(5, EY.Gx.X(this.connectionId), array, 0, sslBytesRead);
			}
			if (this.dataListener != null)
			{
				try
				{
					this.dataListener.rr(array);
					// Returning here means the bytes listener is never called while a data
					// listener is set.
					return;
				}
				catch (Exception ex)
				{
					if (this.logger != null)
					{
						this.logger.f(0, EY.Gx.X(this.connectionId), LID.Q(ex), new object[0]);
					}
					// A listener failure is not rethrown. A Th is stored as is and anything else
					// is wrapped in a new Th; te returns it until a later failure replaces it.
					if (ex is Th)
					{
						this.lastError = (Th)ex;
						return;
					}
					this.lastError = new Th(null, co.xw(ex), ex);
					return;
				}
			}
			if (this.bytesListener != null)
			{
				try
				{
					// Delivers only the first fE.N bytes, the same count that was logged above.
					this.bytesListener.eJ(array, 0, this.socket.N());
				}
				catch (Exception ex2)
				{
					if (this.logger != null)
					{
						this.logger.f(0, EY.Gx.X(this.connectionId), LID.Q(ex2), new object[0]);
					}
					if (ex2 is Th)
					{
						this.lastError = (Th)ex2;
						return;
					}
					this.lastError = new Th(null, co.xw(ex2), ex2);
				}
			}
		}

		public void x(string connectionStatus, int connectionStatusCode, string connectionStatusMessage)
		{
			if (this.logger != null)
			{
				this.logger.f(2, EY.GY.X(this.connectionId), "ConnectionStatus: " + connectionStatus + 
					" (" + connectionStatusCode + " - " + connectionStatusMessage + ")", new object[0]);
			}
		}

		public void Sd(int status, string desc)
		{
			// The notify listener runs before the disconnect is logged; its exceptions are logged
			// at level 0 and swallowed, so the Disconnected entry is still written.
			try
			{
				if (this.notifyListener != null)
				{
					this.notifyListener.Sd(status, desc);
				}
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.f(0, EY.GY.X(this.connectionId), LID.Q(ex), new object[0]);
				}
			}
			if (this.logger != null)
			{
				this.logger.f(2, EY.GY.X(this.connectionId), 
					"Disconnected (" + status + " - " + desc + ")", new object[0]);
			}
		}

		public void Sn(int errNum, string errText)
		{
			if (this.logger != null)
			{
				this.logger.f(0, EY.GY.X(this.connectionId), 
					"Socket Error (" + errNum + " - " + errText + ")", new object[0]);
			}
		}

		public void A()
		{
		}

		public void SS(string securityStatus)
		{
			if (this.logger != null)
			{
				this.logger.f(3, EY.GY.X(this.connectionId), "SSLStatus: " + securityStatus, new object[0]);
			}
		}

		private string serverCertificate;

		private string sslSetting;

		private int bufferLength;

		private int bufferOffset;

		private LZc dataListener;

		private LZh bytesListener;

		private string logPrefix;

		private string connectionId;

		private fG notifyListener;

		private readonly fE socket;

		/// <summary>
		/// Last failure thrown by a listener in Sc; null until one occurs, and no method here
		/// clears it.
		/// </summary>
		private Th lastError;

		/// <summary>
		/// Optional; every logging call in this class checks it for null first.
		/// </summary>
		private Tc logger = null;

		/// <summary>
		/// Defaults to ss.V, so e can call K and e on it even if uO is never called.
		/// </summary>
		private sL certificateValidator = ss.V;
	}
}
