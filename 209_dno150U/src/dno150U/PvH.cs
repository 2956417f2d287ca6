/*
 * Decides whether the server certificate offered during an SSL handshake is accepted, using an
 * authorized-certificate setting. O handles each handshake and passes the context held in caa to
 * S. S reads the "sslcert" and "logfile" values from that context and hands them to Y. Y compares
 * the setting with the server certificate in several forms and logs the verdict through W. O keeps
 * that verdict in cab and the certificate bytes in d, while C and A collect strings into c and D.
 */
namespace dno150U
{
    using System;
    using System.Data;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml.Schema;
	using System.CodeDom;
	using System.Web;
	using System.Management;

	internal class PvH {
		/* Validates the server on a per certificate basis when SSL is used. */
		protected internal Pes D = new Pes();
		/// <summary>
		/// Strings passed to C(int, string), in arrival order; the index argument is not kept.
		/// </summary>
		protected internal Pes c = new Pes();
		/// <summary>
		/// Certificate bytes from the latest O call; null until one has run.
		/// </summary>
		protected internal byte[] d = null;
		/// <summary>
		/// Context that O hands to S; while it is null, S returns the caller's accept flag
		/// unchanged.
		/// </summary>
		protected internal PnY caa = null;
		/// <summary>
		/// Verdict of the latest O call; true before any handshake is checked.
		/// </summary>
		protected internal bool cab = true;
		private bool enabled = true;

		public void U(bool enabled) {
			this.enabled= enabled;
		}
		
		/*----------write results from user SSL validation------------ */
		public static void W(string logFile, string authorizedCert, byte[] serverCert, bool accepted) {
			// Failures while logging are swallowed, so writing the log cannot change or abort the
			// verdict.
			try
			{
				bool skip= Pcg.IY(logFile);
				if (!skip) {
					PLq log= PLq.M(logFile);
					skip= log == null;
					if (!skip) {
						log.I(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[] { authorizedCert, Pcg.ll(serverCert), Pcg.Iv(accepted)});
					}
				}
			}
			catch (Exception) {
			}
		}
		
		/*--------validates the server on a per certificate basis-----------
			The "Trusted" cert means the OS native SSL store will be used */
		public static bool S(PnY context, byte[] serverCert, bool trusted) {
			bool result = trusted;
			// skip is true when a context exists; a null context returns the trusted flag at once,
			// without reading any settings.
			bool skip= !(context == null);
			if (!skip)
			{
				return result;
			}
			string cert= context.GE("sslcert");
			string logfile= context.GE("logfile");
			result = dno150U.PvH.Y(cert, logfile, serverCert, trusted);
			return result;
		}
		
		/*--------validates the server on a per certificate basis-----------
			The "Trusted" cert means the OS native SSL store will be used */
		public static bool Y(string authorizedCert, string logFile, byte[] serverCert, bool trusted) {
			string authCert = "";
			bool accepted = trusted;
			try {
				authCert = authorizedCert;
				// A null, empty or "trusted" setting (in any case) defers to the caller's trusted
				// flag, which is logged and returned as is.
				bool skip= authCert != null && authCert.Length > 0 && !authCert.ToLower().Equals("trusted");
				if (!skip) {
					dno150U.PvH.W(logFile, authCert, serverCert, accepted);
					return accepted;
				}
				// A setting of exactly "*" accepts any server certificate.
				skip= !authCert.Equals("*");
				if (!skip) {
					dno150U.PvH.W(logFile, authCert, serverCert, true);
					return true;
				}

				// The server certificate is parsed once. Its Y() and S() forms are matched against
				// the setting through PHX.d before the PEM and raw-byte comparisons are tried.
				UF certificate = new UF();
				certificate.P(serverCert);
				
				skip= !dno150U.PHX.d(authCert, certificate.Y());
				if (!skip) {
					accepted = true;
				}
				else {
					skip= !dno150U.PHX.d(authCert, certificate.S());
					if (!skip) {
						accepted = true;
					}
					else {
						skip= !authCert.StartsWith("-----BEGIN RSA PUBLIC KEY-----");
						if (!skip) {
							// Each space becomes CRLF, then the header words are joined again. So
							// "-----BEGIN RSA PUBLIC KEY----- AAA -----END RSA PUBLIC KEY-----"
							// becomes three CRLF-separated lines for comparison with
							// certificate.d().
							string certSTR = authCert.Replace(" ", "\r\n");
							certSTR = certSTR.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
							// One leading CR and then one leading LF are dropped, and CRLF is
							// appended when missing, so the string starts at the header and ends
							// in CRLF.
							skip= !certSTR.StartsWith("\r");
							if (!skip){
								certSTR= dno150U.PHX.W(certSTR, 1);
							}
							skip= !certSTR.StartsWith("\n");
							if (!skip){
								certSTR= dno150U.PHX.W(certSTR, 1);
							}
							skip= certSTR.EndsWith("\r\n");
							if (!skip){
								certSTR += "\r\n";
							}
							skip= !certificate.d().Equals(certSTR);
							accepted = false;
							if (!skip) {
								accepted = true;
							}
						}
						else {
							skip= !authCert.StartsWith("-----BEGIN CERTIFICATE-----");
							if (!skip) {
								// The same reshaping applies to a certificate PEM: "-----BEGIN
								// CERTIFICATE----- MIIB -----END CERTIFICATE-----" becomes
								// "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
								// CERTIFICATE-----\r\n". Its ASCII bytes must then equal
								// serverCert byte for byte.
								string certSTR = authCert.Replace(" ", "\r\n");
								certSTR = certSTR.Replace("\r\nCERTIFICATE", " CERTIFICATE");
								skip= !certSTR.StartsWith("\r");
								if (!skip){
									certSTR= dno150U.PHX.W(certSTR, 1);
								}
								skip= !certSTR.StartsWith("\n");
								if (!skip){
									certSTR= dno150U.PHX.W(certSTR, 1);
								}
								skip= certSTR.EndsWith("\r\n");
								if (!skip){
									certSTR += "\r\n";
								}

								byte[] consCert = new ASCIIEncoding().GetBytes(certSTR);
								accepted= true;
								// A length mismatch rejects at once; otherwise the first differing
								// byte rejects and ends the loop.
								skip= consCert.Length == serverCert.Length;
								if (!skip) {
									accepted = false;
								} 
								else {
									for (int k = 0; k < serverCert.Length; k++) {
										skip= serverCert[k] == consCert[k];
										if (!skip) {
											accepted = false;
											break;
										}
									}
								}
							} 
							else {
								accepted= true;
								// Any other setting is loaded into a new UF through H, and its U()
								// bytes must match serverCert in both length and content.
								certificate = new UF();
								certificate.H(authCert);
								skip= certificate.U().Length == serverCert.Length;
								if (!skip) {
									accepted = false;
								}
								else {
									for (int k = 0; k < serverCert.Length; k++) {
										skip= serverCert[k] == certificate.U()[k];
										if (!skip) {
											accepted = false;
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception) {
				// An exception anywhere in parsing or comparing rejects the certificate, and the
				// rejection is still logged below.
				accepted = false;
			}
			// Every path through Y, including the early returns and the catch, calls W once before
			// returning.
			dno150U.PvH.W(logFile, authCert, serverCert, accepted);
			return accepted;
		}

		public void j(string text, int code, string message) {
		}

		public void U(string name, string value) {
		}

		public void C(int code) {
			
		}

		public void v(int code) {
		}

		/*------collect the server certificate chain-------------------*/
		public void C(int index, string certificate) {
			c.Add(certificate);
		}

		/*------check if the server certificate is valid---------------*/
		public void O(byte[] serverCert, string issuer, string subject, string status, bool[] accept) {
			try {
				// accept[0] carries the caller's default verdict in and the final verdict out. If
				// S throws, accept[0], cab and d keep their earlier values.
				accept[0] = dno150U.PvH.S(caa, serverCert, accept[0]);
				this.cab = accept[0];
				d = serverCert;
			}
			catch (Exception) {
			}
		}
		
		public void A(string value) {
			D.Add(value);
		}
	}
}
