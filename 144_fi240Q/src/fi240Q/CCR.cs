/*
 * Presents an SSH channel through the same CCd contract that the socket-based CCU implements, with
 * an optional TLS layer run over that channel. Most setters pass straight to the Kst client, while
 * host, port, fingerprint and certificate values are only stored here and read later. Callers set
 * the host and port with iX and ib before iN opens the channel. Settings from aG and Ja must come
 * before ii, because the nested Gh reads them once when it is built. Outgoing bytes leave through
 * dO and incoming channel data arrives at Xi; both take the TLS path whenever a tunnel exists.
 */
using fi240Q;
using System;
using System.Threading;
namespace fi240Q
{
	internal sealed class CCR : CCQ, CCd
	{
		public CCR()
		{
			// The Kst client is created once and given this instance; every channel, setting and
			// disposal call below goes through it.
			this.sshClient = new Kst(this);
		}

		public void r(string value)
		{
			this.sshClient.oK(value);
		}

		public void p(int value)
		{
			this.sshClient.oV(value);
		}

		public void v(string value)
		{
			this.sshClient.od(value);
		}

		public void y(string value)
		{
			this.sshClient.oo(value);
		}

		/// <summary>
		/// Stored for W. A null or empty value accepts any host key, and "*" also accepts any;
		/// otherwise the server's fingerprint must match.
		/// </summary>
		public void g(string fingerprint)
		{
			this.hostKeyFingerprint = fingerprint;
		}

		/// <summary>
		/// Sends the whole array through dO, so a null array throws here.
		/// </summary>
		public void iJ(byte[] data)
		{
			this.dO(data, 0, data.Length);
		}

		public void iq(string value)
		{
		}

		public void iW(int value)
		{
		}

		public void id(string value)
		{
			this.sshClient.L(value);
		}

		public void iE(int value)
		{
			this.sshClient.I(value);
		}

		public void il(string value)
		{
			this.sshClient.n(value);
		}

		public void iP(string value)
		{
			this.sshClient.A(value);
		}

		public void iU(int value)
		{
			this.sshClient.u(value);
		}

		public bool iO()
		{
			bool result = this.sshClient.MXX();
			return result;
		}

		public void @if(bool value)
		{
			this.sshClient.o(value);
		}

		public void iM(ChY handler)
		{
			this.dataHandler = handler;
		}

		public void iM(Chx handler)
		{
			this.streamHandler = handler;
		}

		/// <summary>
		/// Closes the channel only if iN opened one, then calls MXY on the client. channelId is not
		/// cleared, so a later iN will not open a new channel.
		/// </summary>
		public void iG()
		{
			bool flag = this.channelId != null;
			if (flag)
			{
				this.sshClient.of(this.channelId);
			}
			this.sshClient.MXY();
		}

		public int iH()
		{
			int result = this.sshClient.MXb();
			return result;
		}

		public void iK()
		{
			this.sshClient.MXt();
		}

		/// <summary>
		/// Wakes every thread waiting on the sshClient monitor. The lock is required because
		/// Monitor.PulseAll throws SynchronizationLockException when the caller does not hold it.
		/// </summary>
		public void ia()
		{
			lock (this.sshClient)
			{
				Monitor.PulseAll(this.sshClient);
			}
		}

		public void iX(string host)
		{
			this.remoteHost = host;
		}

		public void ib(int port)
		{
			this.remotePort = port;
		}

		/// <summary>
		/// Builds the TLS layer on the first call and reuses it afterwards. Gh copies the
		/// protocols, host name, packet logging and client certificate when it is constructed, so
		/// later aG or Ja calls do not reach an existing tunnel. Once tlsTunnel is set, dO and Xi
		/// send all traffic through it.
		/// </summary>
		public void ii()
		{
			bool flag = this.tlsTunnel == null;
			if (flag)
			{
				this.tlsTunnel = new CCR.Gh(this);
			}
			this.tlsTunnel.Q();
		}

		public void iN()
		{
			bool flag = null == this.channelId;
			if (flag)
			{
				this.channelId = this.sshClient.v(this.remoteHost, this.remotePort, "127.0.0.1", 0);
			}
		}

		public int iZ()
		{
			int result = 0;
			return result;
		}

		public void Nc()
		{
			this.sshClient.Dispose();
		}

		public string NM()
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Returns the error that W records on a fingerprint mismatch, or null when W has recorded
		/// none.
		/// </summary>
		public tW NJ()
		{
			tW result = this.lastError;
			return result;
		}

		/// <summary>
		/// Logs the outgoing slice when a logger is set, then routes it. With a TLS tunnel the
		/// bytes go to Gh.C. Otherwise they are written to the SSH channel named by channelId,
		/// which iN must have set first.
		/// </summary>
		public void dO(byte[] data, int offset, int count)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(3, dW.tP.JV(this.connectionId), "Send Begin.", new object[0]);
				this.logger.f(3, dW.tP.JV(this.connectionId), "Send Data Length: " + count, new object[0]);
				this.logger.l(5, dW.tP.JV(this.connectionId), data, offset, count);
			}
			flag = this.tlsTunnel != null;
			if (flag)
			{
				this.tlsTunnel.C(data, offset, count);
			}
			else
			{
				this.sshClient.r(this.channelId, data, offset, count);
			}
		}

		/// <summary>
		/// Handles two settings itself and forwards the rest. A setting containing LogSSLPackets
		/// sets logSslPackets and is still forwarded, so "LogSSLPackets=True" returns whatever
		/// sshClient.oR returns. A setting containing SSLEnabledProtocols= is parsed into
		/// sslProtocols from the text past the prefix length, is not forwarded, and returns "". A
		/// tW from that parse leaves sslProtocols unchanged. A null setting is forwarded.
		/// </summary>
		public string aG(string setting)
		{
			string result;
			bool flag = setting == null || setting.IndexOf("LogSSLPackets") == -1;
			if (!flag)
			{
				this.logSslPackets = true;
			}
			flag = (setting == null || setting.IndexOf("SSLEnabledProtocols=") == -1);
			if (flag)
			{
				result = this.sshClient.oR(setting);
			}
			else
			{
				try
				{
					this.sslProtocols = jF.oX(hdP.h(setting, "SSLEnabledProtocols=".Length), this.sslProtocols);
				}
				catch (tW)
				{
				}
				result = "";
			}
			return result;
		}

		public void aH(bool value)
		{
		}

		/// <summary>
		/// Zero is ignored, so the client keeps its current value.
		/// </summary>
		public void aK(int value)
		{
			bool flag = value == 0;
			if (!flag)
			{
				this.sshClient.oM(value);
			}
		}

		/// <summary>
		/// Stores the client certificate for the TLS layer only. Gh applies it at construction,
		/// guarded by jF.oI on certStore, while JZ passes a certificate straight to the SSH client.
		/// </summary>
		public void Ja(int storeType, string store, string password, string subject)
		{
			this.certStoreType = storeType;
			this.certStore = store;
			this.certPassword = password;
			this.certSubject = subject;
		}

		public void aa(string certificate)
		{
			this.serverCertificate = certificate;
		}

		public void JZ(int storeType, string store, string password, string subject)
		{
			this.sshClient.p(storeType, store, password, subject);
		}

		public void j(string value)
		{
			this.sshClient.s(value);
		}

		public void ai(tj logger)
		{
			this.logger = logger;
		}

		public void aN(string value)
		{
		}

		public void aZ(CF validator)
		{
			this.certificateValidator = validator;
		}

		/// <summary>
		/// A null id is ignored, which keeps the previous value used to tag every log line.
		/// </summary>
		public void ic(string connectionId)
		{
			bool flag = connectionId != null;
			if (flag)
			{
				this.connectionId = connectionId;
			}
		}

		public void XH(int code, string description)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(2, dW.tF.JV(this.connectionId), "Connected (" + code + " - " + description + ")", new object[0]);
			}
		}

		public void dK(string connectionEvent, int code, string description)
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

		public void XK(int code, string description)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(2, dW.tF.JV(this.connectionId), "Disconnected (" + code + " - " + description + ")", new object[0]);
			}
		}

		public void Xa(int code, string description)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(0, dW.tF.JV(this.connectionId), "Socket Error (" + code + " - " + description + ")", new object[0]);
			}
		}

		public void da(int level, string source, string message)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(4, dW.tF.JV(this.connectionId), message, new object[0]);
			}
		}

		public void iV(string channel)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(3, dW.tF.JV(this.connectionId), "SSHChannelClosed: " + channel, new object[0]);
			}
		}

		/// <summary>
		/// Receives data from the SSH channel. With no tunnel, the raw bytes are logged and handed
		/// to dataHandler if it is set, otherwise to streamHandler. With a tunnel, the bytes go
		/// unlogged to Gh.w, and Gh.dN later logs what it delivers. Handler exceptions are logged
		/// and not rethrown.
		/// </summary>
		public void Xi(string channel, byte[] data)
		{
			bool flag = this.logger != null && this.tlsTunnel == null;
			if (flag)
			{
				this.logger.f(4, dW.tc.JV(this.connectionId), "SSHChannelData:[" + channel + "]", new object[0]);
				this.logger.f(4, dW.tc.JV(this.connectionId), "Length: " + ((data == null) ? 0 : data.Length), new object[0]);
				this.logger.l(5, dW.tc.JV(this.connectionId), data, 0, data.Length);
			}
			flag = (this.tlsTunnel != null);
			if (flag)
			{
				this.tlsTunnel.w(data, 0, data.Length);
			}
			else
			{
				flag = (this.dataHandler != null);
				if (flag)
				{
					try
					{
						this.dataHandler.aO(data);
					}
					catch (Exception ex)
					{
						if (this.logger != null)
						{
							this.logger.f(4, dW.tc.JV(this.connectionId), "SSHChannelData," + jF.na(ex), new object[0]);
						}
					}
				}
				else
				{
					flag = (this.streamHandler != null);
					if (flag)
					{
						try
						{
							this.streamHandler.dR(data, 0, data.Length);
						}
						catch (Exception ex2)
						{
							if (this.logger != null)
							{
								this.logger.f(4, dW.tc.JV(this.connectionId), "SSHChannelData," + jF.na(ex2), new object[0]);
							}
						}
					}
				}
			}
		}

		public void iS(string channel)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(3, dW.tF.JV(this.connectionId), "SSHChannelEOF:" + channel, new object[0]);
			}
		}

		public void iR(string channel)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(3, dW.tF.JV(this.connectionId), "SSHChannelOpened:" + channel, new object[0]);
			}
		}

		public void Ji(string first, string second, byte[] data, bool[] accept)
		{
		}

		public void iO(string value)
		{
		}

		public void JN(string first, string second, byte[] data, bool[] accept)
		{
		}

		public void di(string first, string second, byte[] data)
		{
		}

		public void iG(string[] values)
		{
		}

		public void Mc(string first, string second, string third, string[] values, bool flagValue)
		{
		}

		/// <summary>
		/// Decides on the server's host key by writing accept[0]. If hostKeyFingerprint is null or
		/// empty, the key is accepted. If jF.on matches the configured value to "*", it is also
		/// accepted. If jF.on finds the configured value different from fingerprint, the key is
		/// rejected and a FUN error is stored in lastError for NJ. A match is accepted.
		/// </summary>
		public void W(byte[] hostKey, string fingerprint, string fingerprintSha1, string keyAlgorithm, string certSubject, string certIssuer, bool[] accept)
		{
			bool flag = this.hostKeyFingerprint != null && this.hostKeyFingerprint.Length > 0;
			if (flag)
			{
				flag = jF.on("*", this.hostKeyFingerprint);
				if (flag)
				{
					accept[0] = true;
				}
				else
				{
					flag = !jF.on(this.hostKeyFingerprint, fingerprint);
					if (flag)
					{
						this.lastError = new FUN("SSHFingerprintCert", jF.dV("The sever’s host key does not match the RSA2 key fingerprint configured in the connection. The fingerprint of the key from the server is: <{0}>. Please set the fingerprint connection property appropriately to connect.", fingerprint));
						accept[0] = false;
					}
					else
					{
						accept[0] = true;
					}
				}
			}
			else
			{
				accept[0] = true;
			}
		}

		public void iH(string message)
		{
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.f(3, dW.tF.JV(this.connectionId), "SSHStatus: " + message, new object[0]);
			}
		}

		private readonly Kst sshClient;

		private ChY dataHandler;

		private Chx streamHandler;

		private tj logger;

		/// <summary>
		/// The channel handle returned by iN, null until then. dO and Gh.dZ both use it as the key
		/// when writing.
		/// </summary>
		private string channelId;

		private string connectionId;

		private string remoteHost;

		private int remotePort;

		private string hostKeyFingerprint;

		private tW lastError;

		private int certStoreType;

		private string certStore;

		private string certPassword;

		private string certSubject;

		private string serverCertificate;

		private bool logSslPackets;

		/// <summary>
		/// Created lazily by ii; once it exists, dO and Xi switch to the TLS path.
		/// </summary>
		private CCR.Gh tlsTunnel;

		/// <summary>
		/// The default validator, replaced through aZ and consulted in Gh.MJ.
		/// </summary>
		private CF certificateValidator = Ch.Y;

		/// <summary>
		/// Default value, overwritten by an SSLEnabledProtocols= setting in aG and read once by the
		/// Gh constructor.
		/// </summary>
		private int sslProtocols = 4032;

		/// <summary>
		/// A TLS client built on KsP, which is given this instance twice. C and w feed bytes into
		/// KsP. dZ writes bytes to the owner's SSH channel, and dN passes bytes to the owner's
		/// streamHandler.
		/// </summary>
		private sealed class Gh : CCM
		{
			public Gh(CCR owner)
			{
				this.owner = owner;
				this.tlsSocket = new KsP(this, this);
				this.tlsSocket.o(true);
				this.tlsSocket.j(owner.sslProtocols);
				this.tlsSocket.s("*");
				// The host name and session options are fixed here for the life of this tunnel.
				this.tlsSocket.e("HostName=" + owner.remoteHost);
				this.tlsSocket.e("SSLIncludeCertChain=True");
				this.tlsSocket.e("ReuseSSLSession=False");
				bool flag = owner.logSslPackets;
				if (flag)
				{
					this.tlsSocket.e("LogSSLPackets=True");
				}
				flag = !jF.oI(owner.certStore);
				if (flag)
				{
					this.tlsSocket.L(owner.certStoreType, owner.certStore, owner.certPassword, owner.certSubject);
				}
				// Passes the owner's serverCertificate setting to the socket through CC.h, along
				// with the logger and connection id for its messages.
				CC.h(owner.serverCertificate, this.tlsSocket, owner.logger, owner.connectionId);
			}

			public void Q()
			{
				this.tlsSocket.D();
			}

			public void C(byte[] data, int offset, int count)
			{
				this.tlsSocket.A(data, offset, count, 1);
			}

			public void w(byte[] data, int offset, int count)
			{
				this.tlsSocket.u(data, offset, count);
			}

			/// <summary>
			/// Delivers bytes only to the owner's streamHandler, never to dataHandler. Any
			/// exception is logged and not rethrown.
			/// </summary>
			public void dN(byte[] data, int offset, int count)
			{
				bool flag = this.owner.logger != null;
				if (flag)
				{
					this.owner.logger.f(4, dW.tc.JV(this.owner.connectionId), "Length: " + count, new object[0]);
					this.owner.logger.f(4, dW.tc.JV(this.owner.connectionId), "SSHChannelData:[" + this.owner.channelId + "]", new object[0]);
					this.owner.logger.l(5, dW.tc.JV(this.owner.connectionId), data, offset, count);
				}
				try
				{
					this.owner.streamHandler.dR(data, offset, count);
				}
				catch (Exception ex)
				{
					flag = (this.owner.logger != null);
					if (flag)
					{
						this.owner.logger.f(4, dW.tc.JV(this.owner.connectionId), "SSHChannelData," + jF.na(ex), new object[0]);
					}
				}
			}

			public void XN(int code, string description)
			{
				bool flag = this.owner.logger != null;
				if (flag)
				{
					this.owner.logger.f(0, dW.tc.JV(this.owner.connectionId), "SSL|Tls error with code " + code + ", " + description, new object[0]);
				}
			}

			public void MM(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
			{
			}

			public void Nq()
			{
			}

			/// <summary>
			/// Copies the slice into a new array of exactly count bytes, because sshClient.C takes
			/// a whole array, then writes it to the owner's channel.
			/// </summary>
			public void dZ(byte[] data, int offset, int count)
			{
				byte[] array = new byte[count];
				htM.F(data, offset, array, 0, count);
				this.owner.sshClient.C(this.owner.channelId, array);
			}

			public void NW()
			{
			}

			/// <summary>
			/// Checks the server certificate in two stages. If the validator's N() is false and
			/// nothing has accepted yet, CC.F compares certEncoded with the owner's
			/// serverCertificate and may set accept[0]. A tW there is logged and leaves the
			/// decision unchanged. The validator's d then always runs last on the same accept
			/// array, and the outcome is logged with subject, issuer and status.
			/// </summary>
			public void MJ(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
			{
				try
				{
					bool flag = !this.owner.certificateValidator.N() && !accept[0];
					if (flag)
					{
						accept[0] = CC.F(jF.tE(this.owner.serverCertificate), this.owner.logger, certEncoded, accept[0]);
					}
				}
				catch (tW ex)
				{
					bool flag2 = this.owner.logger != null;
					if (flag2)
					{
						this.owner.logger.f(0, dW.tc.JV(this.owner.connectionId), hGW.r(ex), new object[0]);
					}
				}
				this.owner.certificateValidator.d(this.owner.logger, certEncoded, this.tlsSocket, accept);
				bool flag3 = this.owner.logger != null;
				if (flag3)
				{
					this.owner.logger.f(2, dW.tc.JV(this.owner.connectionId), "SSLServerAuthentication", new object[0]);
					flag3 = !jF.oI(this.owner.serverCertificate);
					if (flag3)
					{
						this.owner.logger.f(3, dW.tc.JV(this.owner.connectionId), "User Authorized SSL Cert: [" + this.owner.serverCertificate + "]", new object[0]);
					}
					this.owner.logger.f(3, dW.tc.JV(this.owner.connectionId), "Server Cert: [" + jF.ng(certEncoded) + "]", new object[0]);
					this.owner.logger.f(3, dW.tc.JV(this.owner.connectionId), "Subject: " + subject, new object[0]);
					this.owner.logger.f(3, dW.tc.JV(this.owner.connectionId), "Issuer: " + issuer, new object[0]);
					this.owner.logger.f(3, dW.tc.JV(this.owner.connectionId), "Status: " + status, new object[0]);
					this.owner.logger.f(3, dW.tc.JV(this.owner.connectionId), "Accept: " + (accept[0] ? "true" : "false"), new object[0]);
				}
			}

			public void iK(string message)
			{
				bool flag = this.owner.logger != null;
				if (flag)
				{
					this.owner.logger.f(3, dW.tF.JV(this.owner.connectionId), "fireSSLStatus:" + message, new object[0]);
				}
			}

			private readonly KsP tlsSocket;

			private CCR owner;
		}
	}
}
