/*
 * Checks a server certificate against a user setting of allowed certificates, and installs a
 * server certificate into a store, logging each step through an IErrorHandler. VerifyCertificate
 * runs the server bytes through a CertificateParser that feeds a CertChainCollector, which yields
 * the chain. It then compares each chain entry against fingerprints or PEM public keys taken from
 * the setting. The logging helpers swallow their own exceptions, so reporting never changes a
 * validation result. InstallServerCert reads the certificate source, checks its PEM framing and
 * pushes it to the store in a fixed order.
 */
using System;
using lk1501j;

namespace DataProviders
{
	internal class CertificateValidator
	{
		/// <summary>
		/// Gathers the byte arrays passed to WriteChunkFlag and ignores every other callback. The
		/// list is created on the first flag, so GetCollected returns null when the parser reported
		/// none.
		/// </summary>
		private sealed class CertChainCollector : IDataChunkWriter
		{
			private ItemList<byte[]> collected;

			public ItemList<byte[]> GetCollected()
			{
				return collected;
			}

			public void WriteChunkHeader(byte[] data, string type, string name, string value, int offset, int length)
			{
			}

			public void WriteChunkFlag(byte[] data, string type, string name, string value, bool flag)
			{
				if (collected == null)
				{
					collected = new ItemList<byte[]>();
				}
				collected.Add(data);
			}

			public void WriteChunkId(int id, string name)
			{
			}

			public void WriteChunkRef(string name, int id, string value, int offset)
			{
			}

			public void WriteChunkName(string name)
			{
			}

			public void WriteChunkPair(int id, string name, string value)
			{
			}
		}

		protected internal ColumnTypeList acceptedCerts = new ColumnTypeList();

		protected internal Certificate currentCert = null;

		protected internal byte[] certBytes = null;

		protected internal ColumnTypeList rejectedCerts = new ColumnTypeList();

		protected internal bool enabled = true;

		private string storeType = null;

		private string storeLocation = null;

		private string storePassword = null;

		private string subjectFilter = null;

		private string hostName = null;

		private bool useDefaultStore = true;

		/// <summary>
		/// Defaults to the shared AcceptingCertValidator, whose RequiresCheck returns false.
		/// </summary>
		public ICertValidator validationPolicy = AcceptingCertValidator.Instance;

		public object userState = null;

		/// <summary>
		/// Reports at level 2 without a ShouldReport check, unlike LogUserCertificate and LogChain.
		/// A null handler is skipped, and any exception from the handler is ignored.
		/// </summary>
		public static void LogCertificateResult(string source, IErrorHandler handler, string certInfo, bool accepted)
		{
			try
			{
				if (handler != null)
				{
					handler.ReportError(2, LogLevel.U.AddBold(source), "Certificate validation complete. Server Certificate: [{0}] Accepted: {1}", certInfo, KeywordValidator.wZ(accepted));
				}
			}
			catch (Exception)
			{
			}
		}

		public static void LogCertificate(IErrorHandler handler, string authorizedCert, byte[] serverCert, bool accepted)
		{
			LogUserCertificate(null, handler, authorizedCert, serverCert, accepted);
		}

		public static void LogUserCertificate(string source, IErrorHandler handler, string authorizedCert, byte[] serverCert, bool accepted)
		{
			try
			{
				if (handler != null && handler.ShouldReport(4, LogLevel.U))
				{
					handler.ReportError(4, LogLevel.U.AddBold(source), "Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", authorizedCert, KeywordValidator.hT(serverCert), KeywordValidator.wZ(accepted));
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes one report that lists every certificate. For example, two server certs give
		/// "Server Certs:" followed by "Server Cert0: [..]" and "Server Cert1: [..]", each line
		/// ending in CRLF. Nothing is written when certs is null or level 5 is not reported.
		/// </summary>
		public static void LogChain(IErrorHandler handler, ItemList<byte[]> certs, bool server)
		{
			try
			{
				if (handler != null && handler.ShouldReport(5, LogLevel.U) && certs != null)
				{
					SqlStringBuilder builder = new SqlStringBuilder();
					if (server)
					{
						builder.SL("Server Certs:\r\n");
					}
					else
					{
						builder.SL("Client Certs:\r\n");
					}
					for (int i = 0; i < certs.CountItems(); i++)
					{
						if (server)
						{
							builder.SL("Server Cert");
						}
						else
						{
							builder.SL("Client Cert");
						}
						builder.SL(KeywordValidator.YZ("{0}: [{1}]\r\n", new string[2]
						{
							string.Concat(i),
							KeywordValidator.hT(certs.GetItemAt(i))
						}));
					}
					handler.ReportError(5, LogLevel.U, builder.ToString());
				}
			}
			catch (Exception)
			{
			}
		}

		public static bool ValidateCertificate(string allowed, IErrorHandler handler, byte[] serverCert, bool trusted)
		{
			return VerifyCertificate(null, allowed, handler, serverCert, trusted);
		}

		/// <summary>
		/// Returns the trusted flag for a null, empty or "trusted" setting and true for "*".
		/// Otherwise it returns true only if a fingerprint or PEM public key in the setting matches
		/// some certificate in the server chain. Any exception yields false. When no match returns
		/// early, the parsed chain is logged before false is returned.
		/// </summary>
		public static bool VerifyCertificate(string source, string allowedCerts, IErrorHandler handler, byte[] serverCert, bool trusted)
		{
			bool result = false;
			string allowed = allowedCerts;
			ItemList<byte[]> chain = null;
			try
			{
				// ToLower lets "Trusted" or "TRUSTED" take this path too. The trusted argument is
				// returned unchanged, and the chain certificates are parsed and logged only when
				// it is false.
				if (allowed == null || allowed.Length <= 0 || allowed.ToLower().Equals("trusted"))
				{
					if (!trusted)
					{
						CertChainCollector collector = new CertChainCollector();
						CertificateParser parser = new CertificateParser(collector);
						parser.U(9);
						parser.T(serverCert);
						parser.U();
						chain = collector.GetCollected();
						for (int i = 0; i < chain.CountItems(); i++)
						{
							parser.j(chain.GetItemAt(i));
							string certInfo = DescribeCertificate(parser);
							LogCertificateResult(source, handler, certInfo, trusted);
						}
					}
					LogUserCertificate(source, handler, allowed, serverCert, trusted);
					return trusted;
				}
				if (allowed.Equals("*"))
				{
					LogUserCertificate(source, handler, allowed, serverCert, accepted: true);
					return true;
				}
				CertChainCollector chainCollector = new CertChainCollector();
				CertificateParser chainParser = new CertificateParser(chainCollector);
				chainParser.U(9);
				chainParser.T(serverCert);
				chainParser.U();
				chain = chainCollector.GetCollected();
				string normalized = "";
				// Spaces and colons are dropped so that "AB:CD EF" and "ABCDEF" compare equal. A
				// ";" separates entries, so "AB:CD;12 34" gives the two entries "ABCD" and "1234".
				normalized = allowed.Replace(" ", "").Replace(":", "");
				CertificateParser certParser = new CertificateParser();
				string[] fingerprints = ((normalized.IndexOf(";") <= -1) ? new string[1]
				{
					normalized
				} : SqlFormatter.Q(normalized, ";"));
				// Every entry is tried against every chain certificate, and the first match on
				// either certParser.B() or certParser.K() accepts. G() runs before each j() on the
				// one shared parser.
				foreach (string fingerprint in fingerprints)
				{
					for (int index = 0; index < chain.CountItems(); index++)
					{
						certParser.G();
						certParser.j(chain.GetItemAt(index));
						string certInfo = DescribeCertificate(certParser);
						if (!trusted)
						{
							LogCertificateResult(source, handler, certInfo, trusted);
						}
						if (SqlFormatter.r(fingerprint, certParser.B()))
						{
							LogUserCertificate(source, handler, allowed, serverCert, accepted: true);
							return true;
						}
						if (SqlFormatter.r(fingerprint, certParser.K()))
						{
							LogUserCertificate(source, handler, allowed, serverCert, accepted: true);
							return true;
						}
					}
				}
				// The unnormalized setting is checked here because normalization stripped the
				// spaces from this header. The keys parsed from it are compared with each chain
				// entry through KeywordValidator.EO.
				if (allowed.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
				{
					CertChainCollector keyCollector = new CertChainCollector();
					certParser.G();
					certParser.X(keyCollector);
					certParser.U(9);
					certParser.K(allowed);
					certParser.U();
					ItemList<byte[]> keys = keyCollector.GetCollected();
					for (int certIndex = 0; certIndex < chain.CountItems(); certIndex++)
					{
						for (int keyIndex = 0; keyIndex < keys.CountItems(); keyIndex++)
						{
							if (KeywordValidator.EO(chain.GetItemAt(certIndex), keys.GetItemAt(keyIndex)))
							{
								LogCertificate(handler, allowed, serverCert, accepted: true);
								return true;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			// Reached only when nothing matched or an exception occurred, so the chain is logged
			// alongside the rejection. It is still null if parsing never completed.
			if (chain != null)
			{
				LogChain(handler, chain, server: true);
			}
			return result;
		}

		/// <summary>
		/// A source for which KeywordValidator.G is true is loaded directly with store.Y, and its
		/// text is still read afterwards for the CA entry. A failure of either store load is
		/// reported and rethrown wrapped. A failure to set SSLServerCACerts is only reported.
		/// </summary>
		public static void InstallServerCert(string certSource, ICertificateStore store, IErrorHandler handler, string source)
		{
			bool loaded = false;
			string content = null;
			if (KeywordValidator.G(certSource))
			{
				try
				{
					store.Y(certSource);
					loaded = true;
				}
				catch (Exception ex)
				{
					if (handler != null)
					{
						handler.ReportError(4, LogLevel.ok.AddBold(source).AddGroup("SSLServerCert File"), KeywordValidator.hJ(ex));
					}
					throw new Exception("Set SSL server certificate failed: " + ex);
				}
			}
			try
			{
				content = KeywordValidator.i(certSource, false);
			}
			catch (Exception)
			{
				throw;
			}
			if (!KeywordValidator.uh(content))
			{
				// Text that has a -----BEGIN marker must also have a -----END marker after it, or
				// the source is rejected before the encoded load. The search for the end marker
				// starts five characters past the start of the begin marker.
				int begin = content.IndexOf("-----BEGIN");
				if (begin != -1)
				{
					int end = content.IndexOf("-----END", begin + 5);
					if (end == -1)
					{
						throw new Exception("Invalid certificate, could not find trailer after -----BEGIN");
					}
				}
			}
			// Runs only when the direct load did not succeed, so the certificate is not loaded
			// through both paths.
			if (!loaded && content != null && content.Length > 0)
			{
				try
				{
					store.r(9, content, "", "*");
				}
				catch (Exception ex2)
				{
					if (handler != null)
					{
						handler.ReportError(4, LogLevel.ok.AddBold(source).AddGroup("SSLServerCert Encoded"), KeywordValidator.hJ(ex2));
					}
					throw new Exception("Set SSL server certificate failed: " + ex2);
				}
			}
			try
			{
				if (content != null && content.Length > 0)
				{
					store.N("SSLServerCACerts=" + content);
				}
			}
			catch (Exception ex3)
			{
				if (handler != null)
				{
					handler.ReportError(4, LogLevel.ok.AddBold(source).AddGroup("SSLServerCACert"), KeywordValidator.hJ(ex3));
				}
			}
		}

		/// <summary>
		/// Formats the four parser values positionally as Subject, SubjectAltNames, Issuer and
		/// Expires for the validation log.
		/// </summary>
		public static string DescribeCertificate(CertificateParser parser)
		{
			return KeywordValidator.YZ("Subject: {0} SubjectAltNames: {1} Issuer: {2} Expires: {3}", new string[4]
			{
				parser.A(),
				parser.N(),
				parser.Y(),
				parser.i()
			});
		}

		/// <summary>
		/// Empty hook that derived classes may override.
		/// </summary>
		protected virtual void OnConnected(Certificate certificate)
		{
		}
	}
}
