/*
 * Decides whether a server certificate is accepted, logs the outcome, and loads server
 * certificates into an SSL component. O turns an expected value into a decision. Null, empty or
 * "trusted" keeps the caller's accepted flag, and "*" accepts. Any other value is matched against
 * every certificate a KRO parse reports through the nested collector, first by two values KRO
 * exposes per certificate, then by comparing parsed RSA public keys. Each B overload writes one
 * kind of log line and swallows its own exceptions. h sets a server certificate from a file or
 * from encoded text, and passes that text on as CA certificates.
 */
using SChannel;
using System;
using System.Security;


namespace fi240Q
{
	internal class CC
	{
		private sealed class CertificateCollector : CI
		{
			private OGI<byte[]> certificates;

			public OGI<byte[]> I()
			{
				return this.certificates;
			}

			public void q(byte[] a, string b, string c, string d, int e, int f)
			{
			}

			public void E(byte[] certificate, string b, string c, string d, bool e)
			{
				if (this.certificates == null)
				{
					this.certificates = new OGI<byte[]>();
				}
				this.certificates.Add(certificate);
			}

			public void Mt(int a, string b)
			{
			}

			public void E(string a, int b, string c, int d)
			{
			}

			public void Mt(string a)
			{
			}

			public void K(int a, string b, string c)
			{
			}
		}

		protected internal hts i = new hts();

		protected internal hht aek = null;

		protected internal byte[] ael = null;

		protected internal hts W = new hts();

		protected internal bool r = true;

		/// <summary>
		/// n starts as the shared Ch.Y instance, whose d leaves the accepted flag untouched and
		/// whose N returns false.
		/// </summary>
		public CF n = Ch.Y;

		private string storeName = null;

		private string storeType = null;

		private string storePassword = null;

		private string subjectName = null;

		private string thumbprint = null;

		public object aen = null;

		private bool validate = true;

		/// <summary>
		/// Writes at level 2 without asking log.Mi first. Any exception from logging is swallowed
		/// here and in the other B overloads, so logging can never change a validation result.
		/// </summary>
		public static void B(string source, tj log, string description, bool accepted)
		{
			try
			{
				if (log != null)
				{
					log.f(2, dW.x.JV(source), "Certificate validation complete. Server Certificate: [{0}] Accepted: {1}", new object[]
					{
						description,
						jF.tR(accepted)
					});
				}
			}
			catch (Exception)
			{
			}
		}

		public static void O(tj log, string expected, byte[] certificate, bool accepted)
		{
			CC.B(null, log, expected, certificate, accepted);
		}

		public static void B(string source, tj log, string expected, byte[] certificate, bool accepted)
		{
			try
			{
				if (log != null && log.Mi(4, dW.x))
				{
					log.f(4, dW.x.JV(source), "Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new object[]
					{
						expected,
						jF.oV(certificate),
						jF.tR(accepted)
					});
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes a single multi-line level-5 message with one line per certificate, tagged with
		/// its index, for example "Server Cert0: [...]". A null list writes nothing.
		/// </summary>
		public static void B(tj log, OGI<byte[]> certificates, bool server)
		{
			try
			{
				if (log != null && log.Mi(5, dW.x) && certificates != null)
				{
					hdR builder = new hdR();
					if (server)
					{
						builder.GM("Server Certs:\r\n");
					}
					else
					{
						builder.GM("Client Certs:\r\n");
					}
					for (int i = 0; i < certificates.fU(); i++)
					{
						if (server)
						{
							builder.GM("Server Cert");
						}
						else
						{
							builder.GM("Client Cert");
						}
						builder.GM(jF.@do("{0}: [{1}]\r\n", new string[]
						{
							string.Concat(i),
							jF.oV(certificates.US(i))
						}));
					}
					log.f(5, dW.x, builder.ToString(), new object[0]);
				}
			}
			catch (Exception)
			{
			}
		}

		public static bool F(string expected, tj log, byte[] certificate, bool accepted)
		{
			return CC.O(null, expected, log, certificate, accepted);
		}

		/// <summary>
		/// Returns true as soon as one expected value matches. It returns false on no match or on
		/// any exception, in which case the certificates found so far are logged at level 5 before
		/// returning.
		/// </summary>
		public static bool O(string source, string expected, tj log, byte[] certificate, bool accepted)
		{
			bool result = false;
			string text = expected;
			OGI<byte[]> certificates = null;
			try
			{
				// The ToLower comparison makes "Trusted" and "TRUSTED" count too. The chain is
				// parsed here only to log a description of each certificate when the caller
				// already rejected it.
				if (text == null || text.Length <= 0 || text.ToLower().Equals("trusted"))
				{
					if (!accepted)
					{
						CC.CertificateCollector collector = new CC.CertificateCollector();
						KRO kRO = new KRO(collector);
						kRO.A(9);
						kRO.j(certificate);
						kRO.Q();
						certificates = collector.I();
						for (int i = 0; i < certificates.fU(); i++)
						{
							kRO.I(certificates.US(i));
							string text2 = CC.B(kRO);
							CC.B(source, log, text2, accepted);
						}
					}
					CC.B(source, log, text, certificate, accepted);
					result = accepted;
					return result;
				}
				else if (text.Equals("*"))
				{
					// The log line is written with accepted true whatever the caller's flag was,
					// because "*" overrides it.
					CC.B(source, log, text, certificate, true);
					result = true;
					return result;
				}
				else
				{
					CC.CertificateCollector collector = new CC.CertificateCollector();
					KRO kRO = new KRO(collector);
					kRO.A(9);
					kRO.j(certificate);
					kRO.Q();
					certificates = collector.I();
					string text3 = "";
					// Spaces and colons are stripped before splitting, so "AB:CD EF;12 34" becomes
					// "ABCDEF;1234" and yields the two candidates "ABCDEF" and "1234".
					text3 = text.Replace(" ", "").Replace(":", "");
					KRO kRO2 = new KRO();
					string[] array = (text3.IndexOf(";") <= -1) ? new string[]
					{
						text3
					} : hdP.B(text3, ";");
					string[] array2 = array;
					for (int j = 0; j < array2.Length; j++)
					{
						string text4 = array2[j];
						for (int i = 0; i < certificates.fU(); i++)
						{
							kRO2.A();
							kRO2.I(certificates.US(i));
							string description = CC.B(kRO2);
							if (!accepted)
							{
								CC.B(source, log, description, accepted);
							}
							// A candidate may match either of the two values KRO returns for the
							// certificate. The first certificate that matches any candidate ends
							// the search.
							if (hdP.C(text4, kRO2.I()))
							{
								CC.B(source, log, text, certificate, true);
								result = true;
								return result;
							}
							if (hdP.C(text4, kRO2.j()))
							{
								CC.B(source, log, text, certificate, true);
								result = true;
								return result;
							}
						}
					}
					// This fallback runs only when no candidate matched and the expected text
					// starts with the PEM RSA public key header. The keys parsed from that text
					// are compared with each certificate through jF.dL.
					if (text.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
					{
						collector = new CC.CertificateCollector();
						kRO2.A();
						kRO2.D(collector);
						kRO2.A(9);
						kRO2.F(text);
						kRO2.Q();
						OGI<byte[]> keys = collector.I();
						for (int i = 0; i < certificates.fU(); i++)
						{
							for (int k = 0; k < keys.fU(); k++)
							{
								if (jF.dL(certificates.US(i), keys.US(k)))
								{
									CC.O(log, text, certificate, true);
									result = true;
									return result;
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			// certificates stays null if the exception came before the chain was parsed, and this
			// check skips the level-5 listing in that case.
			if (certificates != null)
			{
				CC.B(log, certificates, true);
			}
			return result;
		}

		/// <summary>
		/// A file path that loads through ssl.p sets flag, and the encoded path is then skipped.
		/// Failures in either load path are logged at level 4 and rethrown wrapped in a new
		/// Exception. Failures when setting SSLServerCACerts are only logged.
		/// </summary>
		public static void h(string certificate, KsP ssl, tj log, string source)
		{
			bool flag = false;
			string text = null;
			if (jF.s(certificate))
			{
				try
				{
					ssl.p(certificate);
					flag = true;
				}
				catch (Exception ex)
				{
					if (log != null)
					{
						log.f(4, dW.tF.JV(source).JO("SSLServerCert File"), jF.na(ex), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + ex);
				}
			}
			text = jF.oV(certificate, false);
			if (!jF.oI(text))
			{
				// The END search starts five characters after BEGIN. Only a BEGIN with no END
				// after it is rejected, and text with no BEGIN marker passes this check unchanged.
				int num = text.IndexOf("-----BEGIN");
				if (num != -1)
				{
					int num2 = text.IndexOf("-----END", num + 5);
					if (num2 == -1)
					{
						throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
					}
				}
			}
			if (!flag && text != null && text.Length > 0)
			{
				try
				{
					// Runs only when the file path did not load and jF.oV produced non-empty text.
					ssl.C(9, text, "", "*");
				}
				catch (Exception ex)
				{
					if (log != null)
					{
						log.f(4, dW.tF.JV(source).JO("SSLServerCert Encoded"), jF.na(ex), new object[0]);
					}
					throw new Exception("Set SSL server certificate failed: " + ex);
				}
			}
			try
			{
				if (text != null && text.Length > 0)
				{
					ssl.e("SSLServerCACerts=" + text);
				}
			}
			catch (Exception ex)
			{
				if (log != null)
				{
					log.f(4, dW.tF.JV(source).JO("SSLServerCACert"), jF.na(ex), new object[0]);
				}
			}
		}

		/// <summary>
		/// Builds the one-line description used in log lines from four KRO accessors, in the order
		/// subject, alternative names, issuer, expiry.
		/// </summary>
		public static string B(KRO certificate)
		{
			return jF.@do("Subject: {0} SubjectAltNames: {1} Issuer: {2} Expires: {3}", new string[]
			{
				certificate.h(),
				certificate.C(),
				certificate.F(),
				certificate.B()
			});
		}

		protected virtual void F(hht a)
		{
		}
	}
}
