/*
 * Runs a TLS session inside the login exchange. The constructor configures the XaS engine from
 * settings, and rO starts the handshake. The engine calls gy with outgoing bytes. In states 0 and
 * 1, gy sends those bytes through connection.DM as type 18 and feeds the reply back to the engine
 * with U. Once the state reaches 3, gy sends engine output with connection.gr. gH and gk pass
 * application data to and from the engine, and gT hands incoming data to the dispatcher set by yc.
 * e decides whether to accept the certificate, using settings.s.
 */
using System;

namespace ruo220N
{
	internal sealed class UlX : Uln, UlU
	{
		private readonly XaS tls;
		private readonly UeD connection;
		private readonly UHn settings;
		private readonly aa logger;

		private String logId;
		private UlQ dispatcher;

		/// <summary>
		/// The state is 0 before any reply and 1 after the first reply. It is 2 while the second
		/// reply is fed, and 3 afterwards.
		/// </summary>
		private int state;

		private static int StateInitial = 0;
		private static int StateFirstHandshake = 1;
		private static int StateSecondHandshake = 2;
		private static int StateConnected = 3;

		public UlX(UeD connection, UHn settings)
		{
			this.connection = connection;
			this.logId = connection.T;
			this.logger = connection.G;
			this.settings = settings;

			this.tls = new XaS(this, this);
			tls.P(true);
			tls.a(4032);
			tls.f("*");
			tls.q("HostName=" + settings.i);
			tls.q("SSLIncludeCertChain=True");
			tls.q("ReuseSSLSession=False");
			// A daw level of 5 or above enables engine debugging.
			if (settings.daw >= 5) tls.q("DebugEnabled=True");
			// The client certificate fields b, a, e and P are passed only when a is not empty
			// according to Sc.Cu.
			if (!Sc.Cu(settings.a))
			{
				tls.B(settings.b, settings.a, settings.e, settings.P);
			}
			if (!Sc.Cu(settings.s)) /// SSLServerCACerts
			{
				tls.q("SSLServerCACerts=" + Sc.Cw(settings.s));
			}
			this.state = StateInitial;
		}

		public void rO()
		{
			this.tls.K();
		}

		public void gH(byte[] buffer, int offset, int count)
		{
			// Every data path requires state 3 and throws until the second handshake reply has
			// been fed.
			if (this.state != StateConnected)
				throw new System.Exception("The Tls handshake process has not been finished.");
			if (this.logger != null)
			{
				this.logger.D(3, this.logId, "Send Begin - Length: " + count, "TCP", "SENT");
				this.logger.p(5, this.logId, buffer, offset, count, "TCP", "SENT");
			}
			this.tls.x(buffer, offset, count, 1);
			if (this.logger != null) this.logger.D(3, this.logId, "Send End.", "TCP", "SENT");
		}

		public void gk(byte[] buffer, int offset, int count)
		{
			if (this.state != StateConnected)
				throw new System.Exception("The Tls handshake process has not been finished.");
			this.tls.U(buffer, offset, count);
		}

		public void yc(UlQ dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public void gT(byte[] buffer, int offset, int count)
		{
			if (this.state != StateConnected)
				throw new System.Exception("The Tls handshake process has not been finished.");
			// Received data has nowhere to go until yc sets a dispatcher.
			if (this.dispatcher == null)
				throw new System.Exception("The Dispatcher has not been set.");
			if (this.logger != null)
			{
				this.logger.D(3, this.logId, "DataIn, Length: " + count, "TCP", "RECEIVE");
				this.logger.p(5, this.logId, buffer, offset, count, "TCP", "RECEIVE");
			}
			dispatcher.gF(buffer, offset, count);
		}

		public void DO(int code, string description)
		{
			if (this.logger != null)
			{
				this.logger.pS(0, this.logId, "SSL|Tls error with code " + code + ", " + description);
			}
		}

		public void O(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
		}

		public void re()
		{
		}

		public void gy(byte[] buffer, int offset, int count)
		{
			if (this.state == StateInitial)
			{   //get the first handshake from server
				byte[] data = new byte[count];
				// DM takes a whole array, so the slice is copied first.
				Array.Copy(buffer, offset, data, 0, count);
				byte[] reply = null;
				try
				{
					reply = this.connection.DM(data, 18);
				}
				catch (System.Exception ex)
				{
					if (logger != null) logger.pS(0, this.logId, Sc.jH(ex));
					throw ex;
				}
				// The state advances before U feeds the reply, so engine output produced during
				// that call goes to the state 1 branch.
				this.state = StateFirstHandshake;
				this.tls.U(reply, 0, reply.Length);
			}
			else if (this.state == StateFirstHandshake)
			{   //get the second handshake from server
				byte[] data = new byte[count];
				Array.Copy(buffer, offset, data, 0, count);
				byte[] reply = null;
				try
				{
					reply = this.connection.DM(data, 18);
					this.state = StateSecondHandshake;
				}
				catch (System.Exception ex)
				{
					if (logger != null) logger.pS(0, this.logId, Sc.jH(ex));
					throw ex;
				}

				// While U runs here, the state is 2, and gy does nothing in that state. Only after
				// U returns does the state become 3.
				this.tls.U(reply, 0, reply.Length);
				this.state = StateConnected;
			}
			else if (this.state == StateConnected)
			{
				try
				{
					connection.gr(buffer, offset, count);
				}
				catch (System.Exception ex)
				{
					throw ex;
				}
			}
		}

		public void rV()
		{
		}

		public void e(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			try
			{
				// UQ.n checks the certificate against settings.s only when the engine has not
				// already accepted it. A tg exception is logged and leaves accept unchanged.
				if (!accept[0])
				{
					accept[0] = UQ.n(Sc.Cw(settings.s), null, certificate, accept[0]);
				}
			}
			catch (tg ex)
			{
				if (logger != null)
				{
					logger.pS(0, this.logId, nDa.L(ex));
				}
			}

			// Logs the decision with the certificate text from Sc.jp, the subject, issuer, status
			// and final accept value.
			if (logger != null)
			{
				logger.pS(2, this.logId, "SSLServerAuthentication");
				if (!Sc.Cu(settings.s))
				{
					logger.pS(3, this.logId, "User Authorized SSL Cert: [" + settings.s + "]");
				}
				logger.pS(3, this.logId, "Server Cert: [" + Sc.jp(certificate) + "]");
				logger.pS(3, this.logId, "Subject: " + subject);
				logger.pS(3, this.logId, "Issuer: " + issuer);
				logger.pS(3, this.logId, "Status: " + status);
				logger.pS(3, this.logId, "Accept: " + (accept[0] ? "true" : "false"));
			}
		}

		public void yX(string status)
		{
			if (logger != null) logger.pS(3, this.logId, "fireSSLStatus:" + status);
		}
	}
}
