/*
 * Provides the base class for the HTTP operations and the server certificate check.
 * ValidateServerCertificate reads the sslcert and logfile inputs from a context and hands them to
 * IsCertificateTrusted. IsCertificateTrusted compares the server's certificate bytes with the
 * expected value in one of several formats and records each decision through
 * LogCertificateAcceptance.
 */
using System;
using System.Web;
using System.Net.Sockets;
using System.Text;
namespace App.Labels
{
	internal class HttpOperationBase 
	{
		/// <summary>
		/// Any exception while logging is swallowed, so the logging step cannot change the trust
		/// decision. Nothing is logged when TQ holds for logFile or when D returns null.
		/// </summary>
		public static void LogCertificateAcceptance(string logFile, string sslCert, byte[] certBytes, bool accepted)
		{
			try{
				bool check = OperationUtils.TQ(logFile);
				if(!check)	{
					TraceLogger logger = TraceLogger.D(logFile);
					check = logger == null;
					if(!check)	{
						TraceLogger target = logger;
						int level = 4;
						string format = "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}";
						string[] args = new string[] {sslCert, OperationUtils.RO(certBytes), OperationUtils.TO(accepted)};
						target.i(level, format, args);
					}
				}
			}
			catch(Exception)
			{
			}
		}
		/// <summary>
		/// With no context there are no inputs to read, so defaultResult is returned and nothing is
		/// logged.
		/// </summary>
		public static bool ValidateServerCertificate(RequestContext context, byte[] certBytes, bool defaultResult)
		{
			bool fallback = defaultResult;
			bool noContext = context == null;
			bool result;
			if(noContext)	{
				result = fallback;
			}
			else	{
				string sslCert = context.CY("sslcert");
				string logFile = context.CY("logfile");
				result = IsCertificateTrusted(sslCert, logFile, certBytes, defaultResult);
			}
			return result;
		}
		/// <summary>
		/// The checks run in order, and the first that applies decides. A null or empty sslCert, or
		/// 'trusted' in any letter case, returns defaultResult; '*' accepts any certificate. A
		/// StringUtils.i match against either X() or a() of the parsed certificate accepts. PEM RSA
		/// public key and PEM certificate text are normalized and compared exactly. Anything else
		/// is decoded by CertificateInfo.w and compared byte by byte. Any exception rejects, and
		/// every path is logged.
		/// </summary>
		public static bool IsCertificateTrusted(string sslCert, string logFile, byte[] certBytes, bool defaultResult)
		{
			bool accepted = defaultResult;
			string expected = "";
			CertificateInfo certInfo;
			string normalized;
			byte[] expectedBytes;
			int index;
			bool result;
			try{
				expected = sslCert;
				bool check = expected != null && expected.Length > 0 && !expected.ToLower().Equals("trusted");
				if(!check)	{
					LogCertificateAcceptance(logFile, expected, certBytes, accepted);
					result = accepted;
					return result;
				}
				check = !expected.Equals("*");
				if(!check)	{
					LogCertificateAcceptance(logFile, expected, certBytes, true);
					result = true;
					return result;
				}
				certInfo = new CertificateInfo();
				certInfo.O(certBytes);
				check = !StringUtils.i(expected, certInfo.X());
				if(!check)	{
					accepted = true;
				}
				else 	{
					check = !StringUtils.i(expected, certInfo.a());
					if(!check)	{
						accepted = true;
					}
					else 	{
						check = !expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----");
						if(!check)	{
							// Every space becomes CRLF, and then the header's own spaces are
							// restored. '-----BEGIN RSA PUBLIC KEY-----' first becomes
							// '-----BEGIN\r\nRSA\r\nPUBLIC\r\nKEY-----', and the next replacement
							// turns it back.
							normalized = expected.Replace(" ", "\r\n");
							normalized = normalized.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
							check = !normalized.StartsWith("\r");
							if(!check)	{
								normalized = StringUtils.h(normalized, 1);
							}
							check = !normalized.StartsWith("\n");
							if(!check)	{
								normalized = StringUtils.h(normalized, 1);
							}
							// The comparison below is exact string equality with certInfo.V(), so
							// every line ending must match, including the final CRLF.
							check = normalized.EndsWith("\r\n");
							if(!check)	{
								normalized += "\r\n";
							}
							check = !certInfo.V().Equals(normalized);
							accepted = false;
							if(!check)	{
								accepted = true;
							}
						}
						else 	{
							check = !expected.StartsWith("-----BEGIN CERTIFICATE-----");
							if(!check)	{
								// For example, '-----BEGIN CERTIFICATE----- MIIB -----END
								// CERTIFICATE-----' becomes '-----BEGIN
								// CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----\r\n' after
								// these steps. Its ASCII bytes must then equal certBytes exactly.
								normalized = expected.Replace(" ", "\r\n");
								normalized = normalized.Replace("\r\nCERTIFICATE", " CERTIFICATE");
								check = !normalized.StartsWith("\r");
								if(!check)	{
									normalized = StringUtils.h(normalized, 1);
								}
								check = !normalized.StartsWith("\n");
								if(!check)	{
									normalized = StringUtils.h(normalized, 1);
								}
								check = normalized.EndsWith("\r\n");
								if(!check)	{
									normalized += "\r\n";
								}
								expectedBytes = new ASCIIEncoding().GetBytes(normalized);
								accepted = true;
								// A length mismatch rejects before the loop starts, which also
								// keeps the indexed reads in range.
								check = expectedBytes.Length == certBytes.Length;
								if(!check)	{
									accepted = false;
								}
								else 	{
									index = 0;
									while(index < certBytes.Length)
									{
										check = certBytes[index] == expectedBytes[index];
										if(!check)	{
											accepted = false;
											break;
										}
										++index;
									}
								}
							}
							else 	{
								accepted = true;
								certInfo = new CertificateInfo();
								certInfo.w(expected);
								check = certInfo.m().Length == certBytes.Length;
								if(!check)	{
									accepted = false;
								}
								else 	{
									index = 0;
									while(index < certBytes.Length)
									{
										check = certBytes[index] == certInfo.m()[index];
										if(!check)	{
											accepted = false;
											break;
										}
										++index;
									}
								}
							}
						}
					}
				}
			}
			catch(Exception)
			{
				accepted = false;
			}
			LogCertificateAcceptance(logFile, expected, certBytes, accepted);
			result = accepted;
			return result;
		}
		protected internal FieldCollection ValueList = new FieldCollection();
		/// <summary>
		/// Each operation's Execute assigns its context here before it builds its session.
		/// </summary>
		protected internal RequestContext Request = null;
		protected internal byte[] ServerCertificate = null;
		protected internal FieldCollection ResultList = new FieldCollection();
		protected internal bool AutoFollow = true;
		private string settingA = null;
		private string settingB = null;
		private string settingC = null;
		private string settingD = null;
		private string settingE = null;
		private bool enabled = true;
	}
}
