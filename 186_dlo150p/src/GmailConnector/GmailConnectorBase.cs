namespace GmailConnector
{
	using System;
	using System.Data;
	using System.Runtime;
	using System.Security;
	using System.Text;

	using System.Resources;

	/**
	 * Base class for Gmail operations. Collects SSL certificate details, status messages and errors.
	 */
	internal class GmailConnectorBase  
	{

		public void Finish()
		{
			if (sslInfoEnabled)
			{
				AddSslInfo();
			}
			AddErrors();
			connection.tf();
		}
				
		
	
	
	
		public void WriteValue(string name, string value)
		{
			if (sslInfoEnabled)
			{
				AddSslInfo();
			}
			AddErrors();
			connection.pv(name, value);
		}
	
				
	

		#region Security Methods
			
		public void AddSslInfo()
		{
			CertificateParser cert;
			int i;
			if (certificateData != null && certificateData.Length > 0)
			{	 
				if (this.subject == null)
				{
					cert = new CertificateParser();
					cert.o(certificateData);
					effectiveDate = cert.V();
					this.issuer = cert.P();
					serialNumber = cert.g();
					expirationDate = cert.m();
					this.subject = cert.S();
				}	

				connection.ps("ssl:effectivedate", effectiveDate);
				connection.ps("ssl:expirationdate", expirationDate);
				connection.ps("ssl:issuer", this.issuer);
				connection.ps("ssl:subject", this.subject);
				connection.ps("ssl:serialnum", serialNumber);
			}
			if (!OperationHelper.Bh(connection.tE("")) && IntParser.S(connection.tE("")))
			{
				if (statusMessages != null)
				{
					for (i = 0; i < statusMessages.X(); i++)
					{
						connection.ps("ssl:status#", (string)statusMessages.W(i));
					}
				}
			}
		}


		public void AddErrors()
		{
			int i;
			if (errorMessages != null && !certificateAccepted)
			{
				for (i = 0; i < errorMessages.X(); i++)
				{
					connection.ps("error#", (string)errorMessages.W(i));
				}
			}
		}
		

		public static void LogCertificate(string logFile, string certName, byte[] serverCert, bool accepted)
		{
			try 
			{
				FileLogger writer;
				if (!OperationHelper.Bh(logFile))
				{
					writer = FileLogger.o(logFile);
					if (writer != null)
					{
						FileLogger target = writer;
						int level = 4;
						string message = "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}";
						string[] values = new string[]{certName, OperationHelper.KW(serverCert), OperationHelper.BY(accepted)};
						target.L(level, message, values);
					}
				}
			}
			catch (Exception)
			{} // NOP
		}
		
		
		/// <Summary>
		/// Check a server certificate against a user-specified certificate.
		/// </Summary>
		/// <Param name="config">Connector configuration</Param>
		/// <Param name="serverCert">Server cerificate being validated</Param>
		/// <Param name="certAccept">Whether server certificate is acceptable</Param>
		/// <Returns>Whether server certificate is acceptable after user-specified certificate validation</Returns>
		public static bool ValidateCertificate(IRequestContext config, byte[] serverCert, bool certAccept)
		{
			bool result;
			bool accepted = certAccept;
			if (config == null)
			{
				result = accepted;
			}
			else
			{
				string certName = config.tE("sslcert");
				string logFile = config.tE("logfile");
				result = VerifyCertificate(certName, logFile, serverCert, certAccept);
			}
			return result;
		}
		
		/// <Summary>
		/// Check a server certificate against a user-specified certificate.
		/// </Summary>
		/// <Param name="certName">The certificate to be accepted from the server; any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified, any valid certificate is accepted.</Param>
		/// <Param name="logFile">Logfile to which the result of the comparison is written</Param>
		/// <Param name="serverCert">Server cerificate being validated</Param>
		/// <Param name="certAccept">Whether server certificate is acceptable</Param>
		/// <Returns>Whether server certificate is acceptable after user-specified certificate validation</Returns>
		public static bool VerifyCertificate(string certName, string logFile, byte[] serverCert, bool certAccept)
		{
			bool accepted = certAccept;
			string name = "";
			{
				try 
				{
					name = certName;

					//check the usual cases first
					if (name != null && name.Length > 0 && !name.ToLower().Equals("trusted"))
					{
						// '*' specified, skip validation
						if (name.Equals("*"))
						{
							LogCertificate(logFile, name, serverCert, true);
							return true;
						}
					
						CertificateParser cert = new CertificateParser();
						cert.o(serverCert);
					 
						//check subject common name and subject name
						if (StringHelper.V(name, cert.c()))
						{
							accepted = true;
						}
						else if (StringHelper.V(name, cert.y()))
						{
							accepted = true;
						}
						else if (name.StartsWith("-----BEGIN RSA PUBLIC KEY-----"))
						{
							//check public key
							
							//cleanup the format so that it will look like the output of the certificate's public key
							string s = name.Replace(" ", "\r\n");
							s = s.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
							
							if (s.StartsWith("\r"))
							{
								s = StringHelper.c(s, 1);
							}
							
							if (s.StartsWith("\n"))
							{
								s = StringHelper.c(s, 1);
							}
							
							if (!s.EndsWith("\r\n"))
							{
								s += "\r\n";	
							}
							
							accepted = false;
							if (cert.e().Equals(s))
							{
								accepted = true;
							}
						}
						else if (name.StartsWith("-----BEGIN CERTIFICATE-----"))
						{
							string s = name.Replace(" ", "\r\n");
							s = s.Replace("\r\nCERTIFICATE", " CERTIFICATE");
							
							if (s.StartsWith("\r"))
							{
								s = StringHelper.c(s, 1);
							}
							
							if (s.StartsWith("\n"))
							{
								s = StringHelper.c(s, 1);
							}
							
							if (!s.EndsWith("\r\n"))
							{
								s += "\r\n";	
							}
							
							byte[] expected = new System.Text.ASCIIEncoding().GetBytes(s);
							
							accepted = true;
							
							//check each byte
							if (expected.Length != serverCert.Length)
							{
								accepted = false;
							}
							else
							{
								for (int i = 0; i < serverCert.Length; i++)
								{
									if (serverCert[i] != expected[i])
									{
										accepted = false;
										break;
									}
								}
							}
						}
						else
						{
							//else check specific PEM certificate, note this is different than the public key
							accepted = true;
							
							cert = new CertificateParser();
							cert.W(name);
							
							if (cert.N().Length != serverCert.Length)
							{
								accepted = false;
							}
							else
							{
								for (int i = 0; i < serverCert.Length; i++)
								{
									if (serverCert[i] != cert.N()[i])
									{
										accepted = false;
										break;
									}
								}
							}
						}
					}
				}
				catch (Exception) 
				{
					accepted = false;
				} // NOP
				
				LogCertificate(logFile, name, serverCert, accepted);
				return accepted;
			}
		}
		
		public void ReportEvent(string source, int code, string message)
		{
		}
		
		public void ReportMessage(string name, string value)
		{
		}
		
		#endregion
		
		public void AddLog(int level, string message)
		{
			try
			{
				if (!OperationHelper.Bh(connection.tE("showlog")) && IntParser.S(connection.tE("showlog")))
				{
					connection.ps("log#", message);
				}
			}
			catch (Exception)
			{
			}
		}

			public void ReportProgress(int percent){}
		
		public void ReportBytes(int direction, long bytes, int percent){}

		public void ReportTransfer(int direction, long bytes, int percent, string text){}

			public void ReportCount(int count){}

		public void AddError(int code, string message)
		{
			errorMessages.Add(message);
		}

		public void SetCertificate(byte[] certData, string subject, string issuer, string status, bool[] accept)
		{
			try 
			{
				accept[0] = ValidateCertificate(connection, certData, accept[0]);
				certificateAccepted = accept[0];
				certificateData = certData;
			} 
			catch (Exception) 
			{
				//NOP
			}
		}

		public void AddStatus(string message)
		{
			statusMessages.Add(message);
		}
		#region Default Overrides


		#endregion

		#region Constructors
		protected internal JsonArray statusMessages = new JsonArray(); // SSL status
		protected internal IRequestContext connection = null;
		protected internal byte[] certificateData = null; // cert
		protected internal JsonArray errorMessages = new JsonArray(); // Error
		protected internal bool certificateAccepted = true;
		private string effectiveDate = null;
		private string expirationDate = null;
		private string issuer = null;
		private string subject = null;
		private string serialNumber = null;
		private bool sslInfoEnabled = true;
		
		public GmailConnectorBase()
		{}
		#endregion
	}
}
