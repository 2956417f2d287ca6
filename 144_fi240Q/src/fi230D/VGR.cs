/*
 * Carries byte traffic over a VzV client that is configured from named properties. The properties
 * cover SSH tunnelling, an optional firewall or proxy, and optional explicit SSL. it builds the
 * client and both buffers, and must run before any read or write. cZ only gathers bytes in
 * outBuffer, and ie sends them through client.rw. Incoming bytes enter inBuffer through Aj, which
 * pulses syncLock, while cP waits on the same lock until data arrives or the timeout passes.
 */
namespace fi230D
{
	using System;

	internal class VGR : VMR, VGy
	{
		private VzV client;
		/// <summary>
		/// Set in it from the Timeout property, in milliseconds.
		/// </summary>
		private int timeoutMillis;
		private Et outBuffer;
		private Et inBuffer;
		private int port;
		private string host;
		private VLD properties;
		private oE options;
		private Xf extension;
		/// <summary>
		/// Guards inBuffer between Aj and cP, and is the monitor cP waits on.
		/// </summary>
		private Object syncLock = new Object();

		public VGR(string host, int port, VLD properties, oE options)
		{
			this.host = host;
			this.port = port;
			this.properties = properties;
			this.options = options;
		}

		/// <summary>
		/// Only has an effect if called before it, which passes extension to the client.
		/// </summary>
		public void f(Xf value)
		{
			this.extension = value;
		}

		public override void it()
		{
			int verbosity;
			string logFile;
			string sshServer;
			int sshPort;
			string sshUser;
			string sshAuthMode;
			string sshPassword;
			string sshFingerprint;
			int sshCertType;
			string sshCert;
			string sshCertPassword;
			string sshCertSubject;
			string firewallServer;
			int firewallPort;
			string firewallUser;
			string firewallPassword;
			string firewallType;
			try
			{
				this.outBuffer = new Et();
				this.inBuffer = new Et();
				this.client = new VzV(this.host, this.port);
				this.client.O(true);
				this.client.rS(this);
				if (this.extension != null)
				{
					this.client.rz(this.extension);
				}
				if (this.options != null)
				{
					this.client.z(this.options);
				}

				// Numeric settings pass a fallback to Kj.ti: 0 for Verbosity and FirewallPort, and
				// 22 for SSHPort.
				verbosity = Kj.ti(this.properties.um("Verbosity"), 0);
				logFile = this.properties.um("Logfile");
				sshServer = this.properties.um("SSHServer");
				sshPort = Kj.ti(this.properties.um("SSHPort"), 22);
				sshUser = this.properties.um("SSHUser");
				sshAuthMode = this.properties.um("SSHAuthMode");
				sshPassword = this.properties.um("SSHPassword");
				sshFingerprint = this.properties.um("SSHServerFingerPrint");
				sshCertType = Kj.dI(this.properties.um("SSHClientCertType"));
				sshCert = this.properties.um("SSHClientCert");
				sshCertPassword = this.properties.um("SSHClientCertPassword");
				sshCertSubject = this.properties.um("SSHClientCertSubject");

				firewallServer = this.properties.um("FirewallServer");
				firewallPort = Kj.ti(this.properties.um("FirewallPort"), 0);
				firewallUser = this.properties.um("FirewallUser");
				firewallPassword = this.properties.um("FirewallPassword");
				firewallType = this.properties.um("FirewallType");
				// Firewall settings are applied only when FirewallServer is given, and user and
				// password only when FirewallUser is given.
				if (!Kj.mI(firewallServer))
				{
					this.client.rG(firewallServer);
					this.client.rN(firewallPort);
					if (!Kj.mI(firewallUser))
					{
						this.client.rV(firewallUser);
						this.client.rE(firewallPassword);
					}
					// FirewallType none, tunnel, socks4 and socks5 map to 0 to 3 for rf; any other
					// value leaves rf uncalled.
					if (VVj.M(firewallType, "none"))
					{
						this.client.rf(0);
					}
					else if (VVj.M(firewallType, "tunnel"))
					{
						this.client.rf(1);
					}
					else if (VVj.M(firewallType, "socks4"))
					{
						this.client.rf(2);
					}
					else if (VVj.M(firewallType, "socks5"))
					{
						this.client.rf(3);
					}
				}
				// Timeout is in seconds and is 30 when unset, so the default wait in cP is 30000
				// ms.
				this.timeoutMillis = Kj.ti(this.properties.um("Timeout"), 30) * 1000;
				this.client.rk(logFile);
				this.client.S(sshServer);
				this.client.w(sshPort);
				this.client.b(sshUser);
				// A password is sent when SSHAuthMode is empty or Password; a client certificate
				// is sent only when SSHClientCert is set and the mode is Public_Key.
				if (Kj.mI(sshAuthMode) || Kj.te("Password", sshAuthMode))
				{
					this.client.G(sshPassword);
				}
				this.client.N(sshFingerprint);
				// Verbosity 5 or more turns on SSH packet logging.
				if (verbosity >= 5)
				{
					this.client.V("LogSSHPackets=true");
				}
				if (!Kj.mI(sshCert) && Kj.te("Public_Key", sshAuthMode))
				{
					this.client.R(sshCertType, sshCert, sshCertPassword, sshCertSubject);
				}
				if (!Kj.mI(sshAuthMode))
				{
					this.client.f(sshAuthMode);
				}
				// With UseSSL true the client gets SSLCert, any client certificate and mode
				// EXPLICIT before connecting, and b is called after T.
				bool useSsl = Kj.tP(this.properties.um("UseSSL"), false);
				if (useSsl)
				{
					string sslCert = this.properties.um("SSLCert");
					string sslClientCert = this.properties.um("SSLClientCert");
					string sslClientCertSubject = this.properties.um("SSLClientCertSubject");
					string sslClientCertPassword = this.properties.um("SSLClientCertPassword");
					int sslClientCertType = Kj.dI(this.properties.um("SSLClientCertType"));
					this.client.M(sslCert);
					if (!Kj.mI(sslClientCert))
					{
						this.client.C(sslClientCertType, sslClientCert, sslClientCertPassword, sslClientCertSubject);
					}
					if (verbosity >= 5)
					{
						this.client.C();
					}
					this.client.rb("EXPLICIT");
				}
				// Each internalconfig entry is passed to client.V in index order, after all the
				// named settings.
				if (this.properties.ud("internalconfig") > 0)
				{
					int configCount = this.properties.ud("internalconfig");
					for (int index = 0; index < configCount; index++)
					{
						this.client.V(this.properties.jr("internalconfig", index));
					}
				}
				// rM and T come last so every setting above is in place first.
				this.client.rM(true);
				this.client.T();
				if (useSsl)
				{
					this.client.b();
				}
			}
			catch (ow error)
			{
				// Only ow failures are wrapped in VDs; any other exception passes through
				// unchanged.
				throw new VDs(Kj.kh(error));
			}
		}

		public override void ix()
		{
			if (this.client != null)
			{
				// After this, iu returns false and a second call does nothing.
				this.client.V();
				this.client = null;
			}
		}

		public override int cP(byte[] buffer, int offset, int length)
		{
			int available = this.inBuffer.J();
			// The deadline is fixed once, so a call waits at most about timeoutMillis in total, in
			// 20 ms waits that a Pulse from Aj can cut short.
			long deadline = this.timeoutMillis + VXM.w();
            while (true)
            {
                if (available == 0 && deadline > VXM.w())
                {
                    lock (syncLock)
                    {
                        System.Threading.Monitor.Wait(syncLock, 20);
                        available = inBuffer.J();
                    }
                    continue;
                }
                else break;
            }


			{
				lock (syncLock)
				{
					// After the deadline with inBuffer still empty, count is 0 and the call
					// returns 0; otherwise it returns at most length bytes, taken from position 0
					// of inBuffer.
					int count = available > length ? length : available;
					byte[] chunk = this.inBuffer.a(0, count);
					VXM.X(chunk, 0, buffer, offset, count);
					this.inBuffer.b(0, count);
					return count;
				}
			}
		}

		public override void cZ(byte[] buffer, int offset, int length)
		{
			try
			{
				// Nothing reaches the client until ie runs.
				this.outBuffer.k(buffer, offset, length);
			}
			catch (ow error)
			{
				throw new VDs(Kj.kh(error));
			}
		}

		public override void ie()
		{
			try
			{
				byte[] pending = this.outBuffer.a();
				this.client.rw(pending);
				this.outBuffer.b();
			}
			catch (System.Exception error)
			{
				// Only HKR messages are inspected. The listed connection-loss texts become an EG
				// with category Transport, which is used as the inner exception of the VDs in
				// place of the original error.
				string message = null;
				if (error is HKR)
				{
					message = error.Message;
				}
				System.Exception transportError = null;
				if (message != null)
				{
					if (message.Equals("Action impossible while not connected."))
					{
						transportError = new EG("Transport", message);
					}
					else if (message.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
					{
						transportError = new EG("Transport", message);
					}
					else if (message.StartsWith("Connection failed: An existing connection was forcibly closed") || message.StartsWith("Connection failed: Connection reset by peer"))
					{
						transportError = new EG("Transport", message);
					}
					else if (message.StartsWith("Connection Closed"))
					{
						transportError = new EG("Transport", message);
					}
					else if (message.Contains("An established connection was aborted by the software in your host machine"))
					{
						transportError = new EG("Transport", message);
					}
				}
				throw new VDs(Kj.kh(error), transportError != null ? transportError : error);
			}
		}

		public bool Aj(byte[] buffer, int offset, int length)
		{
			lock (syncLock)
			{
				// Holding syncLock while adding keeps cP from reading inBuffer mid-update, and
				// Pulse wakes one waiting cP early.
				this.inBuffer.k(buffer, offset, offset + length);
				System.Threading.Monitor.Pulse(syncLock);
				return true;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool iu()
		{
			// False before it has run and after ix.
			bool connected = this.client != null && this.client.R();
			return connected;
		}

		protected override void eW(bool disposing)
		{
			// Disposal always runs ix, whatever the value of disposing.
			this.ix();
		}
	}
}
