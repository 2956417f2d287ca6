/*
 * Checks server certificates and writes certificate details, status lines and errors into the
 * request context. OnResponseReceived decides acceptance through ValidateFromRequest, which reads
 * the sslcert and logfile settings, and stores the certificate bytes. Flush and WriteEntry then
 * emit certificate fields through LoadCertificate, plus the collected errors when the certificate
 * was rejected, before their own context call. ReportError and AddStatus fill the lists those
 * writes read.
 */
using System;
using CalendarEvents;
namespace CalendarEvents
{
	internal class SecureResponseHandler
	{
		/// <summary>
		/// Status strings from AddStatus, written as ssl:status# entries only when showsslstatus
		/// parses as true.
		/// </summary>
		protected internal JsonArray StatusList = new JsonArray();
		protected internal RequestContext Context = null;
		protected internal byte[] CertBytes = null;
		protected internal JsonArray ErrorList = new JsonArray();
		/// <summary>
		/// Starts true, so errors stay unwritten until a certificate check rejects.
		/// </summary>
		protected internal bool CertAccepted = true;
		/// <summary>
		/// Certificate details parsed once and cached; a null subject means they are not parsed
		/// yet.
		/// </summary>
		private string effectiveDate = null;
		private string expirationDate = null;
		private string issuer = null;
		private string subject = null;
		private string serialNumber = null;
		private bool writeCertInfo = true;
		public void Flush()
		{
			// Certificate fields and pending errors are written ahead of the final Context.ka
			// call.
			if (writeCertInfo)
			{
				LoadCertificate();
			}
			WriteErrors();
			Context.ka();
		}
		public void WriteEntry(string name, string value)
		{
			if (writeCertInfo)
			{
				LoadCertificate();
			}
			WriteErrors();
			Context.tY(name, value);
		}
		public void LoadCertificate()
		{
			if (CertBytes != null && CertBytes.Length > 0)
			{
				// Parses CertBytes only on the first call; later calls reuse the cached strings
				// even if CertBytes has since changed.
				if (subject == null)
				{
					CertificateInfo info = new CertificateInfo();
					info.F(CertBytes);
					effectiveDate = info.x();
					issuer = info.j();
					serialNumber = info.g();
					expirationDate = info.T();
					subject = info.s();
				}
				Context.tD("ssl:effectivedate", effectiveDate);
				Context.tD("ssl:expirationdate", expirationDate);
				Context.tD("ssl:issuer", issuer);
				Context.tD("ssl:subject", subject);
				Context.tD("ssl:serialnum", serialNumber);
			}
			if (!ValueHelper.LC(Context.kJ("showsslstatus")) && ValueParser.ParseBool(Context.kJ("showsslstatus")) && StatusList != null)
			{
				int index = 0;
				while (index < StatusList.i())
				{
					Context.tD("ssl:status#", (string)StatusList.x(index));
					index++;
				}
			}
		}
		public void WriteErrors()
		{
			// Errors are written only when the last certificate check rejected; otherwise
			// ErrorList keeps them unwritten.
			if (ErrorList != null && !CertAccepted)
			{
				int index = 0;
				while (index < ErrorList.i())
				{
					Context.tD("error#", (string)ErrorList.x(index));
					index++;
				}
			}
		}
		public static void LogCertificate(string logFile, string sslCert, byte[] serverCert, bool accepted)
		{
			try
			{
				if (!ValueHelper.LC(logFile))
				{
					Logger logger = Logger.u(logFile);
					if (logger != null)
					{
						// Failures while logging are swallowed, so they cannot change the
						// validation result.
						logger.g(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[]{sslCert, ValueHelper.Lv(serverCert), ValueHelper.kZ(accepted)});
					}
				}
			}
			catch (Exception)
			{
			}
		}
		public static bool ValidateFromRequest(RequestContext context, byte[] serverCert, bool accepted)
		{
			bool result = accepted;
			// Without a context, the caller's own decision is returned unchanged.
			if (context != null)
			{
				string sslCert = context.kJ("sslcert");
				string logFile = context.kJ("logfile");
				result = ValidateCertificate(sslCert, logFile, serverCert, accepted);
			}
			return result;
		}
		public static bool ValidateCertificate(string sslCert, string logFile, byte[] serverCert, bool accepted)
		{
			bool result = accepted;
			string setting = "";
			try
			{
				setting = sslCert;
				// A null, empty or "trusted" setting (in any case) keeps the caller's decision,
				// and "*" accepts any certificate; both paths log before returning.
				if (setting == null || ((setting.Length == 0) || (setting.ToLower().Equals("trusted"))))
				{
					LogCertificate(logFile, setting, serverCert, result);
					return result;
				}
				if (setting.Equals("*"))
				{
					LogCertificate(logFile, setting, serverCert, true);
					return true;
				}
				CertificateInfo info = new CertificateInfo();
				info.F(serverCert);
				// A setting that StringHelper2.g matches against info.r() or info.H() of the
				// parsed server certificate accepts it.
				if (StringHelper2.g(setting, info.r()))
				{
					result = true;
				}
				else if (StringHelper2.g(setting, info.H()))
				{
					result = true;
				}
				else if (setting.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
				{
					// Rebuilds PEM text from a single-line setting: spaces become CRLF, then the
					// header words are rejoined. So "-----BEGIN RSA PUBLIC KEY----- AB CD" becomes
					// "-----BEGIN RSA PUBLIC KEY-----\r\nAB\r\nCD\r\n" once the final CRLF is
					// added, and the result must equal info.u() exactly.
					string pem = setting.Replace(" ", "\r\n");
					pem = pem.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
					if (pem.StartsWith("\r"))
					{
						pem = StringHelper2.L(pem, 1);
					}
					if (pem.StartsWith("\n"))
					{
						pem = StringHelper2.L(pem, 1);
					}
					if (!pem.EndsWith("\r\n"))
					{
						pem += "\r\n";
					}
					result = false;
					if (info.u().Equals(pem))
					{
						result = true;
					}
				}
				else if (setting.StartsWith("-----BEGIN CERTIFICATE-----"))
				{
					// The same rebuild for a certificate rejoins "-----BEGIN\r\nCERTIFICATE-----".
					// The resulting text's ASCII bytes must then match serverCert byte for byte,
					// with lengths checked first.
					string pem = setting.Replace(" ", "\r\n");
					pem = pem.Replace("\r\nCERTIFICATE", " CERTIFICATE");
					if (pem.StartsWith("\r"))
					{
						pem = StringHelper2.L(pem, 1);
					}
					if (pem.StartsWith("\n"))
					{
						pem = StringHelper2.L(pem, 1);
					}
					if (!pem.EndsWith("\r\n"))
					{
						pem += "\r\n";
					}
					byte[] bytes = (new System.Text.ASCIIEncoding()).GetBytes(pem);
					result = true;
					if (serverCert.Length != bytes.Length)
					{
						result = false;
					}
					else
					{
						int index = 0;
						while (index < serverCert.Length)
						{
							if (serverCert[index] != bytes[index])
							{
								result = false;
								break;
							}
							index++;
						}
					}
				}
				else
				{
					// Any other setting is loaded into a fresh CertificateInfo through info.i, and
					// the bytes from info.d() must equal serverCert in both length and content.
					result = true;
					info = new CertificateInfo();
					info.i(setting);
					if (info.d().Length != serverCert.Length)
					{
						result = false;
					}
					else
					{
						int index = 0;
						while (index < serverCert.Length)
						{
							if (serverCert[index] != info.d()[index])
							{
								result = false;
								break;
							}
							index++;
						}
					}
				}
			}
			catch (Exception)
			{
				// Any exception during parsing or comparison rejects the certificate; the final
				// decision is then logged like every other outcome.
				result = false;
			}
			LogCertificate(logFile, setting, serverCert, result);
			return result;
		}
		public void ReportStatus(string name, int code, string text)
		{
		}
		public void ReportWarning(string name, string text)
		{
		}
		public void LogMessage(int level, string message)
		{
			try
			{
				// Writes a log# entry only when ValueHelper.LC returns false for showlog and the
				// setting parses as true; exceptions are ignored.
				bool show = ValueHelper.LC(Context.kJ("showlog"));
				if (!show)
				{
					show = ValueParser.ParseBool(Context.kJ("showlog"));
					if (show)
					{
						Context.tD("log#", message);
					}
				}
			}
			catch (Exception)
			{
			}
		}
		public void ReportStart(int id)
		{
		}
		public void ReportProgress(int id, long bytes, int percent)
		{
		}
		public void ReportBytes(int id, long bytes, int percent, string text)
		{
		}
		public void ReportEnd(int id)
		{
		}
		public void ReportError(int code, string message)
		{
			// Collected errors are written only through WriteErrors, and only after a rejected
			// certificate.
			ErrorList.Add((object)message);
		}
		public void OnResponseReceived(byte[] certificate, string c, string d, string l, bool[] accept)
		{
			try
			{
				// The decision is written back into accept[0] so the caller sees it, and is kept
				// in CertAccepted for WriteErrors. If validation throws, both keep their old
				// values and CertBytes is not updated.
				CertAccepted = accept[0] = ValidateFromRequest(Context, certificate, accept[0]);
				CertBytes = certificate;
			}
			catch (Exception)
			{
			}
		}
		public void AddStatus(string status)
		{
			StatusList.Add((object)status);
		}
	}
}
