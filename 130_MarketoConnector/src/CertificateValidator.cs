/*
 * Decides whether a server certificate is accepted by comparing its bytes with the value the
 * context returns for the key "sslcert", and logs each decision through LogCertificate.
 * OnCertificateReceived is the instance entry point. It calls ValidateCertificate, which reads the
 * settings and calls CheckCertificate, then stores the result both in the caller's accept array
 * and in IsAccepted. When no expected value is configured, the caller's default decision passes
 * through unchanged. The instance also keeps messages and warnings in two lists for its owner.
 */
using          MarketoConnector;
using          System;
using          System.Text;

namespace MarketoConnector
{
	internal class CertificateValidator
	{
		protected internal MessageList Messages = new MessageList();

		protected internal ExecutionContext Context = null;

		protected internal byte[] CertificateBytes = null;

		protected internal MessageList Warnings = new MessageList();

		/// <summary>
		/// Starts true and is overwritten by OnCertificateReceived with each validation result.
		/// </summary>
		protected internal bool IsAccepted = true;

		public static void LogCertificate(string logFile, string expectedCertificate, byte[] serverCertificate, bool accepted)
		{
			// Any failure while opening or writing the log is swallowed, so logging can never
			// change or block a validation decision.
			try
			{
				if (!StringSplitter.uV(logFile))
				{
					CertificateStore store = CertificateStore.c(logFile);
					if (store != null)
					{
						store.Y(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[]
						{
							expectedCertificate,
							StringSplitter.LL(serverCertificate),
							StringSplitter.uw(accepted)
						});
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public static bool ValidateCertificate(ExecutionContext context, byte[] serverCertificate, bool defaultAccepted)
		{
			// Without a context there is nothing to compare against, so the caller's default
			// stands.
			if (context == null)
			{
				return defaultAccepted;
			}
			string expectedCertificate = context.Dk("sslcert");
			string logFile = context.Dk("logfile");
			return CheckCertificate(expectedCertificate, logFile, serverCertificate, defaultAccepted);
		}

		public static bool CheckCertificate(string expectedCertificate, string logFile, byte[] serverCertificate, bool defaultAccepted)
		{
			bool accepted = defaultAccepted;
			string expected = "";
			try
			{
				expected = expectedCertificate;
				// A null or empty value, or "trusted" in any case, means no specific certificate
				// is expected; the default decision is logged and returned as is.
				bool configured = expected != null && expected.Length > 0 && !expected.ToLower().Equals("trusted");
				if (!configured)
				{
					LogCertificate(logFile, expected, serverCertificate, accepted);
					return accepted;
				}
				// "*" accepts any server certificate without parsing it.
				if (expected.Equals("*"))
				{
					LogCertificate(logFile, expected, serverCertificate, true);
					return true;
				}
				KeyParser parser = new KeyParser();
				parser.g(serverCertificate);
				// Two comparisons against values the parser derives from the server bytes come
				// first; a match in either skips the PEM and raw comparisons below.
				if (StringHelper.h(expected, parser.g()))
				{
					accepted = true;
				}
				else if (StringHelper.h(expected, parser.w()))
				{
					accepted = true;
				}
				else if (expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
				{
					// A key pasted on one line is rebuilt: "-----BEGIN RSA PUBLIC KEY----- MIIB
					// -----END RSA PUBLIC KEY-----" becomes "-----BEGIN RSA PUBLIC
					// KEY-----\r\nMIIB\r\n-----END RSA PUBLIC KEY-----\r\n" before it is compared
					// with parser.Y().
					string normalized = expected.Replace(" ", "\r\n");
					normalized = normalized.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
					if (normalized.StartsWith("\r"))
					{
						normalized = StringHelper.l(normalized, 1);
					}
					if (normalized.StartsWith("\n"))
					{
						normalized = StringHelper.l(normalized, 1);
					}
					if (!normalized.EndsWith("\r\n"))
					{
						normalized += "\r\n";
					}
					// Reset before comparing, so a non-matching PEM key rejects even when the
					// caller's default was true.
					accepted = false;
					if (parser.Y().Equals(normalized))
					{
						accepted = true;
					}
				}
				else if (expected.StartsWith("-----BEGIN CERTIFICATE-----"))
				{
					// Only the word CERTIFICATE is rejoined here: "-----BEGIN CERTIFICATE-----
					// MIIC -----END CERTIFICATE-----" becomes "-----BEGIN
					// CERTIFICATE-----\r\nMIIC\r\n-----END CERTIFICATE-----\r\n", whose ASCII
					// bytes must equal the server bytes.
					string normalized = expected.Replace(" ", "\r\n");
					normalized = normalized.Replace("\r\nCERTIFICATE", " CERTIFICATE");
					if (normalized.StartsWith("\r"))
					{
						normalized = StringHelper.l(normalized, 1);
					}
					if (normalized.StartsWith("\n"))
					{
						normalized = StringHelper.l(normalized, 1);
					}
					if (!normalized.EndsWith("\r\n"))
					{
						normalized += "\r\n";
					}
					byte[] expectedBytes = new ASCIIEncoding().GetBytes(normalized);
					accepted = true;
					// A length mismatch rejects at once; otherwise the first differing byte
					// rejects.
					if (expectedBytes.Length != serverCertificate.Length)
					{
						accepted = false;
					}
					else
					{
						for (int i = 0; i < serverCertificate.Length; i++)
						{
							if (serverCertificate[i] != expectedBytes[i])
							{
								accepted = false;
								break;
							}
						}
					}
				}
				else
				{
					// Any other expected text goes through a fresh parser, and the server bytes
					// must equal parser.m() in length and in every byte.
					accepted = true;
					parser = new KeyParser();
					parser.E(expected);
					if (parser.m().Length != serverCertificate.Length)
					{
						accepted = false;
					}
					else
					{
						for (int i = 0; i < serverCertificate.Length; i++)
						{
							if (serverCertificate[i] != parser.m()[i])
							{
								accepted = false;
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// Parse failures, or a null server certificate reaching a byte comparison, reject
				// rather than fall back to the default.
				accepted = false;
			}
			LogCertificate(logFile, expected, serverCertificate, accepted);
			return accepted;
		}

		public void ReportStatus(string name, int code, string text)
		{
		}

		public void RecordInfo(string name, string value)
		{
		}

		public void SetTimeout(int timeout)
		{
		}

		public void ResetState(int state)
		{
		}

		public void AddWarning(int code, string message)
		{
			Warnings.Add(message);
		}

		public void OnCertificateReceived(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			try
			{
				// The result is written back into accept[0] for the caller holding the array; a
				// null or empty array lands in the empty catch, leaving IsAccepted and
				// CertificateBytes unchanged.
				this.IsAccepted = (accept[0] = ValidateCertificate(Context, certificate, accept[0]));
				CertificateBytes = certificate;
			}
			catch (Exception)
			{
			}
		}

		public void AddMessage(string message)
		{
			Messages.Add(message);
		}
	}
}
