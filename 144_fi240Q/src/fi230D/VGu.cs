/*
 * Carries byte traffic over a VzV client configured for SSL in AUTOMATIC mode, with an optional
 * firewall or proxy and no SSH settings. A client passed to the constructor is reused; otherwise
 * it creates one from host and port. Writes gather in outBuffer until ie sends them through
 * client.rw. Incoming arrays reach inBuffer through ii, which pulses syncLock for a cP that waits
 * up to the timeout.
 */
namespace fi230D
{
	using System;

	internal class VGu : VMR, VGM
	{
		private VzV client;
		private int timeoutMillis;
		private Et outBuffer;
		private Et inBuffer;
		private int port;
		private string host;
		private VLD properties;
		private Xf extension;
		private oE options;
		private Object syncLock = new Object();

		/// <summary>
		/// client may be null, in which case it creates one.
		/// </summary>
		public VGu(string host, int port, VLD properties, oE options, VzV client)
		{
			this.host = host;
			this.port = port;
			this.properties = properties;
			this.options = options;
			this.client = client;
		}

		public void T(Xf value)
		{
			this.extension = value;
		}

		public override void it()
		{
			try
			{
				this.outBuffer = new Et();
				this.inBuffer = new Et();
				if (this.client == null)
				{
					this.client = new VzV(this.host, this.port);
				}
				// rO, z and C are called on the client before the extension and options below are
				// applied.
				this.client.rO(this);
				this.client.z(this.options);
				this.client.C();

				if (this.extension != null)
				{
					this.client.rz(this.extension);
				}
				if (this.options != null)
				{
					this.client.z(this.options);
				}
				string sslCert = this.properties.um("SSLCert");
				string sslClientCert = this.properties.um("SSLClientCert");
				string sslClientCertSubject = this.properties.um("SSLClientCertSubject");
				string sslClientCertPassword = this.properties.um("SSLClientCertPassword");
				string logFile = this.properties.um("Logfile");

				string firewallServer = this.properties.um("FirewallServer");
				int firewallPort = Kj.ti(this.properties.um("FirewallPort"), 0);
				string firewallUser = this.properties.um("FirewallUser");
				string firewallPassword = this.properties.um("FirewallPassword");
				string firewallType = this.properties.um("FirewallType");
				// Firewall handling is the same as in VGR: it applies only when FirewallServer is
				// set, and none to socks5 map to 0 to 3.
				if (!Kj.mI(firewallServer))
				{
					this.client.rG(firewallServer);
					this.client.rN(firewallPort);
					if (!Kj.mI(firewallUser))
					{
						this.client.rV(firewallUser);
						this.client.rE(firewallPassword);
					}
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
				// Timeout is in seconds and is 30 when unset.
				this.timeoutMillis = Kj.ti(this.properties.um("Timeout"), 30) * 1000;
				int sslClientCertType = Kj.dI(this.properties.um("SSLClientCertType"));
				this.client.rk(logFile);
				this.client.M(sslCert);
				// A client certificate is set only when SSLClientCert is given.
				if (!Kj.mI(sslClientCert))
				{
					this.client.C(sslClientCertType, sslClientCert, sslClientCertPassword, sslClientCertSubject);
				}
				this.client.rb("AUTOMATIC");
				if (this.properties.ud("internalconfig") > 0)
				{
					int configCount = this.properties.ud("internalconfig");
					for (int index = 0; index < configCount; index++)
					{
						this.client.V(this.properties.jr("internalconfig", index));
					}
				}
				// rM(true) is the last step; no T call follows here, unlike VGR.
				this.client.rM(true);
			}
			catch (ow error)
			{
				throw new VDs(Kj.kh(error));
			}
		}

		public override void ix()
		{
			if (this.client != null)
			{
				this.client.V();
				this.client = null;
			}
		}

		public override int cP(byte[] buffer, int offset, int length)
		{
			int available = this.inBuffer.J();
			// The deadline is fixed once; the call waits in 20 ms steps that a Pulse from ii can
			// cut short.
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
					// After the deadline with nothing buffered, count is 0 and the call returns 0.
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
				// Only HKR messages are inspected, and the listed connection-loss texts become an
				// EG with category Transport as the inner exception of the VDs.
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

		public bool ii(byte[] data)
		{
			lock (syncLock)
			{
				// Unlike Aj in VGR, the whole data array goes to inBuffer in one call, under the
				// lock that cP reads with.
				this.inBuffer.J(data);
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
