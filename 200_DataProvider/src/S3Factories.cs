/*
 * Configures and runs S3 bucket create and delete requests through LegacyStorageClient.
 * ClientOptionsBuilder maps connection settings, access policy and logging onto a client, while
 * S3ConnectionBase applies certificate settings and supplies empty callback handlers. Each bucket
 * operation builds a new client, configures certificates, registers itself for callbacks, applies
 * options, issues the request and then reports the bucket name as output. CreateBucketOperation
 * keeps the request context so its callbacks can log through ClientOptionsBuilder.
 */
namespace DataProvider
{
	using System;
	internal class ClientOptionsBuilder
	{
		/// <summary>
		/// Static, so it is shared by all callers; each ApplyConnectionOptions call overwrites it
		/// before passing it on.
		/// </summary>
		private static bool useManagedSecurityApi;

		/// <summary>
		/// Reads UseManagedSecurityAPI from the connection stored in the context, defaulting to
		/// false.
		/// </summary>
		public static void ApplyConnectionOptions(RequestContext context, LegacyStorageClient client)
		{
			ConnectionContext connection = (ConnectionContext)context.Lk("connection");
			ClientOptionsBuilder.useManagedSecurityApi = connection.GetBoolValue("UseManagedSecurityAPI", false);
			ClientOptionsBuilder.AppendConnectionOptions(context.OR(), client, ClientOptionsBuilder.useManagedSecurityApi);
		}

		/// <summary>
		/// Most optional settings are sent only when StringUtil.vO returns false for their value;
		/// the security token is tested against null instead.
		/// </summary>
		public static void AppendConnectionOptions(AttributeCollection2 settings, LegacyStorageClient client, bool managedSecurityApi)
		{
			string securityToken = settings.Lf("securitytoken");
			if (securityToken != null)
			{
				client.SendCommand(string.Concat("SessionToken=", settings.Lf("securitytoken")));
			}
			client.SetServiceName(settings.Lf("secretkey"));
			client.SetAccessKey(settings.Lf("accesskey"));
			client.SendCommand("UserAgent=EvdeFen Data Provider Engine - www.dataengine.example - Accepts: gzip");
			string uploadLimit = settings.Lf("SimpleUploadLimit");
			if (!StringUtil.vO(uploadLimit))
			{
				client.SendCommand(string.Concat("SimpleUploadLimit=", uploadLimit));
			}
			string firewallServer = settings.Lf("firewall_server");
			if (!StringUtil.vO(firewallServer))
			{
				client.ResetFirewall();
				// Firewall type, compared in lower case: tunnel gives 1, socks4 2, socks5 3, and
				// anything else 0.
				string firewallType = settings.Lf("firewall_type").ToLower();
				if (!firewallType.Equals("tunnel"))
				{
					if (!firewallType.Equals("socks4"))
					{
						if (!firewallType.Equals("socks5"))
						{
							client.SetFirewallType(0);
						}
						else
						{
							client.SetFirewallType(3);
						}
					}
					else
					{
						client.SetFirewallType(2);
					}
				}
				else
				{
					client.SetFirewallType(1);
				}
				// Host, port, user and password are applied only when client.GetProxyPort()
				// returns a nonzero value.
				if (client.GetProxyPort() != 0)
				{
					if (!StringUtil.vO(firewallServer))
					{
						client.SetFirewallHost(firewallServer);
					}
					string firewallPort = settings.Lf("firewall_port");
					if (!StringUtil.vO(firewallPort))
					{
						client.SetFirewallPort(IntParser.T(firewallPort));
					}
					string firewallUser = settings.Lf("firewall_user");
					if (!StringUtil.vO(firewallUser))
					{
						client.SetFirewallUser(firewallUser);
					}
					string firewallPassword = settings.Lf("firewall_password");
					if (!StringUtil.vO(firewallPassword))
					{
						client.SetFirewallPassword(firewallPassword);
					}
				}
			}
			string proxyServer = settings.Lf("proxy_server");
			if (!StringUtil.vO(proxyServer))
			{
				client.AddDefaultRule();
				client.SetAuthRealm(proxyServer);
				string proxyPort = settings.Lf("proxy_port");
				if (!StringUtil.vO(proxyPort))
				{
					client.SetAuthLevel(IntParser.T(proxyPort));
				}
				string proxyUser = settings.Lf("proxy_user");
				if (!StringUtil.vO(proxyUser))
				{
					client.SetProxyUser(proxyUser);
				}
				string proxyExceptions = settings.Lf("proxy_exceptions");
				if (!StringUtil.vO(proxyExceptions))
				{
					client.SendCommand(string.Concat("ProxyExceptionsList=", proxyExceptions));
				}
				string proxyPassword = settings.Lf("proxy_password");
				if (!StringUtil.vO(proxyPassword))
				{
					client.SetProxyPassword(proxyPassword);
				}
				string proxyAuth = settings.Lf("proxy_auth");
				if (!StringUtil.vO(proxyAuth))
				{
					client.SendCommand(string.Concat("ProxyAuthorization=", proxyAuth));
				}
			}
			client.SetStrictMode(StringUtil.tX(settings.Lf("usevirtualhosting"), true));
			string proxySslType = settings.Lf("proxy_ssltype");
			if (StringUtil.vO(proxySslType))
			{
				client.SetProxySslType(3);
			}
			string serverCert = settings.Lf("sslcert");
			// sslservercert is read only when StringUtil.vO is true for sslcert, so sslcert wins
			// when both are set. A value of '*' sends AcceptAnyServerCert, and any other value
			// goes to LoadServerCertificateFile.
			if (StringUtil.vO(serverCert))
			{
				serverCert = settings.Lf("sslservercert");
			}
			if (!StringUtil.vO(serverCert))
			{
				if (serverCert.Equals("*"))
				{
					client.SendCommand("AcceptAnyServerCert=true");
				}
				else
				{
					client.LoadServerCertificateFile((StringUtil.Y(serverCert) ? serverCert : StringUtil.xI(serverCert)));
				}
			}
			if (StringUtil.tX(settings.Lf("forcefipscompliance"), false))
			{
				client.SendCommand("UseFipsCompliantAPI=true");
			}
			string localHost = settings.Lf("localhost");
			if (!StringUtil.vO(localHost))
			{
				client.SetUserAgent(localHost);
			}
			// ServiceProvider defaults to 0, which leaves the client's provider type untouched;
			// 255 also sends the url setting as Url.
			int serviceProvider = StringUtil.tk(settings.Lf("ServiceProvider"), 0);
			if (serviceProvider != 0)
			{
				client.SetProviderType(serviceProvider);
			}
			string region = settings.Lf("Region");
			if (!StringUtil.vO(region))
			{
				client.SetRegion(region);
			}
			string url = settings.Lf("url");
			if (serviceProvider == 255)
			{
				client.SendCommand(string.Concat("Url=", url));
			}
			if (StringUtil.tU(url, "", true))
			{
				client.SetFollowRedirects(false);
			}
			if (StringUtil.tX(settings.Lf("UseHTTPKeepAlive"), false))
			{
				client.SendCommand("KeepAlive=True");
			}
			client.SetRequestTimeout(StringUtil.tk(settings.Lf("FollowRedirects"), 0));
			// The flag comes from the caller; through ApplyConnectionOptions it is the shared
			// static field.
			if (managedSecurityApi)
			{
				client.SendCommand("UseManagedSecurityAPI=true");
			}
		}

		/// <summary>
		/// Maps the policy in lower case: private gives 0, publicread 1, publicreadwrite 2 and
		/// authenticatedread 3, and any other value, empty included, gives 4. For example
		/// PublicRead becomes publicread and sets 1.
		/// </summary>
		public static void ApplyAccessPolicy(RequestContext context, LegacyStorageClient client)
		{
			string policy = StringUtil.tQ(context.La("AccessPolicy"), "");
			policy = policy.ToLower();
			if (policy.Equals("private"))
			{
				client.SetSecurityLevel(0);
				return;
			}
			if (policy.Equals("publicread"))
			{
				client.SetSecurityLevel(1);
				return;
			}
			if (policy.Equals("publicreadwrite"))
			{
				client.SetSecurityLevel(2);
				return;
			}
			if (policy.Equals("authenticatedread"))
			{
				client.SetSecurityLevel(3);
				return;
			}
			client.SetSecurityLevel(4);
		}

		/// <summary>
		/// Starts from a built-in table keyed on the upper-cased extension, with
		/// binary/octet-stream as the default. It then applies the comma-separated ext=type
		/// mappings in order, and the last match wins. Keys are upper-cased and compared with the
		/// same dotted extension as the table, so .csv matches but csv does not, while * and .*
		/// match every file. For a.csv, .csv=application/csv,*=text/plain gives text/plain.
		/// </summary>
		public static string GetContentType(string fileName, string mappings)
		{
			string extension = StringUtil.p(fileName).ToUpper();
			string contentType = "binary/octet-stream";
			if (extension.Equals(".TXT"))
			{
				contentType = "text/plain";
			}
			else if (extension.Equals(".HTM") || extension.Equals(".HTML"))
			{
				contentType = "text/html";
			}
			else if (extension.Equals(".GIF"))
			{
				contentType = "image/gif";
			}
			else if (extension.Equals(".JPG") || extension.Equals(".JPEG"))
			{
				contentType = "image/jpeg";
			}
			else if (extension.Equals(".PNG"))
			{
				contentType = "image/png";
			}
			else if (extension.Equals(".CSV"))
			{
				contentType = "text/csv";
			}
			if (!StringUtil.vO(mappings))
			{
				string[] entries = StringUtil.ti(mappings, false, ",");
				foreach (string entry in entries)
				{
					string[] parts = StringSlicer.U(entry, "=");
					// Entries with fewer than two parts are ignored.
					if (parts.Length >= 2 && (extension.Equals(parts[0].ToUpper()) || parts[0].Equals("*") || parts[0].Equals(".*")))
					{
						contentType = parts[1];
					}
				}
			}
			return contentType;
		}

		/// <summary>
		/// Writes nothing unless a Logfile is configured, and a DetailedException raised while
		/// logging is swallowed.
		/// </summary>
		public static void LogData(RequestContext context, int direction, int level, string label, byte[] data)
		{
			try
			{
				if (!StringUtil.vO(context.La("Logfile")))
				{
					ClientOptionsBuilder.LogMessage(context, direction, level, label, StringUtil.xk(data));
				}
			}
			catch (DetailedException)
			{
			}
		}

		/// <summary>
		/// Direction 0 is a request and 1 a response, and hidingrequest or hidingresponse can
		/// suppress each; other directions such as -1 are logged whenever a logger is present.
		/// </summary>
		public static void LogMessage(RequestContext context, int direction, int level, string label, string message)
		{
			try
			{
				bool hidingResponse = StringUtil.tF(context.La("hidingresponse"), false);
				bool hidingRequest = StringUtil.tF(context.La("hidingrequest"), false);
				Logger logger = (Logger)context.Lk("logger");
				if (logger != null && !(direction == 0 && hidingRequest) && !(direction == 1 && hidingResponse))
				{
					logger.a(level, LogEntry.SourceLog, string.Concat(new string[] { "[", label, "]: ", message }), new object[0]);
				}
			}
			catch (DetailedException)
			{
			}
		}
	}
	/// <summary>
	/// All of its callback members are empty. CreateBucketOperation lists IJournalWriter again, so
	/// its own methods with the same names serve that interface instead.
	/// </summary>
	internal class S3ConnectionBase : CertificateValidator, IJournalWriter
	{
		/// <summary>
		/// Must run before SetCallbacks and the request. It applies certificate settings from the
		/// connection, sets the certificate policy, turns on SSLIncludeCertChain and stores the
		/// client and context in the base.
		/// </summary>
		protected internal void ConfigureConnection(RequestContext context, StorageClient client)
		{
			ConnectionContext connection = (ConnectionContext)context.Lk("connection");
			CertificateConfigurator.ApplyFromSettings(client, connection);
			this.CertificateHandler = CertificateConfigurator.GetSettingsPolicy(connection);
			client.SendCommand("SSLIncludeCertChain=true");
			this.Context = client;
			this.Connection = context;
		}

		public void OnHeader(string first, string second, string third, string fourth)
		{
		}

		public void OnProgress(int direction, long bytesTransferred, long totalBytes, int percentDone)
		{
		}

		public void OnInfo(string first, string second)
		{
		}

		public void OnResponseDetails(int index, string first, string second, long size, string third, string fourth, string fifth)
		{
		}

		public void OnMessage(string first, string second)
		{
		}

		public void OnChunkFlags(int first, int second, bool[] flags)
		{
		}

		public void WriteTriple(int code, string key, string text)
		{
		}

		public void OnData(int direction, long offset, int length, byte[] data)
		{
		}

		public void OnRequestDetails(string first, string second, string third, long size, string fourth, string fifth, string sixth, string seventh, string eighth, bool firstFlag, bool secondFlag)
		{
		}
	}
	internal class CreateBucketOperation : S3ConnectionBase, IIdentified, IHeaderSink, IJournalWriter
	{
		/// <summary>
		/// Set at the start of Accept; the logging callbacks read it, so they rely on Accept having
		/// begun.
		/// </summary>
		private RequestContext context;

		public string GetIdentifier()
		{
			return "";
		}

		/// <summary>
		/// Order: optional platform HTTP client, connection setup with failures wrapped as
		/// S3CreateBucket errors, callbacks, access policy, bucket, connection options, then
		/// client.Reset. The outputs are added only after Reset returns without throwing.
		/// </summary>
		public void Accept(RequestContext requestContext)
		{
			this.context = requestContext;
			string bucket = requestContext.La("Bucket");
			LegacyStorageClient client = new LegacyStorageClient();
			if (StringUtil.g())
			{
				StringUtil.rA(requestContext, null);
				client.SendCommand("UsePlatformHTTPClient=true");
			}
			try
			{
				this.ConfigureConnection(requestContext, client);
			}
			catch (Exception exception)
			{
				throw new DetailedException("S3CreateBucket", StringUtil.xB(exception));
			}
			client.SetCallbacks(this);
			ClientOptionsBuilder.ApplyAccessPolicy(requestContext, client);
			client.SetSecretKey(bucket);
			ClientOptionsBuilder.ApplyConnectionOptions(requestContext, client);
			client.Reset();
			requestContext.hS("Bucket", bucket);
			requestContext.hZ("Bucket Created", string.Concat("Bucket ", bucket, " created."));
		}

		public void OnHeader(string first, string second, string third, string fourth)
		{
		}

		public void OnStep(int step)
		{
		}

		/// <summary>
		/// Errors are logged at level 1 with direction -1, which the hiding settings never
		/// suppress.
		/// </summary>
		public void RecordMessage(int code, string message)
		{
			ClientOptionsBuilder.LogMessage(this.context, -1, 1, string.Concat("Error: ", code), message);
		}

		public void OnChunkFlags(int first, int second, bool[] flags)
		{
		}

		public void OnStatusUpdate(string first, string second)
		{
		}

		/// <summary>
		/// Logs text as the label and key as the message, at level 2.
		/// </summary>
		public void WriteTriple(int code, string key, string text)
		{
			ClientOptionsBuilder.LogMessage(this.context, -1, 2, text, key);
		}

		public void OnInfo(string first, string second)
		{
		}

		public void OnRequestDetails(string first, string second, string third, long size, string fourth, string fifth, string sixth, string seventh, string eighth, bool firstFlag, bool secondFlag)
		{
		}

		public void OnResponseDetails(int index, string first, string second, long size, string third, string fourth, string fifth)
		{
		}

		public void OnMessage(string first, string second)
		{
		}

		public void OnProgress(int direction, long bytesTransferred, long totalBytes, int percentDone)
		{
		}

		public void HandleSslData(byte[] certificate, string first, string second, string third, bool[] accept)
		{
			base.HandleSslData(certificate, first, second, third, accept);
		}

		public void LogConnectionMessage(string message)
		{
		}

		/// <summary>
		/// Direction 0 is labelled S3 Request and any other value S3 Response; the hiding settings
		/// apply only to 0 and 1.
		/// </summary>
		public void OnProgress(int direction)
		{
			ClientOptionsBuilder.LogMessage(this.context, direction, 1, (direction == 0 ? "S3 Request" : "S3 Response"), "Creating bucket.");
		}

		/// <summary>
		/// Raw data is logged at level 3, and only when a Logfile is set.
		/// </summary>
		public void OnData(int direction, long offset, int length, byte[] data)
		{
			ClientOptionsBuilder.LogData(this.context, direction, 3, (direction == 0 ? "S3 Request" : "S3 Response"), data);
		}
	}
	/// <summary>
	/// Follows the same setup as CreateBucketOperation but applies no access policy and keeps no
	/// context, and it declares no logging callbacks of its own.
	/// </summary>
	internal class DeleteBucketOperation : S3ConnectionBase, IIdentified
	{
		public string GetIdentifier()
		{
			return "";
		}

		/// <summary>
		/// Calls client.Execute rather than Reset, and after it returns reports success=true along
		/// with the bucket.
		/// </summary>
		public void Accept(RequestContext requestContext)
		{
			string bucket = requestContext.La("Bucket");
			LegacyStorageClient client = new LegacyStorageClient();
			if (StringUtil.g())
			{
				StringUtil.rA(requestContext, null);
				client.SendCommand("UsePlatformHTTPClient=true");
			}
			try
			{
				this.ConfigureConnection(requestContext, client);
			}
			catch (Exception exception)
			{
				throw new DetailedException("S3DeleteBucket", StringUtil.xB(exception));
			}
			client.SetCallbacks(this);
			client.SetSecretKey(bucket);
			ClientOptionsBuilder.ApplyConnectionOptions(requestContext, client);
			client.Execute();
			requestContext.hS("Bucket", bucket);
			requestContext.hS("success", "true");
			requestContext.hZ("Bucket Deleted", string.Concat("Bucket ", bucket, " deleted."));
		}
	}
}
