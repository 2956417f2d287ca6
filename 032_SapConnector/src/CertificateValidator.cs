/*
 * Decides whether a server certificate matches the value configured as "sslcert" and writes each
 * decision to an optional trace log. ValidateCertificate reads the expected value and the log path
 * from a table connection and hands them to CheckCertificate. CheckCertificate tries a chain of
 * match rules in order and reports every outcome through LogCertificateDecision. The caller's
 * accepted flag is kept only when the expected value is null, empty or the word "trusted".
 */
using System;
using System.Text;

namespace SapConnector {
internal class CertificateValidator {
	/// <summary>
	/// Writes one level-4 trace line holding the expected value, the certificate as Base64 and the
	/// decision. Nothing is written when logFile is null or empty or no writer is obtained for it.
	/// Any exception is swallowed, so logging can never change or abort a certificate decision.
	/// </summary>
	public static void LogCertificateDecision(string logFile, string sslCert, byte[] certificate, bool accepted) {
		try {
			bool skip = CommonHelpers.IsNullOrEmpty(logFile);
			if (!skip) {
				TraceWriter writer = TraceWriter.d(logFile);
				skip = writer == null;
				if (!skip) {
					TraceWriter log = writer;
					int level = 4;
					string format = "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}";
					string[] args = new string[]{ sslCert, CommonHelpers.ToBase64String(certificate), CommonHelpers.BoolToString(accepted) };
					log.v(level, format, args);
				}
			}
		}
		catch (Exception) {
		}
	}
	/// <summary>
	/// Returns accepted unchanged when connection is null; otherwise the connection's "sslcert" and
	/// "logfile" fields drive CheckCertificate.
	/// </summary>
	public static bool ValidateCertificate(ITableConnection connection, byte[] certificate, bool accepted) {
		bool current = accepted;
		bool hasConnection = !(connection == null);
		bool result;
		if (!hasConnection) {
			result = current;
		} else {
			string sslCert = connection.GetFieldType("sslcert");
			string logFile = connection.GetFieldType("logfile");
			result = CertificateValidator.CheckCertificate(sslCert, logFile, certificate, accepted);
		}
		return result;
	}
	/// <summary>
	/// The rules are tried in order. Null, empty or "trusted" in any case keeps the caller's flag,
	/// and "*" accepts any certificate. A match against either of two values taken from the parsed
	/// certificate accepts. PEM RSA key or PEM certificate text is normalized and compared, and
	/// anything else is turned into bytes and compared with the certificate. Any exception yields
	/// false, and every path logs its result.
	/// </summary>
	public static bool CheckCertificate(string sslCert, string logFile, byte[] certificate, bool accepted) {
		bool result = accepted;
		string expected = "";
		try {
			expected = sslCert;
			bool check = expected != null && expected.Length > 0 && !expected.ToLower().Equals("trusted");
			if (!check) {
				CertificateValidator.LogCertificateDecision(logFile, expected, certificate, result);
				return result;
			}
			check = !expected.Equals("*");
			if (!check) {
				CertificateValidator.LogCertificateDecision(logFile, expected, certificate, true);
				return true;
			}
			// The certificate bytes are parsed once; this object feeds both string matches and the
			// RSA key comparison.
			pR parsed = new pR();
			parsed.u(certificate);
			check = !StringSlicer.j(expected, parsed.w());
			if (!check) {
				result = true;
			} else {
				check = !StringSlicer.j(expected, parsed.l());
				if (!check) {
					result = true;
				} else {
					check = !expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----");
					if (!check) {
						// Each space becomes CRLF, then the header and footer words are rejoined:
						// "-----BEGIN RSA PUBLIC KEY-----" first splits into
						// "-----BEGIN\r\nRSA\r\nPUBLIC\r\nKEY-----" and the second Replace
						// restores it.
						string pem = expected.Replace(" ", "\r\n");
						pem = pem.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
						// At most one leading CR and one leading LF are dropped, and CRLF is
						// appended when absent, before an exact, case-sensitive string comparison.
						check = !pem.StartsWith("\r");
						if (!check) {
							pem = StringSlicer.x(pem, 1);
						}
						check = !pem.StartsWith("\n");
						if (!check) {
							pem = StringSlicer.x(pem, 1);
						}
						check = pem.EndsWith("\r\n");
						if (!check) {
							pem += "\r\n";
						}
						check = !parsed.p().Equals(pem);
						result = false;
						if (!check) {
							result = true;
						}
					} else {
						check = !expected.StartsWith("-----BEGIN CERTIFICATE-----");
						if (!check) {
							// Same normalization for a certificate: "-----BEGIN CERTIFICATE-----
							// AB CD -----END CERTIFICATE-----" becomes "-----BEGIN
							// CERTIFICATE-----\r\nAB\r\nCD\r\n-----END CERTIFICATE-----\r\n".
							string pem = expected.Replace(" ", "\r\n");
							pem = pem.Replace("\r\nCERTIFICATE", " CERTIFICATE");
							check = !pem.StartsWith("\r");
							if (!check) {
								pem = StringSlicer.x(pem, 1);
							}
							check = !pem.StartsWith("\n");
							if (!check) {
								pem = StringSlicer.x(pem, 1);
							}
							check = pem.EndsWith("\r\n");
							if (!check) {
								pem += "\r\n";
							}
							// The normalized text, as ASCII bytes, must equal the raw certificate
							// bytes, so this branch accepts only a certificate supplied as that
							// exact text. Lengths are checked first, so the loop never indexes
							// past either array.
							byte[] pemBytes = new System.Text.ASCIIEncoding().GetBytes(pem);
							result = true;
							check = pemBytes.Length == certificate.Length;
							if (!check) {
								result = false;
							} else {
								for (int index = 0; index < certificate.Length; index++) {
									check = certificate[index] == pemBytes[index];
									if (!check) {
										result = false;
										break;
									}
								}
							}
						} else {
							// Any other value is given to o on a fresh object and the bytes from H
							// must equal the certificate byte for byte. A null certificate throws
							// on Length here, and the catch turns that into false.
							result = true;
							parsed = new pR();
							parsed.o(expected);
							check = parsed.H().Length == certificate.Length;
							if (!check) {
								result = false;
							} else {
								for (int index = 0; index < certificate.Length; index++) {
									check = certificate[index] == parsed.H()[index];
									if (!check) {
										result = false;
										break;
									}
								}
							}
						}
					}
				}
			}
		}
		catch (Exception)
		{
			// Parse or comparison failures reject rather than fall back to the caller's flag.
			result = false;
		}
		CertificateValidator.LogCertificateDecision(logFile, expected, certificate, result);
		return result;
	}

	protected internal ColumnIndex AcceptedCertificates = new ColumnIndex();
	protected internal ITableConnection ConnectionSettings = null;
	protected internal byte[] CertificateData = null;
	protected internal ColumnIndex RejectedCertificates = new ColumnIndex();
	protected internal bool IsTrusted = true;
	private string subjectName = null;
	private string issuerName = null;
	private string thumbprint = null;
	private string storeName = null;
	private string storePassword = null;
	private bool useStore = true;
}
}
