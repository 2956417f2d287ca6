/*
 * Decides whether a server certificate matches what the request's sslcert value expects, and
 * records each decision in an optional log. VerifyCertificate takes sslcert and logfile from the
 * request and delegates to VerifyCertificateData. That method tries the accepted forms in a fixed
 * order and reaches LogCertificate exactly once on every path. The instance fields are state for
 * subclasses and are not used by these static methods.
 */
using System;
using System.Data;

namespace App.Session
{
	internal class SslCertVerifier
	{
		protected internal CertList certStore = new CertList();
		protected internal CommandContext context = null;
		protected internal byte[] certBytes = null;
		protected internal CertList otherStore = new CertList();
		protected internal bool allowAll = true;

		/// <summary>
		/// Logging is best-effort: when hM rejects the log file, when i returns null, or when
		/// anything throws, nothing is logged and no error escapes to the caller.
		/// </summary>
		public static void LogCertificate(string logFile, string sslCert, byte[] serverCert, bool accepted) {
			try {
				if (!StringUtil.hM(logFile)) {
					CertStore logger = CertStore.i(logFile);
					if (logger != null) {
						string[] args = new string[] { sslCert, StringUtil.kq(serverCert), StringUtil.hc(accepted) };
						logger.S(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", args);
					}
				}
			}
			catch (System.Exception) {
			}
		}

		public static bool VerifyCertificate(CommandContext request, byte[] serverCert, bool defaultResult) {
			// With no request there is nothing to compare against, so the caller's default stands.
			if (request == null) {
				return defaultResult;
			}
			string sslCert = request.HJ("sslcert");
			string logFile = request.HJ("logfile");
			return VerifyCertificateData(sslCert, logFile, serverCert, defaultResult);
		}

		public static bool VerifyCertificateData(string sslCert, string logFile, byte[] serverCert, bool defaultResult) {
			bool accepted = defaultResult;
			string expected = "";
			try {
				expected = sslCert;
				// A null, empty or "trusted" value (in any letter case) leaves the decision to
				// defaultResult, while "*" accepts any certificate; both cases are logged before
				// returning.
				if (expected == null || expected.Length == 0 || expected.ToLower().Equals("trusted")) {
					LogCertificate(logFile, expected, serverCert, accepted);
					return accepted;
				}
				if (expected.Equals("*")) {
					LogCertificate(logFile, expected, serverCert, true);
					return true;
				}
				CertData cert = new CertData();
				cert.c(serverCert);
				// Next, the expected value is compared through U with the parsed certificate's W
				// and then Q results, and either match accepts.
				if (global::StringUtil.U(expected, cert.W())) {
					accepted = true;
				} else if (global::StringUtil.U(expected, cert.Q())) {
					accepted = true;
				} else if (expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----")) {
					// Every space becomes CRLF, and then the header words are rejoined, e.g.
					// "-----BEGIN RSA PUBLIC KEY----- X" becomes "-----BEGIN RSA PUBLIC
					// KEY-----\r\nX". A leading CR or LF is dropped and a trailing CRLF is ensured
					// before the exact comparison with j.
					string pem = expected.Replace(" ", "\r\n");
					pem = pem.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
					if (pem.StartsWith("\r")) {
						pem = global::StringUtil.A(pem, 1);
					}
					if (pem.StartsWith("\n")) {
						pem = global::StringUtil.A(pem, 1);
					}
					if (!pem.EndsWith("\r\n")) {
						pem += "\r\n";
					}
					accepted = false;
					if (cert.j().Equals(pem)) {
						accepted = true;
					}
				} else if (expected.StartsWith("-----BEGIN CERTIFICATE-----")) {
					// This is the same normalisation for a full certificate, except that only
					// "\r\nCERTIFICATE" is rejoined; the result is then compared as ASCII bytes
					// against serverCert.
					string pem = expected.Replace(" ", "\r\n");
					pem = pem.Replace("\r\nCERTIFICATE", " CERTIFICATE");
					if (pem.StartsWith("\r")) {
						pem = global::StringUtil.A(pem, 1);
					}
					if (pem.StartsWith("\n")) {
						pem = global::StringUtil.A(pem, 1);
					}
					if (!pem.EndsWith("\r\n")) {
						pem += "\r\n";
					}
					byte[] pemBytes = new System.Text.ASCIIEncoding().GetBytes(pem);
					accepted = true;
					// A difference in length rejects at once; otherwise the first differing byte
					// ends the loop with a rejection.
					if (pemBytes.Length != serverCert.Length) {
						accepted = false;
					} else {
						for (int i = 0; i < serverCert.Length; i++) {
							if (serverCert[i] != pemBytes[i]) {
								accepted = false;
								break;
							}
						}
					}
				} else {
					// Any other text goes to S on a fresh CertData, and the x result must equal
					// serverCert byte for byte, with a length difference rejecting immediately.
					accepted = true;
					cert = new CertData();
					cert.S(expected);
					if (cert.x().Length != serverCert.Length) {
						accepted = false;
					} else {
						for (int i = 0; i < serverCert.Length; i++) {
							if (serverCert[i] != cert.x()[i]) {
								accepted = false;
								break;
							}
						}
					}
				}
			}
			catch (System.Exception) {
				// Any exception during parsing or comparison rejects the certificate, and that
				// rejection is still logged below.
				accepted = false;
			}
			LogCertificate(logFile, expected, serverCert, accepted);
			return accepted;
		}
	}
}
