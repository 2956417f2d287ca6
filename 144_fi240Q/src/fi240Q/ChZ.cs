/*
 * Runs the same buffered transport shape as CCB, but over a CCt it builds itself from the SSH*,
 * firewall and optional SSL connection properties. aV creates a new CCt each time, applies all
 * settings, then calls A and, with UseSSL, g. Received bytes come in through dR into m_in under
 * syncObject and are drained by dE. Outgoing bytes are staged by dl in m_out and passed to
 * m_ssh.Rh by aR. C must run before aV for the client connection to be attached.
 */
using System;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

using sx240M;
using vR240M;

namespace fi240Q {
	class ChZ: hYe, Chx {
		private CCt m_ssh;
		private int    m_timeout;
		private GO    m_in;
		private GO    m_out;
		private int    m_port;
		private string m_strHost;
		private hIA    m_connectionProps;
		private tj   m_dialogHandler;
		private FY m_clientConnection; // For logging particular to the client connection
		private object syncObject = new Object();
		

		public ChZ(String strHost, int port, hIA conProps, tj dialogHandler) {
			m_strHost      = strHost;
			m_port         = port;
			m_connectionProps     = conProps;
			m_dialogHandler = dialogHandler;
		}

		public void  C(FY sqlCon) {
			m_clientConnection = sqlCon;
		}

		public override void aV()
		{
			// Only tW is rewrapped as hLC; any other exception from setup leaves aV unchanged.
			try
			{
				m_out = new GO();
				m_in = new GO();
				// A fresh CCt is created on every aV call, and the dialog handler is attached only
				// when one was given.
				m_ssh = new CCt(m_strHost, m_port);
				m_ssh.u(true);
				m_ssh.Rp(this);

				if (m_clientConnection != null)
				{
					m_ssh.Ls(m_clientConnection);
				}
				if (m_dialogHandler != null)
				{
					m_ssh.Rk(m_dialogHandler);
				}


				// A Verbosity of 5 or more adds LogSSHPackets=true to the configuration and, when
				// UseSSL is set, also leads to a call of n.
				int logFlags = jF.oX(m_connectionProps.OU("Verbosity"), 0);
				string sshHost = m_connectionProps.OU("SSHServer");
				int sshPort = jF.oX(m_connectionProps.OU("SSHPort"), 22);
				String sshUser = m_connectionProps.OU("SSHUser");
				String sshAuthMode = m_connectionProps.OU("SSHAuthMode");
				String sshPassword = m_connectionProps.OU("SSHPassword");
				String sshServerFP = m_connectionProps.OU("SSHServerFingerPrint");
				int sshKeyType = jF.MI(m_connectionProps.OU("SSHClientCertType"));
				String sshClientKeyPath = m_connectionProps.OU("SSHClientCert");
				String sshClientKeyPassword = m_connectionProps.OU("SSHClientCertPassword");
				String sshClientKeySubject = m_connectionProps.OU("SSHClientCertSubject");

				//Firewall
				String fwServer = m_connectionProps.OU("FirewallServer");
				int fwPort = jF.oX(m_connectionProps.OU("FirewallPort"), 0);
				String fwUser = m_connectionProps.OU("FirewallUser");
				String fwPassword = m_connectionProps.OU("FirewallPassword");
				String fwType = m_connectionProps.OU("FirewallType");

				if (!jF.oI(fwServer))
				{
					m_ssh.LY(fwServer);
					m_ssh.LR(fwPort);
					if (!jF.oI(fwUser))
					{
						m_ssh.LL(fwUser);
						m_ssh.LW(fwPassword);
					}
					if (hdP.C(fwType, "none"))
					{
						m_ssh.LE(0);
					}
					else if (hdP.C(fwType, "tunnel"))
					{
						m_ssh.LE(1);
					}
					else if (hdP.C(fwType, "socks4"))
					{
						m_ssh.LE(2);
					}
					else if (hdP.C(fwType, "socks5"))
					{
						m_ssh.LE(3);
					}
				}
				m_timeout = jF.oX(m_connectionProps.OU("Timeout"), 30) * 1000;

				m_ssh.s(sshHost);
				m_ssh.k(sshPort);
				m_ssh.j(sshUser);

				// The password is passed when the auth mode is unset or jF.on matches Password.
				// The server fingerprint below is passed unconditionally.
				if (jF.oI(sshAuthMode) || jF.on("Password",sshAuthMode))
				{
					m_ssh.p(sshPassword);
				}

				m_ssh.h(sshServerFP);

				//turn on logging, and see the packets
				if (logFlags >= 5)
				{
					m_ssh.T("LogSSHPackets=true");
				}

				// A client key is passed only for Public_Key with a non-empty path, and any
				// non-empty auth mode also goes to Ru.
				if(!jF.oI(sshClientKeyPath) && jF.on("Public_Key",sshAuthMode))
				{
					m_ssh.o(sshKeyType, sshClientKeyPath, sshClientKeyPassword, sshClientKeySubject);
				}

                if (!jF.oI(sshAuthMode))
                {
                    m_ssh.Ru(sshAuthMode);
                }
				// SSL
				bool useSSL = jF.oc(m_connectionProps.OU("UseSSL"), false);
				// SSL settings are read and applied only when UseSSL is true, and the mode set
				// here is EXPLICIT where CCB sets IMPLICIT.
				if (useSSL)
				{
					// Set trust store value
					String sTrustStore = (m_connectionProps.OU("SSLCert"));
					String sSSLClientCert = (m_connectionProps.OU("SSLClientCert"));
					String sSSLClientCertSubject = (m_connectionProps.OU("SSLClientCertSubject"));
					String sSSLClientCertPassword = (m_connectionProps.OU("SSLClientCertPassword"));
					int sslClientCertType = jF.MI(m_connectionProps.OU("SSLClientCertType"));

					m_ssh.Rs(sTrustStore);

					if (!jF.oI(sSSLClientCert))
					{
						m_ssh.v(sslClientCertType, sSSLClientCert, sSSLClientCertPassword, sSSLClientCertSubject);
					}
					if (logFlags >= 5)
					{
						m_ssh.n();
					}
					m_ssh.RT("EXPLICIT");
				}
				if (m_connectionProps.Of("internalconfig") > 0)
				{
					int len = m_connectionProps.Of("internalconfig");
					for (int i = 0; i < len; i++)
					{
						m_ssh.T(m_connectionProps.Ua("internalconfig", i));
					}
				}
				m_ssh.Lu(true);

				// A runs only after every setting above, including the internalconfig entries and
				// Lu(true), has been applied; g follows it only when useSSL is true.
				m_ssh.A();

				if (useSSL)
				{
					m_ssh.g();
				}
			}
			catch (tW  e)
			{
				throw new hLC(jF.na(e));
			}
		}

		/// <summary>
		/// Nulls m_ssh after F, so a repeated call does nothing and aY reports false; Kc also
		/// reaches this.
		/// </summary>
		public override void aS() {
			if (m_ssh != null) {
				m_ssh.F();
				m_ssh=null;
			}
		}

		/// <summary>
		/// Polls m_in.r() in Monitor.Wait slices of 20 ms until dR has delivered data or m_timeout
		/// passes, then returns res = min(oldSize, r), which is 0 after a timeout with nothing
		/// received. Example: 10 bytes waiting with r = 512 gives 10.
		/// </summary>
		public override int dE(byte[] b,int o,int r) {
			int oldSize = m_in.r();
			long t = m_timeout + htM.T();
			while (oldSize==0 && t>htM.T()) {
				lock(syncObject) {
					Monitor.Wait(syncObject,20);
					oldSize = m_in.r();
				}
			}

			lock(syncObject) {
				int res = oldSize>r ? r : oldSize;
				byte[] temp = m_in.n(0,res);
				htM.F(temp,0,b,o,res);
				m_in.Q(0,res);
				return res;
			}
		}

		/// <summary>
		/// Bytes go to m_out; aR is the step that passes m_out's content to m_ssh.Rh.
		/// </summary>
		public override void dl(byte[] ba, int io, int ir) {
			try {
				m_out.s(ba, io, ir);
			}
			catch (tW e) {
				throw new hLC(jF.na(e));
			}
		}

		/// <summary>
		/// m_out.w() is skipped when Rh throws. KQB messages matching the listed connection-failure
		/// texts become a Gj("Transport", message) inner exception of the hLC; anything else stays
		/// the inner exception itself.
		/// </summary>
		public override void aR() {
			try {
				byte[] ba = m_out.e();
			
				m_ssh.Rh(ba);
				m_out.w();
			}
			catch (Exception e) {
				String message = null;
				if (e is KQB) {
					message = e.Message;
				}

				Exception toBeThrown = null;

				if (message != null) {
					if (message.Equals("Action impossible while not connected.")) {
						toBeThrown = new Gj("Transport", message);
					} else if (message.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")) {
						toBeThrown = new Gj("Transport", message);
					} else if (message.StartsWith("Connection failed: An existing connection was forcibly closed") ||
							message.StartsWith("Connection failed: Connection reset by peer")) {
						toBeThrown = new Gj("Transport", message);
					} else if (message.StartsWith("Connection Closed")) {
						toBeThrown = new Gj("Transport", message);
					} else if (message.Contains("An established connection was aborted by the software in your host machine")) {
						toBeThrown = new Gj("Transport", message);
					}
				}
				throw new hLC(jF.na(e), toBeThrown == null ? e : toBeThrown);
			}
		}

		/// <summary>
		/// Producer side of dE: passes b, o and o + r to m_in.s while holding syncObject, then
		/// pulses so a waiting dE resumes before its 20 ms slice ends. Always returns true.
		/// </summary>
		public bool dR(byte[] b, int o, int r) {
			lock(syncObject) {
				m_in.s(b, o, o+r);
				Monitor.Pulse(syncObject);
				return true;
			}
		}

		public override bool aY()
		{
			return (m_ssh != null && m_ssh.B());
		}

		protected override void Kc(bool d) {
			aS();
		}
	}
}
