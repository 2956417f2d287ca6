namespace cco150I
{
	/// <summary>
	/// Base for the CRM operations: sends REST calls with an OAuth token, parses JSON responses
	/// through the listener callbacks below, and holds per-instance parse state, so an instance is
	/// not meant for concurrent parses.
	/// </summary>
	internal class yRc : cco150I.pm
	{

		public yRc()
		{
		}

		/// <summary>
		/// Sends a request to Sugar CRM with the given HTTP method and returns the response.
		/// </summary>
		public string W(cco150I.yfj config, string url, string body, string method)
		{
			cco150I.yej connection = new cco150I.yej(config.Qz());
			// A token already set in the "authtoken" setting is used as is; only when it is null
			// does this fetch or reuse a cached token.
			string token = config.IJ("authtoken") == null ? this.u(config) : config.IJ("authtoken");
			string errorResponse, status, response;
			if (ynS.GG(token))
			{
				throw new cco150I.yfS("Sugar CRM Error", "Failed to retrieve an access token from Sugar CRM.");
			}
			connection.T("oauth-token", token);
			try
			{
				try
				{
					// The method is upper-cased first, so "get" and "Get" also match.
					method = method.ToUpper();
					if (method.Equals("GET"))
					{
						connection.u(url);
					}
					else if (method.Equals("POST"))
					{
						// The body is set before the verb call so it goes out with the request;
						// GET sends no body.
						connection.n(body);
						this.u(config, "Request: " + body, 3);
						connection.v(url);
					}
					else if (method.Equals("PUT"))
					{
						connection.n(body);
						this.u(config, "Request: " + body, 3);
						connection.j(url);
					}
					else if (method.Equals("DELETE"))
					{
						connection.n(body);
						this.u(config, "Request: " + body, 3);
						connection.F(url);
					}
					else
					{
						throw new cco150I.yfS("Sugar CRM Error", "Invalid HTTP method: [" + method + "].");
					}
				}
				catch (cco150I.yfS requestError)
				{
					// These defaults stand when the error response cannot be read, and "500 -
					// Unknown" is used as the status text.
					errorResponse = "";
					status = "500 - Unknown";
					try
					{
						errorResponse = connection.X();
						status = connection.O();
						this.u(config, "Error Response: " + errorResponse, 3);
					}
					catch (cco150I.yfS readError)
					{
						throw new cco150I.yfS("Sugar CRM Error", requestError.Message + " " + readError.Message);
					}
					// A non-JSON content type means the server does not speak this REST API, so
					// the error is replaced with the version hint.
					if (connection.p() != null && !connection.p().Equals("application/json"))
					{
						throw new cco150I.yfS("Sugar CRM Error", "Invalid JSON response. Please check that your SugarCRM version is 7.0 or later.");
					}
					// This call always throws, so a failed request never reaches the read below.
					this.u(errorResponse, status);
				}
			}
			finally
			{
				// The connection is closed in all cases, so the response is read afterwards from
				// what the connection kept.
				if (!connection.H())
				{
					connection.T();
				}
			}
			if (connection.p() != null && !connection.p().Equals("application/json"))
			{
				throw new cco150I.yfS("Sugar CRM Error", "Invalid JSON response. Please check that your SugarCRM version is 7.0 or later.");
			}
			response = connection.X();
			return response;
		}

		/// <summary>
		/// Throws the error reported by Sugar CRM in the given response.
		/// </summary>
		public void u(string response, string status)
		{
			// Always throws: it reports the server's error and error_message when both are
			// present, otherwise the raw status and body.
			cco150I.pn parser = new cco150I.pn();
			string errorName, errorMessage;
			parser.X(true);
			try
			{
				parser.u(response);
			}
			catch (System.Exception)
			{
				throw new cco150I.yfS("SugarCRMException", "Server error: [" + status + " " + response + "]");
			}
			if (parser.O("/json/error/") && parser.O("/json/error_message/"))
			{
				parser.p("/json/error/");
				errorName = parser.j();
				parser.p("/json/error_message/");
				errorMessage = parser.j();
				// The invalid-token text gets its own message that points to AuthSettings, since a
				// cached token can expire on the server.
				if (response.ToLower().Contains("the access token provided is invalid"))
				{
					throw new cco150I.yfS("SugarCRMException", "Invalid token error: Please try setting the AuthSettings property to avoid this error. Message details: " + errorName + ": " + errorMessage);
				}
				throw new cco150I.yfS("SugarCRMException", "Server error: " + errorName + ": " + errorMessage);
			}
			throw new cco150I.yfS("SugarCRMException", "Server error: [" + status + " " + response + "]");
		}

		/// <summary>
		/// Parses the response and writes its records into the given data object.
		/// </summary>
		public void O(string response, cco150I.yfj data)
		{
			// Empty responses are rejected before parsing, so the callbacks never run on an empty
			// document.
			if (ynS.GG(response))
			{
				throw new cco150I.yfS("Sugar CRM Error", "There was a problem getting the response from Sugar CRM.  Response is null or empty.");
			}
			try
			{
				// The parser calls back into this instance, which writes rows into output; errors
				// caught in the callbacks are kept in error and rethrown here after parsing.
				output = data;
				cco150I.pn parser = new cco150I.pn();
				parser.X(false);
				parser.T(this);
				parser.u(response);
				if (error != null)
				{
					throw error;
				}
			}
			catch (cco150I.yfS e)
			{
				// Every parse error is rethrown under the core exception name.
				throw new cco150I.yfS("SugarCRMCoreException", e.Message);
			}
		}

		/// <summary>
		/// Return a string that represents the namespace of the provider.
		/// </summary>

		public static string h = "<ns prefix='sc' name='http://www.melmetro.com/ns?AdWordsOps/v1/' />";

		public static string y = "<input name=user            desc='The Sugar CRM User.' required='true' /><input name=password        desc='The password for the Sugar CRM User.' required='true' /><input name=clientid        desc='The consumer key if using OAuth Authentication.' /><input name=clientsecret    desc='The consumer secret if using OAuth Authentication.' />";

		public static string cih = "<input name=module          desc='The module (table) to get data for.' />";

		public static string f = "";

		public static string v = y + f + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";

		public static string j = "v10";

		public static string l = "{0}/rest/" + j;

		public static string k = "MelmeTro";

        // SugarCRM Global lock object. Used for accessing the OAuth Access Token.
        private static readonly object tokenLock = new object();

        /// <summary>
        /// Get the shared access token for a user.
        /// </summary>
        /// <param name="sharedKey">The shared key with which to retrieve stored information.</param>
        /// <param name="path">The path where the OAuthSettings file is stored.</param>
        /// <param name="logfile">The path to the file where logging will take place.</param>
        /// <returns>
        /// The shared access token that has been stored in the OAuthSettings file.
        /// </returns>
        private string GetSharedAccessToken(string sharedKey, string path, string logfile)
		{
			string accessToken = null;
			ynf now = ynf.M();
			
			try
			{
				// When a settings path is given, tokens are shared through a file on disk;
				// otherwise they are kept in the static in-memory map.
				if (!ynS.GG(path)) // First check that there is a valid OAuthSettings Path
				{
					// Used only as the wait target for the 50 millisecond sleeps between lock
					// attempts.
					object waitLock = new object();
					string settingsFile = ""; // The filepath to the OAuthSettings file
					string lockToken = ""; // The locktoken
					
					try
					{
						// Get the OAuthSettings filepath
						settingsFile = ynS.g(path, "OAuthSettings.txt");
						// Lock the OAuthSettings file
						lockToken = ynS.S(null, settingsFile);

						long startTime = ykj.M(); // Current now time
						long timeout = 60000L; // Timeout - One minute
						// A lock file older than one minute is taken as left behind by an aborted
						// process and removed before waiting.
						if (ynS.O(settingsFile + ".lock") < startTime - timeout) // Check if the previous process was aborted and if the lock is stale
						{
							ynS.H(settingsFile + ".lock"); // Release the lock File
						}

						while (lockToken.Equals(""))
						{
							ynS.q(waitLock, 50, true); // Sleep for 50 Milliseconds
							// After a minute of waiting, a lock that was renewed since the wait
							// began restarts the wait; otherwise the lock file is removed by
							// force.
							if (ykj.M() > startTime + timeout) // We have timed out waiting for the lock.
							{
								if (ynS.O(settingsFile + ".lock") > startTime) // Check that the client old process has not released and relocked. If so wait again.
								{
									startTime = ykj.M(); // Reset the current time
								}
								else // Otherwise, remove the lock file and continue
								{
									ynS.H(settingsFile + ".lock");
								}

							}
							lockToken = ynS.S(null, settingsFile);
						}
						
						// Get the access token and time from the OAuth Settings File
						string contents = ynS.y(ynS.g(path, "OAuthSettings.txt"));
						string[] parts = ynS.a(contents, false, "|"); // the shared access token and its time
						// Tokens are reused for at most 54 minutes after they were stored; older
						// ones force a new handshake.
						if (now.B(ynf.u(parts[1]), 2) > 54d) // If the previous value is more than fifty four minutes old, ask for a new token.
						{
							accessToken = null;
						}
						else
						{
							accessToken = parts[0];
						}
					}
					catch (cco150I.yfS) // In this case, just return null, which will kick off the the OAuth handshake, which will create the OAuth file.
					{
						if (logfile != null)
						{
							ymc.v(logfile).T(3, "The path '" + ynS.g(path, "OAuthSettings.txt") + "' does not exist.");
						}
					}
					finally
					{
						// Runs even when the lock was never taken, in which case lockToken is
						// still empty.
						ynS.H(lockToken); // Release the lock File
					}
				}
				else if (sharedTokens.ContainsKey(sharedKey)) // Otherwise, we are using memory - Check the shared access token map
				{
					// Map entries have the form "token|time", written by StoreSharedAccessToken.
					string[] parts = ynS.a(sharedTokens.y(sharedKey).ToString(), false, "|"); // the shared access token and its time
					if (now.B(ynf.u(parts[1]), 2) > 54d) // If the previous value is more than fifty four minutes old, ask for a new token.
					{
						// Expired entries are dropped so the next store starts fresh.
						RemoveSharedAccessToken(sharedKey);
						accessToken = null;
					}
					else
					{
						accessToken = parts[0];
					}
				}
			}
			catch (System.Exception e)
			{
				if (logfile != null)
				{
					ymc.v(logfile).T(3, "Exception getting shared access token: " + ynS.TG(e));
				}
			}
			return accessToken;
		}

		/// <summary>
		/// Adds the shared access token to the shared access token map for future use.
		/// </summary>
		/// <param name="sharedKey">The shared key with which to store the information.</param>
		/// <param name="accessToken">The shared access token to store.</param>
		private void StoreSharedAccessToken(string sharedKey, string accessToken)
		{
			bool lockTaken = false;
			try
			{
				// Monitor with the lockTaken flag releases the lock only when it was really taken,
				// even if Enter is interrupted.
				System.Threading.Monitor.Enter(tokenLock, ref lockTaken);
				// The time is stored next to the token so readers can check its age.
				sharedTokens.O(sharedKey, accessToken + "|" + ynf.M());
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(tokenLock);
				}
			}
		}

		/// <summary>
		/// Removes the shared access token from the shared access token map.
		/// </summary>
		/// <param name="sharedKey">The shared key for which to remove.</param>
		private void RemoveSharedAccessToken(string sharedKey)
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(tokenLock, ref lockTaken);
				sharedTokens.a(sharedKey);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(tokenLock);
				}
			}
		}

		/// <summary>
		/// Writes a message to the log file, if one is configured.
		/// </summary>
		public void u(cco150I.yfj config, string message, int level)
		{
			string logFile = config.IJ("logfile");
			if (!ynS.GG(logFile))
			{
				ymc.v(logFile).T(level, message);
			}
		}

		private void UpdateXPath(string name, bool remove)
		{
			int position;
			if (ynS.GG(name))
			{
				return;
			}

			if (remove)
			{
				// Removes the last segment matching name, e.g. "/json/records/" with "records"
				// becomes "/json/". A name that is not found throws.
				position = xpath.LastIndexOf(name.ToLower() + "/");
				if (position < 0)
				{
					throw new cco150I.yfS("SugarCRMError", "Updating XPath failed.");
				}

				xpath = ydf.y(xpath, 0, position);
			}
			else
			{
				xpath = xpath + name.ToLower() + "/";
			}
		}

		/// <summary>
		/// Start-of-element callback. Depth 1 is a top-level key, depth 2 a record in the records
		/// array, depth 3 a field of that record and deeper levels nested values.
		/// </summary>
		public void bR(string name)
		{
			// Once both records and next_offset are read, the rest of the document is ignored.
			if (recordsRead && offsetRead)
			{
				return;
			}

			try
			{
				UpdateXPath(name, false);
				depth++;
				if (depth == 1 && xpath.Equals("/json/records/"))
				{
					inRecords = true;
				}
				else if (inRecords && fieldName.Equals(""))
				{
					fieldName = name;
				}
				else if (!fieldName.Equals(""))
				{
					inNestedField = true;
				}
			}
			catch (cco150I.yfS x)
			{
				error = x;
			}
		}

		public void bA(string name)
		{
			if (recordsRead && offsetRead)
			{
				return;
			}

			try
			{
				// End of a top-level field in a record: nested values are written as a JSON
				// object, the literal "null" as null, anything else as text.
				if (depth == 3 && fieldName.ToLower().Equals(name.ToLower()))
				{
					// we are in a module record nodes that has not yet been put into the yData object.
					string value = cii.ToString();
					rowsAdded = true;
					if (nestedValues.E() > 0)
					{
						output.of(fieldName, "{" + nestedValues.ToString() + "}");
					}
					else if (value.Equals("null"))
					{
						output.of(fieldName, null);
					}
					else
					{
						output.of(fieldName, value);
					}
					fieldName = "";
					nestedValues.F(0);
				}
				else if (depth > 3 && cii.E() > 0)
				{
					if (nestedValues.E() > 0)
					{
						nestedValues.Vh(",");
					}
					nestedValues.Vh("\"" + ynS.eS(name, false) + "\": \"" + ynS.eS(cii.ToString(), false) + "\"");
				}
				else if (depth == 2 && name.Equals(""))
				{
					if (!ynS.GG(nextOffset))
					{
						output.of("rows@next", nextOffset);
					}
					if (rowsAdded)
					{
						output.Io();
					}
					inNestedField = false;
				}
				else if (depth == 1 && xpath.Equals("/json/next_offset/"))
				{
					// The offset is the only value at this level, so set the read string.
					if (!cii.ToString().Equals("-1"))
					{
						nextOffset = cii.ToString();
					}
					offsetRead = true;
				}
				else if (depth == 1 && xpath.Equals("/json/records/"))
				{
					// We have reached the end of the records that are desired.
					recordsRead = true;
					inRecords = false;
				}

				depth--;

				// Update the look up values.
				UpdateXPath(name, true);
			}
			catch (cco150I.yfS x)
			{
				error = x;
			}

			// Text is kept for unnamed ends so array values pass through to the enclosing field.
			if (!name.Equals(""))
			{
				cii.F(0);
			}
		}

		public void bC(byte[] data)
		{
			if (recordsRead && offsetRead)
			{
				return;
			}

			try
			{
				// Text is appended across callbacks, since a value can come in several chunks.
				string text = ynS.eb(data, "UTF-8");
				if (text != null)
				{
					cii.Vh(Unquote(text));
				}
			}
			catch (cco150I.yfS x)
			{
				error = x;
			}
		}

		private string Unquote(string text)
		{
			string result;
			// Only a single pair of surrounding quotes is removed, e.g. "\"abc\"" becomes "abc"; a
			// lone quote stays.
			if (text.StartsWith("\"") && text.EndsWith("\""))
			{
				result = ydf.y(text, 1, text.Length - 1);
			}
			else
			{
				result = text;
			}
			return result;
		}

		/// <summary>
		/// The remaining parser callbacks are not used by this listener and do nothing.
		/// </summary>
		public void Ph(int kind, string value)
		{
		}

		public void R(string name, int kind, string value)
		{
		}

		public void Pt(int kind, string value)
		{
		}

		public void Pk(int kind, string value)
		{
		}

		public void PC(string name, string value)
		{
		}

		public void bJ(string value)
		{
		}

		public void PA(string name, bool[] values)
		{
		}

		public void Q(string name, string publicId, string systemId, string subset, string value, bool flag)
		{
		}

		public void N(string name, int kind, string value)
		{
		}
		/// <summary>
		/// Perform the request to retrieve the OAuth Access Token from Sugar CRM.
		/// </summary>
		/// <param name="config">The connection settings holding the user, password, client id, client secret, url, OAuth settings location and log file.</param>
		/// <returns>
		/// The OAuthResponse token from Sugar CRM as a String
		/// </returns>
		public string u(cco150I.yfj config)
		{
			cco150I.yjS settings = config.Is();
			ynS.ql(config.Qz(), settings, false);
			// The user and password are cleared from the connection settings so they go only in
			// the JSON body, not as connection credentials.
			settings.SetAttr("password", (string)null);
			settings.SetAttr("user", (string)null);
			cco150I.yej connection = new cco150I.yej(settings);
			string accessToken = "";
			string user = config.IJ("user");
			string password = config.IJ("password");
			// Without a client id the value "sugar" is used.
			string clientId = config.IJ("clientid") == null ? "sugar" : config.IJ("clientid");
			string clientSecret = config.IJ("clientsecret");
			string url = config.IJ("url");
			string settingsLocation = config.IJ("oauthsettingslocation");
			string logFile = config.IJ("logfile");
			if (ynS.GG(user) || ynS.GG(password) || ynS.GG(clientId))
			{
				throw new cco150I.yfS("SugarCRMCoreException", "User and Password must be set to connect to Sugar CRM.");
			}
			if (ynS.GG(url))
			{
				throw new cco150I.yfS("SugarCRMCoreException", "The URL must be set for all requests to Sugar CRM");
			}

			// The lock makes the check of the cache, the handshake and the store one step, so
			// threads in this process do not fetch tokens in parallel.
			lock(tokenLock)
		{
            // Next - check the sharedKey for an OAuth access Token
            accessToken = GetSharedAccessToken(user + password + clientId + clientSecret, settingsLocation, logFile);

            // If the accessToken is returned, return it
            if (!ynS.GG(accessToken))
            {
                return accessToken;
            }

			// First, fill a string will the request to get the oauth access token.

            string requestTemplate = "\"grant_type\":\"password\",\r\n" + "\"client_id\":\"{0}\",\r\n" + "\"client_secret\":\"{1}\",\r\n" + "\"username\":\"{2}\",\r\n" + "\"password\":\"{3}\",\r\n" + "\"platform\":\"base\"\r\n";

            // The body is built as JSON by string formatting; a null client secret becomes an
            // empty string.
            connection.n("{\r\n" + ynS.eo(requestTemplate, ynS.eS(clientId, false),
                ynS.eS(ynS.eH(clientSecret, ""), false), ynS.eS(user, false), ynS.eS(password, false)) + "}");
			connection.O("application/json");
			connection.r(true);
			try
			{
				connection.v(ynS.eo(l + "/oauth2/token", url));
				string response = connection.X(); // The response.
				cco150I.yRj reader = new cco150I.yRj(config);
				yku filter = new yku();
				filter.O("/json/access_token", "access_token");
				reader.y(filter, new cco150I.yke<string>(), true);
				reader.T(response);

				cco150I.yjS record = reader.p().a(0);
				accessToken = record.GetAttr("access_token");
			}
			catch (cco150I.yfS requestError)
			{
				string response = "";
				string status = "500 - Unknown";
				try
				{
					response = connection.X(); // The response.
					status = connection.O();
					u(config, "Error Response: " + response, 3);
				}
				catch (cco150I.yfS readError)
				{
					throw new cco150I.yfS("Sugar CRM Error", requestError.Message + " " + readError.Message);
				}
				// A 404 on the token endpoint means the REST API is absent, so the version hint is
				// given.
				if (status != null && status.Contains("404"))
				{
					throw new cco150I.yfS("SugarCRMCoreException", "Failed to authenticate with Sugar CRM: 404 Not Found - Please check that your SugarCRM version is 7.0 or later.");
				}
				// Always throws; accessToken is never stored after a failed handshake.
				u("Failed to authenticate with Sugar CRM. " + response, status);
			}
			finally
			{
				if (!connection.H()) // close the reader.
				{
					connection.T();
				}
			}
			// Store the new token in a safe place.
			if (!ynS.GG(settingsLocation)) // First check that there is a valid OAuthSettings Path
			{
				// The file stores "token|time" in the same form GetSharedAccessToken reads.
				ynS.q(config, accessToken + "|" + ynf.M(), ynS.g(settingsLocation, "OAuthSettings.txt"), false);
			}
			else // Otherwise keep it in memory
			{
				StoreSharedAccessToken(user + password + clientId + clientSecret, accessToken);
			}
		}

			return accessToken;
		}

		// Shared Access Token map
		private static yku sharedTokens = new yku();

		/// <summary>
		/// Parse state below is per instance and is not reset between parses.
		/// </summary>
		private cco150I.yfj output;
		private cco150I.yfS error; // Contain the error message of the first Exception thrown from the listener callbacks.
		protected internal ydk cii = new ydk();
		private string nextOffset = "";
		private string xpath = "/";
		private bool recordsRead = false;
		private bool offsetRead = false;
		// Indicates that we are in the array of records.
		private bool inRecords = false;
		// Indicates that at least one field has been written into the data object.
		private bool rowsAdded = false;
		private string fieldName = ""; // The name of the field currently being read.
		private bool inNestedField = false;
		private ydk nestedValues = new ydk();
		/// <summary>
		/// Starts at -1 so the document root sits at depth 0 and top-level keys at depth 1.
		/// </summary>
		private int depth = -1;
		private int counter = 0;
	}

}
