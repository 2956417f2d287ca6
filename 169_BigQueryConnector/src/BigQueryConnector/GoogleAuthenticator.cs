/*
 * Gets a Google access token for a connection and writes the token, refresh token, expiry and, on
 * request, the service account as outputs. Authenticate picks one of two paths. AWS workload
 * identity federation signs an AWS caller-identity request and trades it at Google's
 * token-exchange service. AuthenticateOAuth runs JWT, compute-instance metadata, app-mode or
 * web-mode OAuth. When RequestingServiceAccount is set, the token from either path is traded for
 * an impersonated one. Every HTTP call goes through CreateSession and ExecuteRequest, which close
 * the session.
 */
using System;
using BigQueryConnector;

namespace BigQueryConnector
{
	/// <summary>
	/// This class implements the GetOAuthAccessToken operation for Google.
	/// </summary>
	internal class GoogleAuthenticator : OAuthActivityBase, IBigQueryActivity
	{
		/// <summary>
		/// Set on each Authenticate call from ReturnServiceAccount. It gates whether serviceAccount
		/// is filled and emitted.
		/// </summary>
		private bool returnServiceAccount = false;
		/// <summary>
		/// Filled by the JWT issuer, the metadata server's email or the impersonated account,
		/// whichever step runs last.
		/// </summary>
		private string serviceAccount = null;

		/// <summary>
		/// The operation method.
		/// </summary>
		/// <param name="connection">The cloud connection that is executing this request.</param>
		public void Authenticate(ConnectionContext connection)
		{
			// Must come first, because AuthenticateOAuth and ImpersonateServiceAccount read the
			// inherited context field, not their parameter.
			context = connection;
			ConnectionCore core = (ConnectionCore)connection.GetObject("connection");
			string authScheme = connection.GetInput("AuthScheme");
			returnServiceAccount = StringUtils.ToBool(connection.GetInput("ReturnServiceAccount"), false);
			OAuthClient client;
			// The scheme is matched case-insensitively. Every other scheme, including a missing
			// one, goes to AuthenticateOAuth.
			if (StringUtils.EqualsIgnoreCase(authScheme, "AWSWorkloadIdentity"))
			{
				client = AuthenticateWorkloadIdentity(connection, core);
			}
			else
			{
				client = AuthenticateOAuth(connection, core, authScheme);
			}
			// Impersonation applies after either path and replaces the client's token with the
			// impersonated one.
			string requestingAccount = core.GetProperty("RequestingServiceAccount");
			if (!StringUtils.IsNullOrEmpty(requestingAccount))
			{
				ImpersonateServiceAccount(core, client, requestingAccount);
			}
			string accessToken = client.GetAccessToken();
			string refreshToken = client.GetRefreshToken();
			int expiresIn = client.GetExpiresIn();
			// The account is written only when requested and found. For example, web-mode OAuth
			// without impersonation never sets it.
			if (returnServiceAccount && !StringUtils.IsNullOrEmpty(this.serviceAccount))
			{
				connection.SetOutput("service_account", this.serviceAccount);
			}
			if (!StringUtils.IsNullOrEmpty(accessToken))
			{
				connection.SetOutput("authtoken", accessToken);
			}
			// After impersonation the refresh token is the empty string, so no refresh_token
			// output appears.
			if (!StringUtils.IsNullOrEmpty(refreshToken))
			{
				connection.SetOutput("refresh_token", refreshToken);
			}
			// A missing or unparsable expires_in is stored as -1 and is therefore left out.
			if (expiresIn > 0)
			{
				connection.SetOutput("expires_in", expiresIn + "");
			}
			connection.WriteResult("Google authentication", null);
		}

		private OAuthClient AuthenticateOAuth(ConnectionContext connection, ConnectionCore core, string authScheme)
		{
			// The instance-account and JWT modes need no client id or secret. Every other mode
			// throws when either is empty.
			bool useInstanceAccount = StringUtils.EqualsIgnoreCase(authScheme, "GCPInstanceAccount");
			bool useJwt = StringUtils.ToBool(connection.GetInput("oauth_use_jwt"), false);
			bool usePkce = StringUtils.EqualsIgnoreCase(authScheme, "OAuthPKCE");
			bool missingClient = StringUtils.IsNullOrEmpty(connection.GetInput("client_id")) || StringUtils.IsNullOrEmpty(connection.GetInput("client_secret"));
			if (missingClient && !useJwt && !useInstanceAccount)
			{
				throw ErrorMessages.CreateError("GetOAuthAccessTokenException", "Both the OAuth Client Id and Client Secret must be specified.");
			}
			if (StringUtils.IsHostedMode())
			{
				StringUtils.PrepareHost(connection, null);
			}
			OAuthClient client = OAuthClient.Create(context);
			client.SetVersion("2.0");
			client.SetSuccessMessage("Google Authorization Successful!");
			client.SetFailureMessage("Google Authorization Failed!");
			// Request hiding defaults to on when hiderequestfromlogfile is absent.
			if (StringUtils.ToBool(connection.GetInput("hiderequestfromlogfile"), true))
			{
				client.SetHideRequestFromLog(true);
			}
			if (useJwt)
			{
				// The JWT lifetime defaults to 3600 when jwt_validity_time is missing or not a
				// number.
				int validityTime = StringUtils.ToInt(connection.GetInput("jwt_validity_time"), 3600);
				client.SetJwtValidityTime(validityTime);
				client.SetJwtCertStorePassword(connection.GetInput("jwt_cert_store_password"));
				client.SetJwtCertSubject(connection.GetInput("jwt_cert_subject"));
				client.SetJwtSubject(connection.GetInput("jwt_subject"));
				client.SetTokenUrl("https://www.googleapis.com/oauth2/v3/token");
				client.SetJwtAudience("https://www.googleapis.com/oauth2/v3/token");
				client.SetJwtAlgorithm("RSA-SHA256");
				client.SetJwtTick(core.GetIntProperty("OfflineTestJWTTick", 0));
				string scope = core.GetProperty("scope");
				if (StringUtils.IsNullOrEmpty(scope))
				{
					scope = connection.GetInput("scope");
				}
				// When impersonation follows, this scope replaces any configured one. The token
				// obtained here becomes the bearer for the generateAccessToken call.
				if (!StringUtils.IsNullOrEmpty(core.GetProperty("RequestingServiceAccount")))
				{
					scope = "https://www.googleapis.com/auth/cloud-platform";
				}
				if (!StringUtils.IsNullOrEmpty(scope))
				{
					client.SetJwtScope(scope);
				}
				// With a JSON key, the loader reads the key file or blob and sets the private key
				// and the issuer email on the client. Otherwise the store type and store are
				// passed through as given.
				bool useJsonKey = StringUtils.ToBool(connection.GetInput("use_google_json_key"), false);
				if (useJsonKey)
				{
					bool isBlob = StringUtils.EqualsIgnoreCase(connection.GetInput("jwt_cert_store_type"), "PEMKEY_BLOB");
					JwtCertificateLoader loader = new JwtCertificateLoader(client, connection.GetInput("jwt_cert_store"), isBlob);
					loader.LoadCertificate();
				}
				else
				{
					client.SetJwtCertStoreType(connection.GetInput("jwt_cert_store_type"));
					client.SetJwtCertStore(connection.GetInput("jwt_cert_store"));
				}
				// Read after the key is loaded, because JwtCertificateLoader is what sets the
				// issuer in the JSON-key case.
				if (returnServiceAccount)
				{
					serviceAccount = client.GetJwtIssuer();
				}
				OAuthFlow.RequestJwtToken(client, connection, true);
			}
			else if (useInstanceAccount)
			{
				// The metadata server returns the token directly. No OAuth client credentials or
				// flow are used.
				JsonTokenizer tokenResponse = SendRequest(connection, "http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/default/token", true, "GET");
				tokenResponse.Select("/json/access_token");
				string accessToken = StringUtils.DecodeValue(tokenResponse.GetValue(), true);
				tokenResponse.Select("/json/expires_in");
				string expiresIn = StringUtils.DecodeValue(tokenResponse.GetValue(), true);
				client.SetAccessToken(accessToken);
				client.SetExpiresIn(StringUtils.ToInt(expiresIn, -1));
				// The email is fetched with a separate session that is closed in finally.
				// Rate-limit errors pass through unchanged, and other errors are rewrapped with
				// their message.
				if (returnServiceAccount)
				{
					HttpClientSession session = CreateSession(connection, "http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/default/email", true);
					try
					{
						serviceAccount = new JobRequestSender().Get(session);
					}
					catch (BigQueryRateLimitException)
					{
						throw;
					}
					catch (Exception ex)
					{
						throw new BigQueryException("CoreException", StringUtils.GetMessage(ex));
					}
					finally
					{
						try
						{
							session.Close();
						}
						catch (Exception)
						{
						}
					}
				}
				// Returns early, so the empty-token check at the end applies only to the other
				// modes.
				return client;
			}
			else
			{
				client.SetTokenUrl("https://accounts.google.com/o/oauth2/token");
				// authmode defaults to Web and is uppercased. So "app" selects the app flow, and
				// any other value uses the code or refresh-token exchange.
				string authMode = StringUtils.DefaultIfEmpty(connection.GetInput("authmode"), "Web").ToUpper();
				if (usePkce)
				{
					client.SetUsePkce(true);
					client.SetPkceChallengeMethod("SHA256");
				}
				// App mode reuses the authorization-URL parameters, then overrides the redirect
				// URI with callback_url. The fallback is a local loopback URL.
				if (authMode.Equals("APP"))
				{
					AuthorizationUrlBuilder.ApplyAuthorizationParameters(client, connection);
					string callbackUrl = connection.GetInput("callback_url");
					if (StringUtils.IsNullOrEmpty(callbackUrl))
					{
						callbackUrl = "http://127.0.0.1/";
					}
					client.SetRedirectUri(callbackUrl);
					OAuthFlow.RequestAccessToken(client, connection, true, 1);
				}
				else
				{
					// Web mode exchanges a previously obtained code or refresh token. With PKCE,
					// the verifier returned by the authorization-URL step must be supplied.
					client.SetAuthorizationCode(connection.GetInput("code"));
					client.SetRefreshToken(connection.GetInput("refreshToken"));
					client.SetRedirectUri(connection.GetInput("redirect_uri"));
					if (usePkce)
					{
						client.SetPkceVerifier(connection.GetInput("PKCEVerifier"));
						if (StringUtils.IsNullOrEmpty(client.GetPkceVerifier()))
						{
							throw ErrorMessages.CreateError("GetOAuthAccessTokenException", "A PKCEVerifier is required when calling the GetOAuthAccessToken procedure with the OAuthPKCE AuthScheme.");
						}
					}
					OAuthFlow.RequestAccessToken(client, connection, true, 0);
				}
			}
			// Only the JWT flow is checked here. An empty token from it fails with the scopes that
			// were sent.
			if (StringUtils.IsNullOrEmpty(client.GetAccessToken()) && useJwt)
			{
				throw ErrorMessages.CreateError("GetOAuthAccessTokenException", "No access token received. Check that your scopes correct and space-separated. Current scopes: '{0}'", client.GetScope());
			}
			return client;
		}

		private OAuthClient AuthenticateWorkloadIdentity(ConnectionContext connection, ConnectionCore core)
		{
			// All three workload identifiers are required. Each one is URL-encoded into the
			// audience resource name.
			string projectId = core.GetProperty("WorkloadProjectId");
			string poolId = core.GetProperty("WorkloadPoolId");
			string providerId = core.GetProperty("WorkloadProviderId");
			if (StringUtils.IsNullOrEmpty(projectId) || StringUtils.IsNullOrEmpty(poolId) || StringUtils.IsNullOrEmpty(providerId))
			{
				throw ErrorMessages.CreateError("GetOAuthAccessTokenException", "The WorkloadProjectId, WorkloadPoolId, and WorkloadProviderId must all be provided to use Workload Identity Federation.");
			}
			string audience = StringUtils.Format("//iam.googleapis.com/projects/{0}/locations/global/workloadIdentityPools/{1}/providers/{2}", StringUtils.UrlEncode(projectId), StringUtils.UrlEncode(poolId), StringUtils.UrlEncode(providerId));
			// Works on a copy, so the AWS settings written below do not change the connection's
			// own attributes.
			ConfigRecord attributes = connection.CopyAttributes();
			IAwsConfig awsConfig;
			try
			{
				awsConfig = new AwsConfigParser(core, "AWSWorkloadIdentityConfig");
			}
			catch (Exception ex)
			{
				throw new BigQueryException("GetOAuthAccessTokenException", "Could not parse AWSWorkloadIdentityConfig: " + StringUtils.GetMessage(ex), ex);
			}
			// When the config needs original credentials, they are first resolved with
			// UseOriginalCredentials set to true. The flag is then reset to false and the config
			// is applied again before signing.
			if (AwsCredentialHelper.RequiresOriginalCredentials(awsConfig))
			{
				attributes.SetValue("UseOriginalCredentials", "true");
				AwsCredentialHelper.ApplyConfig(attributes, awsConfig);
				AwsCredentialHelper.ResolveCredentials(connection, core, attributes, false);
			}
			attributes.SetValue("UseOriginalCredentials", "false");
			AwsCredentialHelper.ApplyConfig(attributes, awsConfig);
			// A fixed test timestamp replaces the current time when it is set. The same value
			// feeds both x-amz-date and the signature, so they always agree.
			string offlineTimestamp = core.GetProperty("OfflineTestAWSSignatureTimestamp");
			CacheableResult timestamp;
			if (!StringUtils.IsNullOrEmpty(offlineTimestamp))
			{
				timestamp = CacheableResult.Parse(offlineTimestamp).ToUniversal();
			}
			else
			{
				timestamp = CacheableResult.Now();
			}
			ConnectionProperties headers = new ConnectionProperties();
			// The region falls back to us-east-1 when the attributes give none. It picks the STS
			// endpoint and is part of the signature scope.
			string region = StringUtils.DefaultIfEmpty(AwsEndpoints.GetRegion(attributes), "us-east-1");
			string stsUrl = AwsEndpoints.GetStsUrl(attributes, region);
			string host;
			try
			{
				host = new UrlInfo(stsUrl).GetHost();
			}
			catch (Exception ex)
			{
				throw new BigQueryException("GetOAuthAccessTokenException", "Could not determine host of STS URL [" + stsUrl + "]: " + StringUtils.GetMessage(ex), ex);
			}
			headers.Set("host", host);
			headers.Set("x-amz-date", timestamp.Format(""));
			headers.Set("x-goog-cloud-target-resource", audience);
			string securityToken = attributes.GetValue("SecurityToken");
			if (!StringUtils.IsNullOrEmpty(securityToken))
			{
				headers.Set("x-amz-security-token", securityToken);
			}
			// This exact URL is both signed and placed in the subject token, so the two must stay
			// identical.
			string callerIdentityUrl = stsUrl + "?Action=GetCallerIdentity&Version=2011-06-15";
			// The request is signed with an empty body and the headers collected so far.
			// Authorization is added only after signing.
			string signature = AwsSigner.Sign("sts", attributes.GetValue("AccessKey"), attributes.GetValue("SecretKey"), timestamp, region, "POST", callerIdentityUrl, "", headers);
			headers.Set("Authorization", signature);
			// The signature covers the raw security token. After signing, the header copy placed
			// in the subject token is replaced with its URL-encoded form.
			if (headers.ContainsKey("x-amz-security-token"))
			{
				headers.Set("x-amz-security-token", StringUtils.UrlEncode(securityToken));
			}
			JsonWriter subjectToken = new JsonWriter();
			subjectToken.SetPretty(false);
			subjectToken.Put("/json/url", callerIdentityUrl, JsonTypes<JsonType>.String);
			subjectToken.Put("/json/method", "POST", JsonTypes<JsonType>.String);
			// Each header becomes a key/value pair at the next index, in the order GetKeys returns
			// them, including Authorization.
			string[] headerNames = StringUtils.GetKeys(headers);
			for (int index = 0; index < headerNames.Length; ++index)
			{
				subjectToken.Put("/json/headers[" + index + "]/key", headerNames[index], JsonTypes<JsonType>.String);
				subjectToken.Put("/json/headers[" + index + "]/value", (string)headers.Get(headerNames[index]), JsonTypes<JsonType>.String);
			}
			return ExchangeToken(connection, core, audience, subjectToken.ToString(), "urn:ietf:params:aws:token-type:aws4_request");
		}

		/// <summary>
		/// Builds a fresh client that holds only the exchanged token and its expiry. No client
		/// credentials or refresh token are set.
		/// </summary>
		private OAuthClient ExchangeToken(ConnectionContext connection, ConnectionCore core, string audience, string subjectToken, string subjectTokenType)
		{
			OAuthClient result = new OAuthClient();
			IndentBuilder url = new IndentBuilder("https://sts.googleapis.com/v1/token");
			string scope;
			// The scope is chosen in this order: the cloud-platform scope when impersonating, then
			// the scope property, then the scope input.
			if (!StringUtils.IsNullOrEmpty(core.GetProperty("RequestingServiceAccount")))
			{
				scope = "https://www.googleapis.com/auth/cloud-platform";
			}
			else
			{
				scope = core.GetProperty("scope");
				if (StringUtils.IsNullOrEmpty(scope))
				{
					scope = connection.GetInput("scope");
				}
			}
			// Every exchange parameter goes URL-encoded into the query string. The POST is sent
			// without the metadata header.
			url.Append("?audience=").Append(StringUtils.UrlEncode(audience)).Append("&grant_type=").Append("urn:ietf:params:oauth:grant-type:token-exchange").Append("&requested_token_type=").Append("urn:ietf:params:oauth:token-type:access_token").Append("&subject_token_type=").Append(StringUtils.UrlEncode(subjectTokenType)).Append("&scope=").Append(StringUtils.UrlEncode(scope)).Append("&subject_token=").Append(StringUtils.UrlEncode(subjectToken));
			JsonTokenizer response = SendRequest(connection, url.ToString(), false, "POST");
			response.Select("/json/access_token");
			string accessToken = StringUtils.DecodeValue(response.GetValue(), true);
			response.Select("/json/expires_in");
			string expiresIn = StringUtils.DecodeValue(response.GetValue(), true);
			result.SetAccessToken(accessToken);
			// An unparsable expires_in becomes -1, which Authenticate then leaves out of the
			// outputs.
			result.SetExpiresIn(StringUtils.ToInt(expiresIn, -1));
			return result;
		}

		private void ImpersonateServiceAccount(ConnectionCore core, OAuthClient client, string account)
		{
			if (returnServiceAccount)
			{
				serviceAccount = account;
			}
			// The requested scopes come from the space-separated scope input, not the connection
			// property. Each one becomes an element of the body's scope array.
			string[] scopes = StringUtils.Split(context.GetInput("scope"), " ");
			JsonWriter body = new JsonWriter();
			// Each delegate listed in DelegatedServiceAccounts is sent with the service-account
			// resource prefix. For example, "a b" gives two delegates entries.
			if (!StringUtils.IsNullOrEmpty(core.GetProperty("DelegatedServiceAccounts")))
			{
				string[] delegates = StringUtils.Split(core.GetProperty("DelegatedServiceAccounts"), " ");
				for (int index = 0; index < delegates.Length; index++)
				{
					body.Put("/root/delegates[" + index + "]", "projects/-/serviceAccounts/" + delegates[index], JsonTypes<JsonType>.String);
				}
			}
			for (int index = 0; index < scopes.Length; index++)
			{
				body.Put("/root/scope[" + index + "]", scopes[index], JsonTypes<JsonType>.String);
			}
			WebRequestInfo request = new WebRequestInfo(context.GetAttributes(), DbTypeMapper.GetProxySettings(context));
			request.SetUrl("https://iamcredentials.googleapis.com/v1/projects/-/serviceAccounts/" + StringUtils.UrlEncode(account) + ":generateAccessToken");
			request.SetContentType("application/json");
			request.SetAccept("application/json");
			request.SetParseResponse(true);
			request.SetMaskedFields("accessToken");
			// The current token from the earlier authentication step is the bearer for this call.
			request.SetAuthorization("Bearer " + client.GetAccessToken());
			HttpClientSession session = new HttpClientSession(request, true);
			session.SetBody(body.ToString());
			JsonTokenizer response = ExecuteRequest(session, "POST");
			response.Select("/json/accessToken");
			string accessToken = StringUtils.DecodeValue(response.GetValue(), true);
			response.Select("/json/expireTime");
			string expireTimeText = StringUtils.DecodeValue(response.GetValue(), true);
			CacheableResult expireTime = CacheableResult.Parse(expireTimeText);
			// The expiry is the time between now and the returned expireTime, cast to int.
			long seconds = CacheableResult.Now().Difference(expireTime, 3);
			client.SetAccessToken(accessToken);
			// The impersonated token has no refresh token. Clearing it keeps the earlier one from
			// being reported.
			client.SetRefreshToken("");
			client.SetExpiresIn((int)seconds);
			context.SetOutput("expireTime", expireTimeText);
		}

		private JsonTokenizer SendRequest(ConnectionContext connection, string url, bool useMetadataHeader, string method)
		{
			// SendRequest combines session creation and execution. ExecuteRequest always closes
			// the session.
			JsonTokenizer response = ExecuteRequest(CreateSession(connection, url, useMetadataHeader), method);
			return response;
		}

		private HttpClientSession CreateSession(ConnectionContext connection, string url, bool useMetadataHeader)
		{
			WebRequestInfo request = new WebRequestInfo(connection.GetAttributes(), DbTypeMapper.GetProxySettings(connection));
			request.SetUrl(url);
			request.SetContentType("application/json");
			request.SetAccept("application/json");
			request.SetParseResponse(true);
			request.SetMaskedFields("access_token,refresh_token");
			// Only calls to the compute metadata server pass true and get the Metadata-Flavor
			// header.
			if (useMetadataHeader)
			{
				request.AddHeader("Metadata-Flavor", "Google");
			}
			HttpClientSession session = new HttpClientSession(request, true);
			return session;
		}

		/// <summary>
		/// Sends the request and parses the reply with a /json root, which every Select path here
		/// relies on.
		/// </summary>
		private JsonTokenizer ExecuteRequest(HttpClientSession session, string method)
		{
			try
			{
				string responseText = new JobRequestSender().Send(session, method);
				JsonTokenizer tokenizer = new JsonTokenizer();
				tokenizer.SetAddRoot(true);
				tokenizer.SetInput(responseText);
				tokenizer.Parse();
				return tokenizer;
			}
			catch (BigQueryRateLimitException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new BigQueryException("CoreException", StringUtils.GetMessage(ex));
			}
			finally
			{
				// Errors from closing are swallowed, so they cannot replace the result or the
				// exception already in flight.
				try
				{
					session.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Returns the user name for this operation; none applies.
		/// </summary>
		/// <returns>
		/// Always null.
		/// </returns>
		public string GetUsername()
		{
			string username = null;
			return username;
		}
	}
}
