/*
 * Wraps a CCt object as the byte-stream transport that hYe expects. aV configures the CCt, dl and
 * aR stage outgoing bytes and push them out, and incoming bytes arrive through aO, which dE then
 * drains. aO and dE share m_out under m_syncObject, and aO pulses the monitor so a waiting dE
 * wakes before its 20 ms slice ends. Call e before aV if the client connection should reach the
 * CCt. Call aV before dl, aR or dE, because aV creates both buffers.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

using sx240M;
using vR240M;

namespace fi240Q {
	class CCB : hYe, ChY
	{
		private CCt m_ssh;
		private int    m_timeout;
		private GO    m_in;
		private GO    m_out;
		private int    m_Port;
		private String m_strHost;
		private hIA    m_connectionProps;
		private tj   m_dialogHandler;
		private object m_syncObject = new Object();
		private FY m_clientConnection;

		/// <summary>
		/// ssh may be null, in which case aV builds a CCt from strHost and port; a given instance
		/// is configured as it is.
		/// </summary>
		public CCB(String strHost, int port, hIA conProps, tj dialogHandler, CCt ssh)
		{
			m_strHost = strHost;
			m_Port = port;
			m_connectionProps = conProps;
			m_dialogHandler = dialogHandler;
			m_ssh = ssh;
		}

		public void  e(FY con) {
			m_clientConnection= con;
		}

		public override void aV()
		{
			// Only tW failures during setup are rewrapped as hLC; any other exception leaves aV
			// unchanged.
			try
			{
				m_out = new GO();
				m_in = new GO();
				String strSSLCert, strClientCert, strCertPassword, strCertSubject;
				String firewallHost, firewallUser, firewallPassword, firewallType;
				int firewallPort;

				if (m_ssh == null)
					m_ssh = new CCt(m_strHost, m_Port);

				// The callbacks and dialog handler are attached first, and the client connection
				// only when e has supplied a non-null one.
				m_ssh.Rj(this);

				m_ssh.Rk(m_dialogHandler);

				m_ssh.n();
				if (m_clientConnection != null)
					m_ssh.Ls(m_clientConnection);
				strSSLCert = m_connectionProps.OU("SSLCert");
				strClientCert = m_connectionProps.OU("SSLClientCert");
				strCertSubject = m_connectionProps.OU("SSLClientCertSubject");
				strCertPassword = m_connectionProps.OU("SSLClientCertPassword");

				//Firewall
				firewallHost = m_connectionProps.OU("FirewallServer");
				firewallPort = jF.oX(m_connectionProps.OU("FirewallPort"), 0);
				firewallUser = m_connectionProps.OU("FirewallUser");
				firewallPassword = m_connectionProps.OU("FirewallPassword");
				firewallType = m_connectionProps.OU("FirewallType");

				// Firewall values reach m_ssh only when jF.oI(firewallHost) is false, and the user
				// and password only when jF.oI(firewallUser) is also false. A FirewallType other
				// than none, tunnel, socks4 or socks5 leaves LE uncalled.
				if (!jF.oI(firewallHost))
				{
					m_ssh.LY(firewallHost);
					m_ssh.LR(firewallPort);
					if (!jF.oI(firewallUser))
					{
						m_ssh.LL(firewallUser);
						m_ssh.LW(firewallPassword);
					}
					if (hdP.C(firewallType, "none"))
					{
						m_ssh.LE(0);
					}
					else if (hdP.C(firewallType, "tunnel"))
					{
						m_ssh.LE(1);
					}
					else if (hdP.C(firewallType, "socks4"))
					{
						m_ssh.LE(2);
					}
					else if (hdP.C(firewallType, "socks5"))
					{
						m_ssh.LE(3);
					}
				}
				// A jF.oX result of 30 becomes 30000, the amount dE adds to htM.T() for its
				// deadline.
				m_timeout = jF.oX(m_connectionProps.OU("Timeout"), 30) * 1000;

				int sslClientCertType = jF.MI(m_connectionProps.OU("SSLClientCertType"));

				// Set trust store value
				m_ssh.Rs(strSSLCert);

				// Rs is called unconditionally, but v only when jF.oI(strClientCert) is false.
				if (!jF.oI(strClientCert))
				{
					m_ssh.v(sslClientCertType, strClientCert, strCertPassword, strCertSubject);
				}
				m_ssh.RT("IMPLICIT");
				// Each internalconfig entry, indexes 0 to Of minus 1, is handed to T before the
				// final Lu(true) call.
				if (m_connectionProps.Of("internalconfig") > 0)
				{
					int len = m_connectionProps.Of("internalconfig");
					for (int i = 0; i < len; i++)
					{
						m_ssh.T(m_connectionProps.Ua("internalconfig", i));
					}
				}
				m_ssh.Lu(true);
			}
			catch (tW e)
			{
				throw new hLC(jF.na(e));
			}
		}

		/// <summary>
		/// m_ssh is set to null after F, so a repeated call does nothing and aY then returns false.
		/// Kc also reaches this.
		/// </summary>
		public override void aS() {
			if (m_ssh != null) {
				m_ssh.F();
				m_ssh=null;
			}
		}

		/// <summary>
		/// Polls m_out.r() in Monitor.Wait slices of 20 ms until aO has delivered data or the
		/// deadline passes, then returns res = min(oldSize, r), taken from m_out at offset 0. If
		/// nothing arrived before the deadline, res is 0. Example: 100 bytes waiting with r = 40
		/// gives 40.
		/// </summary>
		public override int dE(byte[] b,int o,int r) {
			int oldSize = m_out.r();
			long t = m_timeout + htM.T();
			while (oldSize==0 && t>htM.T()) {
				lock(m_syncObject) {
					Monitor.Wait(m_syncObject,20);
					oldSize = m_out.r();
				}
			}

			lock(m_syncObject) {
				int res = oldSize>r ? r : oldSize;
				byte[] temp = m_out.n(0,res);
				htM.F(temp,0,b,o,res);
				m_out.Q(0,res);
				return res;
			}
		}

		/// <summary>
		/// Bytes given here go to m_in; aR is the step that passes m_in's content to m_ssh.Rh.
		/// </summary>
		public override void dl(byte[] ba, int io, int ir) {
			try {
				m_in.s(ba, io, ir);
			}
			catch (tW e) {
				throw new hLC(jF.na(e));
			}
		}

		public override void aR() {
			try {
				byte[] ba = m_in.e();

				m_ssh.Rh(ba);
				// m_in.w() is skipped when Rh throws.
				m_in.w();
			}
			catch (Exception e) {
				// Only KQB messages are inspected. One matching a listed connection-failure text
				// becomes a Gj("Transport", message) used as the inner exception of the hLC;
				// otherwise the caught exception itself is the inner one.
				String message = null;
				if (e is KQB)
				{
					message = e.Message;
				}

				Exception toBeThrown = null;

				if (message != null)
				{
					if (message.Equals("Action impossible while not connected."))
					{
						toBeThrown = new Gj("Transport", message);
					}
					else if (message.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
					{
						toBeThrown = new Gj("Transport", message);
					}
					else if (message.StartsWith("Connection failed: An existing connection was forcibly closed") ||
							message.StartsWith("Connection failed: Connection reset by peer"))
					{
						toBeThrown = new Gj("Transport", message);
					}
					else if (message.StartsWith("Connection Closed"))
					{
						toBeThrown = new Gj("Transport", message);
					}
					else if (message.Contains("An established connection was aborted by the software in your host machine"))
					{
						toBeThrown = new Gj("Transport", message);
					}
				}
				throw new hLC(jF.na(e), toBeThrown == null ? e : toBeThrown);
			}
		}

		/// <summary>
		/// Producer side of dE: hands b to m_out.w while holding m_syncObject, then pulses so a
		/// waiting dE resumes early. Always returns true.
		/// </summary>
		public bool aO(byte[] b) {
			lock(m_syncObject) {
				m_out.w(b);
				Monitor.Pulse(m_syncObject);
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
