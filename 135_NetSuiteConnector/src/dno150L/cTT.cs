/*
 * Decides whether a server certificate is accepted by comparing it with the sslcert connection
 * setting, and logs each decision to the connection's log file. N reads the setting and the log
 * path from a connection, p does the matching and logging, and i writes the log line. The instance
 * method p records the decision and the certificate bytes, while E and J append incoming values to
 * two lists.
 */
using System.Text;

namespace dno150L
{
	internal class cTT
	{
		protected internal ckQ c = new ckQ();

		protected internal cQc clj = null;

		protected internal byte[] Q = null;

		protected internal ckQ j = new ckQ();

		/// <summary>
		/// Last accept decision; true until p records one.
		/// </summary>
		protected internal bool W = true;

		private bool enabled = true;

		public void d(bool value)
		{
			enabled = value;
		}

		/// <summary>
		/// Writes one level-4 line with the configured value, the server certificate and the
		/// decision. Nothing is written without a log file or logger, and any failure is swallowed
		/// so logging cannot change the outcome.
		/// </summary>
		public static void i(string logFile, string certName, byte[] certBytes, bool accepted)
		{
			try
			{
				bool hasLogFile = !cwv.cb(logFile);
				if (hasLogFile)
				{
					cGO logger = cGO.l(logFile);
					bool hasLogger = logger != null;
					if (hasLogger)
					{
						int level = 4;
						string format = "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}";
						string[] arg = new string[]
						{
							certName,
							cwv.fe(certBytes),
							cwv.cG(accepted)
						};
						logger.U(level, format, arg);
					}
				}
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Without a connection the default is returned with no matching or logging.
		/// </summary>
		public static bool N(cQc connection, byte[] certBytes, bool defaultResult)
		{
			bool accepted = defaultResult;
			bool noConnection = connection == null;
			bool result;
			if (noConnection)
			{
				result = accepted;
			}
			else
			{
				string str = connection.qy("sslcert");
				string logFile = connection.qy("logfile");
				result = cTT.p(str, logFile, certBytes, defaultResult);
			}
			return result;
		}

		/// <summary>
		/// An empty, null or "trusted" setting (any case) keeps defaultResult, and "*" accepts
		/// anything. Otherwise the value is tried with ckz.J against two XR values, then as a PEM
		/// public key, then as a PEM certificate, and last as raw data. Any exception yields false,
		/// and every path logs its result.
		/// </summary>
		public static bool p(string sslCert, string logFile, byte[] certBytes, bool defaultResult)
		{
			bool flag = defaultResult;
			string text = "";
			bool result;
			try
			{
				text = sslCert;
				bool flag2 = text != null && text.Length > 0 && !text.ToLower().Equals("trusted");
				if (!flag2)
				{
					cTT.i(logFile, text, certBytes, flag);
					return flag;
				}
				else
				{
					flag2 = !text.Equals("*");
					if (!flag2)
                    {
						cTT.i(logFile, text, certBytes, true);
						return true;
					}
					else
                    {

						XR cert = new XR();
						cert.a(certBytes);

                        //COMPARE thumbprint
						if (ckz.J(text, cert.o()))
						{
							flag = true;
						}
						else if (ckz.J(text, cert.H()))
						{
							flag = true;
						}
                        
                        //COMPARE PUBLIC KEY
						else if (text.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
						{
							// Rebuilds PEM line breaks from space-joined lines: "-----BEGIN RSA
							// PUBLIC KEY----- abc -----END RSA PUBLIC KEY-----" becomes
							// "-----BEGIN RSA PUBLIC KEY-----\r\nabc\r\n-----END RSA PUBLIC
							// KEY-----\r\n" once the header words are rejoined and a trailing CRLF
							// is added.
							string attr = text.Replace(" ", "\r\n");
							attr = attr.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
							// A leading space would leave a leading CRLF, so CR and LF are
							// stripped one at a time.
							bool flag3 = attr.StartsWith("\r");
							if (flag3)
							{
								attr = attr.Substring(1);
							}
							flag3 = attr.StartsWith("\n");
							if (flag3)
							{
								attr = attr.Substring(1);
							}
							flag3 = attr.EndsWith("\r\n");
							if (!flag3)
							{
								attr += "\r\n";
							}
							// Must equal cert.a() exactly, line endings included.
							flag3 = !cert.a().Equals(attr);
							flag = false;
							if (!flag3)
							{
								flag = true;
							}
						}
                        
                        //COMPARE CERT
						else if (text.StartsWith("-----BEGIN CERTIFICATE-----"))
						{
							// Same rebuild, but only "CERTIFICATE" is rejoined to BEGIN and END.
							string attr = text.Replace(" ", "\r\n");
							attr = attr.Replace("\r\nCERTIFICATE", " CERTIFICATE");
							bool flag3 = attr.StartsWith("\r");
							if (flag3)
							{
								attr = attr.Substring(1);
							}
							flag3 = attr.StartsWith("\n");
							if (flag3)
							{
								attr = attr.Substring(1);
							}
							flag3 = attr.EndsWith("\r\n");
							if (!flag3)
							{
								attr += "\r\n";
							}
							byte[] bytes = new ASCIIEncoding().GetBytes(attr);
							flag = true;
							// Compared byte for byte with certBytes, so this branch matches only
							// when certBytes hold the same PEM text; a different length fails at
							// once.
							flag3 = bytes.Length != certBytes.Length;
							if (flag3)
							{
								flag = false;
							}
							else
							{
								int num = 0;
								while (num < certBytes.Length)
								{
									flag3 = (certBytes[num] != bytes[num]);
									if (flag3)
									{
										flag = false;
										break;
									}
									num++;
								}
							}
						}
                        //COMPARE RAW
						else
						{
							flag = true;
							cert = new XR();
							// Any other value goes through XR.T, and the bytes from T() must match
							// certBytes in length and content.
							cert.T(text);
							bool flag3 = (cert.T().Length != certBytes.Length);
							if (flag3)
							{
								flag = false;
							}
							else
							{
								int num = 0;
								while (num < certBytes.Length)
								{
									flag3 = (certBytes[num] != cert.T()[num]);
									if (flag3)
									{
										flag = false;
										break;
									}
									num++;
								}
							}
						}
					}
				}
			}
			catch (System.Exception)
			{
				// A parse or comparison failure rejects the certificate.
				flag = false;
			}
			cTT.i(logFile, text, certBytes, flag);
			result = flag;
			return result;
		}

		public void o(string message, int code, string detail)
		{
		}

		public void F(string name, string value)
		{
		}

		public void T(int status)
		{
		}

		public void F(int status)
		{
		}

		/// <summary>
		/// The header number is dropped; only values accumulate in j, in arrival order.
		/// </summary>
		public void E(int header, string value)
		{
			this.j.Add(value);
        }

		/// <summary>
		/// Uses clj as the connection for the check and writes the result to both accept[0] and W,
		/// keeping the bytes in Q. If anything throws, such as for an empty accept array, W and Q
		/// keep their earlier values.
		/// </summary>
		public void p(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			try
			{
				this.W = (accept[0] = cTT.N(this.clj, certEncoded, accept[0]));
				this.Q = certEncoded;
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Values accumulate in c in arrival order.
		/// </summary>
		public void J(string value)
		{
			this.c.Add(value);
		}
	}
}
