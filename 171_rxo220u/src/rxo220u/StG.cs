/*
 * Configures an FTP or FTPS client from connection settings and decides how certificate and error
 * events are handled. The constructor writes host, port, credentials, timeout and TLS mode into
 * the StO base before any transfer. Once cH installs a listener, the listener receives L and es.
 * Until then, L checks the certificate against serverCert, and es writes to logFile.
 */
using System;

namespace rxo220u
{
	internal sealed class StG : StO, SMM.Pz, SMM.eb, SMM.eA, SMM.ei
	{
		private readonly string serverCert;
		private readonly string logFile;
		private SeB listener;

		public StG(Seh conn)
		{
			serverCert = pO.Qf(conn.K("SSLServerCert"), conn.K("SSLCert"));
			logFile = conn.K("Logfile");

			h(true);

			E(2);

			T(conn.A("host", ""));
			Y(int.Parse(conn.A("port", "21")));
			// Only a case-insensitive "true" in secure sets mode 0, the value b maps from
			// "AUTOMATIC"; the branch below can overwrite it.
			if ("true".Equals(conn.Y("secure", "").ToLower()))
				l(0);

			w(conn.K("user"));
			p(conn.K("password"));
			C(conn.h("Timeout", 60));

			// Plain FTP forces mode 3, the value b maps from "NONE". In other modes, an implicit
			// mode replaces the parsed port with 990 before b applies the mode.
			if (conn.Y() == UA.Sec.FTP)
			{
				l(3);
			}
			else
			{
				string sslMode = pO.Qf(conn.K("SSLMode"), pO.Qf(conn.U("SSLMode"), "Automatic"));
				if (pO.QN(sslMode, "IMPLICIT"))
					Y(990);
				
				b(sslMode);
				SMM.h(this, conn);
			}

			cW("MaskSensitive=true");

			SMM.i(this, conn);
			SMM.A(this, conn);
		}

		public void cH(object obj)
		{
			listener = (SeB)obj;
			d(listener);
		}

		public void Bc()
		{
			A();
		}

		public override void L(byte[] controlData, string signedContentSha512Base64, string signerCertFingerprintHex, string signerDn, bool[] bTrust)
		{
			if (listener != null)
			{
				listener.s(controlData, signedContentSha512Base64, signerCertFingerprintHex, signerDn, bTrust);
			}
			else if (!bTrust[0])
			{
				// With no listener, a certificate not yet trusted is checked by Sl.m. An Af from
				// that check is caught, so bTrust[0] stays false.
				try
				{
					bTrust[0] = Sl.m(serverCert, logFile, controlData, false);
				}
				catch (Af)
				{
				}
			}
		}

		public override void es(int code, string message)
		{
			if (listener != null)
			{
				listener.ea(code, message);
			}
			else if (!pO.YF(logFile))
			{
				SMM.A(logFile, code, message);
			}
		}

		public string cN(int c)
		{
			string ret = null;
			return (ret);
		}

		public string ce(int c)
		{
			string ret = null;
			return (ret);
		}

		public void cD(cIZ stream)
		{
			S((System.IO.Stream)stream);
		}

		public void cI(cIZ stream)
		{
			G((System.IO.Stream)stream);
		}
	}
}
