/*
 * Decides whether a server certificate is trusted, and reports certificate details and errors
 * through the connection object held in e. The y callback runs the trust check for the first
 * certificate, records the verdict in Y and keeps its bytes in q. Gr and V(int,string) collect
 * status lines and error messages along the way. A then writes the certificate properties and
 * status lines (h), and the errors only if the certificate was rejected (L), before calling
 * e.WP(). The static D compares the certificate against the sslcert setting and logs every
 * decision to the configured log file.
 */
namespace rfo150q
{
	using System;

	using System.Text ;

	internal class FBB
	{
		public void N(bool value)
		{
			reportCertificate = value;
		}

		/// <summary>
		/// h has nothing to report from q until y has stored a certificate, so y must run before
		/// this call.
		/// </summary>
		public void A()
		{
			bool cond = !reportCertificate ;
			if (!cond)
				h() ;

			L() ;
			e.WP() ;
		}

		public void h()
		{
			bool cond = this.q == null || !(this.q.Length > 0) ;
			if (!cond)
			{
				// Parsing happens once: after a parse gives a subject, later calls reuse the
				// cached fields instead of reading q again.
				cond = !(subject == null) ;
				if (!cond)
				{
					ro cert  = new ro() ;
					cert.A(this.q) ;

					effectiveDate = cert.V() ;
					issuer = cert.o() ;
					serialNumber = cert.R() ;
					expirationDate = cert.p() ;
					subject = cert.U() ;
				}

				e.dO("ssl:effectivedate", effectiveDate) ;
				e.dO("ssl:expirationdate", expirationDate) ;
				e.dO("ssl:issuer", issuer) ;
				e.dO("ssl:subject", subject) ;
				e.dO("ssl:serialnum", serialNumber) ;
			}


			cond = FvE.Bj(e.WO("")) || !XGD.M(e.WO("")) || l == null ;
			if (!cond)
			{
				// Every status collected by Gr is written under the same key, with one dO call per
				// entry.
				for (int index = 0 ; index < l.J() ; index++)
					e.dO("ssl:status#", (string)l.k(index)) ;
			}
		}

		public void L()
		{
			// Errors from V(int,string) are written only when Y is false, meaning the last check
			// in y rejected the certificate. While Y keeps its initial true, nothing is reported.
			bool cond = cje == null || Y ;
			if (!cond)
			{
				// errors occurred
				for (int index = 0 ; index < cje.J() ; index++)
					e.dO("error#", (string) cje.k(index)) ;
			}
		}

		/// <summary>
		/// Writes one level-4 audit line to the log named by logFile. An empty name skips logging,
		/// and any failure while opening or writing is swallowed, so logging never changes the
		/// trust result.
		/// </summary>
		public static void V(string logFile, string trusted, byte[] certificate, bool accepted)
		{
			try
			{
				bool cond = FvE.Bj(logFile) ;
				if (!cond)
				{
					FIm log = FIm.p(logFile) ;
					cond = log == null ;
					if (!cond)
						log.M(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string [] {trusted, FvE.yX(certificate), FvE.BD(accepted)});
				}
			}
			catch (System.Exception) {}
		}

		/// <summary>
		/// A null connection returns defaultAccepted without logging. Otherwise the sslcert and
		/// logfile settings are passed to D.
		/// </summary>
		public static bool N(FDX connection, byte[] certificate, bool defaultAccepted)
		{
			bool accepted = defaultAccepted ;
			bool cond = !(connection == null) ;
			if (!cond)
				return accepted ;

			string trusted = connection.WO("sslcert") ;
			string logFile = connection.WO("logfile") ;
			return FBB.D(trusted, logFile, certificate, defaultAccepted) ;
		}


		/// <summary>
		/// Checks the forms of trustedCert in this order. An unset value or "trusted" keeps the
		/// default, and "*" accepts anything. Next come a match against two values read from the
		/// parsed certificate, then a PEM public key, then a PEM certificate. Last, any other
		/// encoded certificate is compared byte for byte. Every path that returns logs its outcome.
		/// </summary>
		public static bool D(string trustedCert, string logFile, byte[] certificate, bool defaultAccepted)
		{
			bool accepted = defaultAccepted ;
			string trusted = "" ;
			try
			{
				trusted = trustedCert ;
				// An empty value or a case-insensitive "trusted" leaves the decision to
				// defaultAccepted.
				bool cond = trusted != null && trusted.Length > 0 && !trusted.ToLower().Equals("trusted") ;
				if (!cond)
				{
					FBB.V(logFile, trusted, certificate, accepted) ;
					return accepted ;
				}

				cond = !trusted.Equals("*") ;
				if (!cond)
				{
					FBB.V(logFile, trusted, certificate, true) ;
					return true ;
				}

				ro cert  = new ro() ;
				cert.A(certificate) ;
				cond = !FwG.h(trusted, cert.x()) ;
				if (!cond)
					accepted = true ;
				else
				{
					cond = !FwG.h(trusted, cert.k()) ;
					if (!cond)
						accepted = true ;
					else
					{
						// Spaces stand in for line breaks here. For example, "-----BEGIN RSA
						// PUBLIC KEY----- AAA" becomes
						// "-----BEGIN\r\nRSA\r\nPUBLIC\r\nKEY-----\r\nAAA". The next Replace then
						// restores " RSA PUBLIC " in the header and footer lines.
						cond = !trusted.StartsWith("-----BEGIN RSA PUBLIC KEY-----") ;
						if (!cond)
						{
							string pem = trusted.Replace(" ", "\r\n") ;
							pem = pem.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ") ;

							cond = !pem.StartsWith("\r") ;
							if (!cond)
								pem = FwG.A(pem, 1) ;

							cond = !pem.StartsWith("\n") ;
							if (!cond)
								pem = FwG.A(pem, 1) ;

							// A trailing CRLF is appended when missing, so the text can equal
							// cert.F() exactly.
							cond = pem.EndsWith("\r\n") ;
							if (!cond)
								pem += "\r\n" ;

							cond = !cert.F().Equals(pem) ;
							accepted = false ;
							if (!cond)
								accepted = true ;
						}
						else
						{
							cond = !trusted.StartsWith("-----BEGIN CERTIFICATE-----") ;
							if (!cond)
							{
								string pem = trusted.Replace(" ", "\r\n") ;
								pem = pem.Replace("\r\nCERTIFICATE", " CERTIFICATE") ;

								cond = !pem.StartsWith("\r") ;
								if (!cond)
									pem = FwG.A(pem, 1) ;

								cond = !pem.StartsWith("\n") ;
								if (!cond)
									pem = FwG.A(pem, 1) ;

								cond = pem.EndsWith("\r\n") ;
								if (!cond)
									pem += "\r\n" ;

								// The normalized PEM text is compared as ASCII bytes with the raw
								// certificate bytes. Acceptance needs an exact match, and a length
								// mismatch rejects at once.
								byte[] expected = (new System.Text.ASCIIEncoding()).GetBytes(pem) ;
								accepted = true ;

								cond = expected.Length == certificate.Length ;
								if (!cond)
									accepted = false ;
								else
								{

									for (int index = 0 ; index < certificate.Length ; index++)
									{
										cond = certificate[index] == expected[index] ;
										if (!cond)
										{
											accepted = false ;
											break;
										}
									}
								}
							}
							else
							{
								// Any other form is decoded by cert.E, and the resulting cert.D()
								// bytes must equal certificate exactly.
								accepted = true ;
								cert = new ro();
								cert.E(trusted) ;

								cond = cert.D().Length == certificate.Length ;
								if (!cond)
									accepted = false ;
								else
								{
									for (int index = 0 ; index < certificate.Length ; index++)
									{
										cond = certificate[index] == cert.D()[index] ;
										if (!cond)
										{
											accepted = false ;
											break ;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (System.Exception)
			{
				// A failure while parsing or comparing rejects the certificate instead of falling
				// back to the default.
				accepted = false ;
			}

			FBB.V(logFile, trusted, certificate, accepted) ;

			return accepted ;
		}

		public void E(string text, int code, string detail)
		{
		}

		public void A(string name, string value)
		{
		}

		/// <summary>
		/// Collects messages for L; the code argument is ignored.
		/// </summary>
		public void V(int code, string message)
		{
			cje.Add(message) ;
		}

		public void y(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			// Only check for the first certificate.
			try
			{
				// Only accept[0] is read and overwritten. If accept is empty, the exception is
				// swallowed and Y and q stay unchanged.
				Y = accept[0] = FBB.N(e, certEncoded, accept[0]) ;
				this.q = certEncoded ;
			}
			catch (System.Exception) {}
		}

		public void Gr(string status)
		{
			l.Add(status) ;
		}

		protected internal FJA l = new FJA() ;
		protected internal FDX e = null ;
		protected internal byte[] q = null;
		protected internal FJA cje = new FJA() ;
		/// <summary>
		/// Starts true, so L reports no errors until y records a rejection.
		/// </summary>
		protected internal bool Y = true ;
		private string effectiveDate = null ;
		private string expirationDate = null ;
		private string issuer = null ;
		private string subject = null ;
		private string serialNumber = null ;
		/// <summary>
		/// Set through N(bool). When it is false, A skips the certificate and status output.
		/// </summary>
		private bool reportCertificate = true;
	}
}
