/*
 * Fills a request's property row from the job's connection before a call is made: credentials,
 * login and server URLs, OAuth, SSO and bulk options, and error-detection paths.
 * BuildConnectionProperties reads the ConnectionHandle stored under "connection" on the statement
 * context. It builds a SOAP login URL from an explicit loginurl or from the sandbox or production
 * default plus the API version from GetApiVersion, then passes that URL through
 * SalesforceOAuthAuthenticator.ResolveEndpoint. Next it dispatches a LoginDispatcher with the same
 * message. After that it works out the server URL, which can involve an identity request whose
 * result is stored back in the connection's settings. The order of steps matters because later
 * steps read values, and the unresolved login URL, that earlier steps produced.
 */
using System;
using System.Windows.Forms;

namespace SalesforceConnector
{
/** 
	 *	The ConnectionConfigurator class copies the connection settings that are needed
	 *	to make an HTTP request onto the request, including the login, OAuth and
	 *   bulk settings.
	 **/
internal class ConnectionConfigurator
{
	#region Error Finding Variables

	/// <summary>
	/// ErrorMessagePaths, ErrorCodePaths and FaultCodePaths are parallel arrays with one entry per
	/// response shape, marked XML, JSON and REST. They are handed together with RetryableErrorCodes
	/// to DataUtils.t in BuildConnectionProperties, so their entries are meant to line up by index.
	/// </summary>
	public static String[] ErrorMessagePaths = {
        "/Envelope/Body/Fault/faultstring", //XML
        "/json/[1]/message",                // JSON
        "/error/exceptionCode",             // REST
    };

    public static String[] ErrorCodePaths = {
        "/Envelope/Body/Fault/faultcode",   // XML
        "/json/[1]/errorCode",              // JSON
        "/error/exceptionMessage",          // REST
    };

    public static String[] FaultCodePaths = {
        "/Envelope/Body/Fault/faultcode",   // XML
        "/Envelope/Body/Fault/faultcode",   // XML
        "/Envelope/Body/Fault/faultcode",   // XML
    };

    public static String[] RetryableErrorCodes = {
                                                  "QUERY_TIMEOUT",
                                                  "REQUEST_RUNNING_TOO_LONG",
                                                  "SERVER_UNAVAILABLE"
                                              };
	#endregion

		/// <summary>
		/// Works by mutating message in place. If the context's "connection" entry is not a
		/// ConnectionHandle, the cast throws. Most guards below copy a connection value only when
		/// DataUtils.sg returns false for it; the comments below call such a value "set".
		/// </summary>
		public static void BuildConnectionProperties(IStatementContext job, IResultRow message)
		{
            ConnectionHandle conn = (ConnectionHandle) job.DZ("connection");
            // usesandbox selects the test host over the login host for the default login URL and
            // is also passed to BuildUserInfoUrl. usetooling is passed to every ResolveEndpoint
            // call in this method.
            bool usesandbox = DataUtils.Ar(conn.wP("usesandbox"),
                                           DataUtils.Ar(conn.wP("UseSalesforceSandbox"), false));
            bool usetooling = DataUtils.Ar(conn.wP("usetoolingapi"), false);
            // Setup most default values.
            message.FZ("SSLEnabledProtocols", "0xFC0");
            message.FZ("iterator@key", job.Dx("iterator@key"));
            // Both branches of the loginurl check assign this variable. Its unresolved form is
            // reused later to build the identity URL.
            string loginUrl;

			if(DataUtils.sg(message.RP("")) &&
				!DataUtils.sg(conn.wP("")))
			{
				message.FZ("authscheme", conn.wP(""));
			}

            if (!DataUtils.sg(conn.wP("user")))
            {
                message.FZ("user", conn.wP("user"));
            }

            if(!DataUtils.sg(conn.wP("password")))
            {
                message.FZ("password", conn.wP("password"));
            }

            // securitytoken is checked first. When it is set, the connection's accesstoken is
            // ignored even if it is also set, because both go to the same "accesstoken" message
            // key.
            if (!DataUtils.sg(conn.wP("securitytoken")))
            {
                message.FZ("accesstoken", conn.wP("securitytoken"));
            }
            else if (!DataUtils.sg(conn.wP("accesstoken")))
            {
                message.FZ("accesstoken", conn.wP("accesstoken"));
            }

            if (!DataUtils.sg(conn.wP("allornone")))
            {
                message.FZ("allornone", conn.wP("allornone"));
            }

            if (!DataUtils.sg(conn.wP("calloptionsclient")))
            {
                message.FZ("calloptionsclient", conn.wP("calloptionsclient"));
            }

            if (DataUtils.Ar(conn.wP("replaceinvalidutf8chars"), false))
            {
                message.FZ("decoderReplacementString", "?");
            }

            // Construct the login URL.
            if(!DataUtils.sg(conn.wP("loginurl")))
            {
                loginUrl = conn.wP("loginurl");
                if (!loginUrl.StartsWith("https://"))
                {
                    loginUrl = "https://" + loginUrl;
                }

                // Any exception raised while parsing or extending the URL, including one from new
                // Uri, is rethrown as a SoapFaultException that names the URL and keeps the
                // original as the inner exception.
                try
                {
                    Uri theLoginUrl = new Uri(loginUrl);
                    // Only a URL whose path comes out as "/" is extended. A URL that already
                    // carries a longer path is used as given, apart from the https prefix.
                    string absPath = DataUtils.AL(theLoginUrl.y(), "/");

                    // Check if the login URL doesn't already have an API endpoint.
                    if (absPath.Equals("/"))
                    {
                        // Add the endpoint to the URL
                        if (loginUrl.EndsWith("/"))
                        {
                            // The trailing-slash case is handled first so that the appended
                            // "/services/Soap/c/" path does not follow a second slash. For
                            // example, with an API version of 58.0 the path ends up as
                            // "/services/Soap/c/58.0".
                            loginUrl = StringHelper.J(loginUrl, 0, loginUrl.Length - 1);
                        }
                        loginUrl += "/services/Soap/c/" + GetSoapUrlSuffix(job);
                    }
                }
                catch (Exception e)
                {
                    throw new SoapFaultException("Salesforce",
                        "LoginURL " + loginUrl + " cannot be parsed as a URL: " + DataUtils.vg(e), e);
                }
            }
            else
            {
                // With no loginurl, the URL is the sandbox or production host followed by
                // "/services/Soap/c/" and the version from GetSoapUrlSuffix.
                if (usesandbox)
                {
                    loginUrl = "https://test.salesforce.com/services/";
                }
                else
                {
                    loginUrl = "https://login.salesforce.com/services/";
                }

                string ver = GetSoapUrlSuffix(job);
                loginUrl += "Soap/c/" + ver;
            }
            // The message receives what ResolveEndpoint returns, while the local loginUrl keeps
            // the unresolved form for the identity request further down.
            message.FZ("loginurl", SalesforceOAuthAuthenticator.ResolveEndpoint(job, loginUrl, usetooling));

            QueryMetadata.m(message, conn);

            DataUtils.t(message, ErrorMessagePaths, ErrorCodePaths, FaultCodePaths, RetryableErrorCodes, "EQUALS", null, null, null);

			// If APIVersion is set on the connection, and not overridden by the input.
			if (DataUtils.sg(message.RP("APIVersion")) &&
				!DataUtils.sg(conn.wP("APIVersion")))
			{
				message.FZ("APIVersion", conn.wP("APIVersion"));
			}

            if (!DataUtils.sg(conn.wP("ssoproperties")))
            {
                // We try to copy all the properties from the ssoproperties to the message.
                // If some invalid properties are specified, those won't be added, instead
                // of throwing an exception.
                try
                {
                    // An exception at any point ends the loop. Properties copied before the
                    // failure stay on the message, and the remaining ones are skipped.
                    PropertyCollection ssoprops = QueryMetadata.f(conn.wP("ssoproperties"));
                    IKeyEnumerator parsedProps = ssoprops.p();
                    while (parsedProps.Tw())
                    {
                        // Whitespace is removed from keys only, not from values. For example, a
                        // key written "Sso Role" lands on the message as "SsoRole".
                        string key = (string) parsedProps.TK();
                        // we strip the space if there is a space in between.
                        string normalizedKey = DataUtils.Fp(key, "\\s+", "");
                        message.FZ(normalizedKey, (string) ssoprops.s(key));
                    }
                }
                catch (Exception)
                {
                    // Ignoring ssoproperties copy attempt to message
                }
            }

            if (!DataUtils.sg(conn.wP("ssologinurl")))
                message.FZ("ssologinurl", conn.wP("ssologinurl"));

            // Two connection keys, SSOExchangeUrl and ssotokenurl, feed the single SSOExchangeUrl
            // message property.
            string ssoTokenUrl = DataUtils.AL(conn.wP("SSOExchangeUrl"), conn.wP("ssotokenurl"));
            if (!DataUtils.sg(ssoTokenUrl))
                message.FZ("SSOExchangeUrl", ssoTokenUrl);

            // Login runs at this point with the same message instance. Credentials, the login URL
            // and the SSO settings are already on it; the session, server-URL and OAuth values
            // below are read from the connection only after this call returns.
            job.FK(new LoginDispatcher(), message);

            if (!DataUtils.sg(conn.wP("_metadataserverurl")))
            {
                message.FZ("metadataserverurl", conn.wP("_metadataserverurl"));
            }
            // sessionid can be written twice. oauthaccesstoken is copied further down and
            // therefore wins over _sessionid when both are set.
            if (!DataUtils.sg(conn.wP("_sessionid")))
            {
                message.FZ("sessionid", conn.wP("_sessionid"));
            }
            // _serverurl is preferred and goes through ResolveEndpoint. _persist_oauthserverurl is
            // used only as a fallback and is copied without resolution.
            if (!DataUtils.sg(conn.wP("_serverurl")))
            {
                message.FZ("serverurl", SalesforceOAuthAuthenticator.ResolveEndpoint(job, conn.wP("_serverurl"), usetooling));
            }
            else if (!DataUtils.sg(conn.wP("_persist_oauthserverurl")))
            {
                message.FZ("serverurl", conn.wP("_persist_oauthserverurl"));
            }
            if (!DataUtils.sg(conn.wP("_sandbox")))
            {
                message.FZ("sandbox", conn.wP("_sandbox"));
            }
            if (!DataUtils.sg(conn.wP("oauthaccesstoken")))
            {
                message.FZ("sessionid", conn.wP("oauthaccesstoken"));
            }

            if (!DataUtils.sg(conn.wP("WaitForBulkResults")))
            {
                message.FZ("WaitForBulkResults", conn.wP("WaitForBulkResults"));
            }

            if (!DataUtils.sg(conn.wP("EmptyValueBehavior")))
                message.FZ("EmptyValueBehavior", conn.wP("EmptyValueBehavior"));

            // serverUrl starts as the connection's oauthserverurl. When that is not set, the block
            // below may supply a value from cached settings or from the identity service.
            string serverUrl = conn.wP("oauthserverurl");
            if (DataUtils.sg(serverUrl))
            {
                string initiateOAuth = conn.wP("initiateoauth");

                bool useOldAccessToken = !DataUtils.sg(conn.wP("oauthaccesstoken"));

                bool useExistingAccessToken = false;

                // Both branches require oauthaccesstoken to be set. The second branch also
                // requires oauthrefreshtoken to be unset and initiateoauth to be one of "Refresh"
                // or "GetAndRefresh". In every other combination serverUrl keeps its starting
                // value.
                if (DataUtils.AM(initiateOAuth, "Off") && useOldAccessToken)
                {
                    useExistingAccessToken = true;
                }
                else if (DataUtils.FN(new string[] { "Refresh", "GetAndRefresh" }, initiateOAuth, true) &&
                         useOldAccessToken &&
                         DataUtils.sg(conn.wP("oauthrefreshtoken")))
                {
                    useExistingAccessToken = true;
                }

                if (useExistingAccessToken)
                {
                    // The ServerURL entry in the connection's Gw() settings acts as a cache. When
                    // QueryMetadata.uI finds it non-null, no identity request is sent.
                    global::ConnectionHandle settings = conn.Gw();
                    string serverKeyName = "ServerURL";
                    if (QueryMetadata.uI(settings, serverKeyName) != null)
                    {
                        serverUrl = (string)QueryMetadata.uI(settings, serverKeyName);
                    }
                    else
                    {
                        // Get the user's identity URL from the server.
                        string identityUrl = OAuthUrlBuilder.BuildUserInfoUrl(loginUrl, usesandbox);
                        // The identity request is built from the message as populated so far and
                        // is sent with the connection's oauthaccesstoken.
                        HttpRequestBuilder identity = new HttpRequestBuilder(message, QueryMetadata.AO(job));

                        serverUrl = SalesforceOAuthAuthenticator.FetchEnterpriseUrl(job, identity, identityUrl, conn.wP("oauthaccesstoken"));

                        // Update the server URL based on the response from the identity request.
                        if (!DataUtils.sg(serverUrl))
                        {
                            // Only a set result is unquoted and stored, resolved, under ServerURL.
                            // The local serverUrl is left unresolved here and is resolved in the
                            // next block.
                            serverUrl = OAuthUrlBuilder.Unquote(serverUrl);
                            QueryMetadata.LC(settings, serverKeyName, SalesforceOAuthAuthenticator.ResolveEndpoint(job, serverUrl, usetooling));
                        }
                    }
                }
            }

            if (!DataUtils.sg(serverUrl))
            {
                // A server URL that does not already contain "/services/soap" gets a slash if it
                // lacks one, then "services/Soap/c/" and the raw apiversion connection value, not
                // the result of GetApiVersion.
                if (!DataUtils.FO(serverUrl, "/services/soap", true))
                {
                    string edgeSlashes = serverUrl.EndsWith("/") ? string.Empty : "/";

                    serverUrl = serverUrl + edgeSlashes + "services/Soap/c/" + conn.wP("apiversion");
                }

                // Need to fixup the URL based on the server type.
                serverUrl = SalesforceOAuthAuthenticator.ResolveEndpoint(job, serverUrl, usetooling);

                message.FZ("serverurl", serverUrl);
            }
            else if (DataUtils.AM(conn.wP("oauthendpoint"), "OAuth"))
            {
                OrderSource theQuery = (OrderSource) job.DZ("query");
                if (DataUtils.FN(new string[] {
                        "salesforceGetUserAuthorizationURL",
                        "salesforceAuth",
                        "salesforceRefreshSession" }, job.Dx("operationname"), true) && theQuery != null && theQuery.f())
                {
                    // No server needed
                }
                else if (DataUtils.AM(conn.wP("initiateoauth"), "OFF"))
                {
                    if (!checkParameters(conn, "oauthaccesstoken", "_persist_oauthaccesstoken"))
                    {
                        throw ErrorMessages.CreateException("LoginException",
                            "Login failed: OAuthAccessToken is required.", new object[0]);
                    }
                    else
                    {
                        throw ErrorMessages.CreateException("LoginException",
                            "Login failed: OAuthServerUrl is required.", new object[0]);
                    }
                }
                else if (DataUtils.AM(conn.wP("initiateoauth"), "Refresh") &&
                         (!checkParameters(conn, "oauthrefreshtoken", "_persist_oauthrefreshtoken") ||
                          !checkParameters(conn, "oauthaccesstoken", "_persist_oauthaccesstoken")))
                {
                    throw ErrorMessages.CreateException("LoginException",
                        "Login failed: OAuthRefreshToken is required.", new object[0]);
                }
            }

            // A metadataserverurl that is already on the message, such as one copied from
            // _metadataserverurl before login, is kept. Otherwise one is derived from the final
            // serverUrl.
            if (DataUtils.sg(message.RP("metadataserverurl"))
                && !DataUtils.sg(serverUrl))
            {
                // Fixup the metadata URL
                message.FZ("metadataserverurl", SoapRequestBase.ToMetadataUrl(job, serverUrl));
            }
            
            if (!DataUtils.sg(conn.wP("oauthrefreshtoken")))
            {
                message.FZ("refresh_token", conn.wP("oauthrefreshtoken"));
            }
            if (!DataUtils.sg(conn.wP("_persist_oauthexpiresin")))
            {
                message.FZ("_persist_oauthexpiresin", conn.wP("_persist_oauthexpiresin"));
            }
            if (DataUtils.sg(message.RP("GrantType"))
                && !DataUtils.sg(conn.wP("oauthgranttype")))
            {
                // ApplyGrantType receives the connection, the job and the message, and runs only
                // when the message has no GrantType and the connection's oauthgranttype is set.
                OAuthUrlBuilder.ApplyGrantType(conn, job, message);
            }
            if (!DataUtils.sg(conn.wP("oauthclientid")))
            {
                // The client id and the client secret are each written under two message keys.
                message.FZ("consumer_key", conn.wP("oauthclientid"));
                message.FZ("oauth_client_id", conn.wP("oauthclientid"));
            }
            if (!DataUtils.sg(conn.wP("oauthclientsecret")))
            {
                message.FZ("consumer_secret", conn.wP("oauthclientsecret"));
                message.FZ("oauth_client_secret", conn.wP("oauthclientsecret"));
            }

            if (!DataUtils.sg(conn.wP("pkceverifier")))
            {
                message.FZ("pkceverifier", conn.wP("pkceverifier"));
            }

            // Unlike the guarded copies, callback_url is always written. Its value is built from
            // the message's CallbackURL, the connection's CallbackURL and JwtAuthenticator.E.
            message.FZ("callback_url", DataUtils.AL(message.RP("CallbackURL"), DataUtils.AL(conn.wP("CallbackURL"), JwtAuthenticator.E)));
            if (!DataUtils.sg(conn.wP("_userconnection")))
            {
                message.FZ("_userconnection", conn.wP("_userconnection"));
            }
            if (!DataUtils.sg(conn.wP("ArchiveMode")))
            {
                message.FZ("ArchiveMode", conn.wP("ArchiveMode"));
            }

            // CacheOptions=SkipDeleted corresponds to ArchiveMode=True
            if (!DataUtils.sg(conn.wP("CacheOptions")) &&
                conn.wP("CacheOptions").ToLower().Contains("skipdeleted"))
            {
                // This runs after the ArchiveMode copy, so it overrides it. For example,
                // CacheOptions "SkipDeleted" together with ArchiveMode "false" ends with
                // ArchiveMode "true".
                message.FZ("ArchiveMode", "true");
            }
            if (!DataUtils.sg(conn.wP("BulkPollingInterval")))
            {
                message.FZ("BulkPollingInterval", conn.wP("BulkPollingInterval"));
            }
            if (!DataUtils.sg(conn.wP("BulkQueryTimeout")))
            {
                message.FZ("BulkQueryTimeout", conn.wP("BulkQueryTimeout"));
            }
            if (!DataUtils.sg(conn.wP("BulkPageSize")))
            {
                message.FZ("BulkPageSize", conn.wP("BulkPageSize"));
            }
            if (!DataUtils.sg(conn.wP("StripCustomSuffix")))
            {
                message.FZ("StripCustomSuffix", conn.wP("StripCustomSuffix"));
            }
            if (!DataUtils.sg(conn.wP("UseDisplayNames")))
            {
                message.FZ("UseDisplayNames", conn.wP("UseDisplayNames"));
            }
            if (!DataUtils.sg(conn.wP("UseToolingAPI")))
            {
                // The connection's UseToolingAPI is stored under the lower-case key
                // "usetoolingapi".
                message.FZ("usetoolingapi", conn.wP("UseToolingAPI"));
            }
            if (!DataUtils.sg(conn.wP("AggregateCompoundFields")))
            {
                message.FZ("AggregateCompoundFields", conn.wP("AggregateCompoundFields"));
            }
            if (!DataUtils.sg(conn.wP("AggregateCompoundFieldsFormat")))
                message.FZ("AggregateCompoundFieldsFormat", conn.wP("AggregateCompoundFieldsFormat"));
            if (!DataUtils.sg(conn.wP("MaxThreads")))
            {
                message.FZ("MaxThreads", conn.wP("MaxThreads"));
            }
            if (!DataUtils.sg(conn.wP("BulkAPIConcurrencyMode")))
            {
                message.FZ("BulkAPIConcurrencyMode", conn.wP("BulkAPIConcurrencyMode"));
            }
            
            if (DataUtils.sg(message.RP("OAuthAuthorizationUrl")) &&
                !DataUtils.sg(conn.wP("OAuthAuthorizationUrl")))
            {
                message.FZ("OAuthAuthorizationUrl", conn.wP("OAuthAuthorizationUrl"));
            }
            if (DataUtils.sg(message.RP("OAuthAccessTokenUrl")) &&
                !DataUtils.sg(conn.wP("OAuthAccessTokenUrl")))
            {
                message.FZ("OAuthAccessTokenUrl", conn.wP("OAuthAccessTokenUrl"));
            }

            if (DataUtils.AM(message.RP("AuthScheme"), "OAuthJWT"))
            {
                JwtAuthenticator.t((ConnectionSettings)conn, message);
                // When HttpTestFile is set, the JWT expiration and issued-at values are fixed at
                // "0".
                if (!DataUtils.sg(conn.wP("HttpTestFile")))
                {
                    message.FZ("OAuthJWTExpiration", "0");
                    message.FZ("OAuthJWTIssuedAt", "0");
                }
            }
            message.FZ("IncludeMetadataDescription", DataUtils.AL(conn.wP("IncludeMetadataDescription"), "NONE"));
		}

        /// <summary>
        /// Checks if all of the parameters are non-empty
        /// </summary>
        private static bool checkParameters(ConnectionHandle conn, params String[] parameters)
        {
            // Returns false as soon as any named value fails the "set" test, and true otherwise.
            // With no names at all it returns true.
            foreach (string parameter in parameters)
            {
                if (DataUtils.sg(conn.wP(parameter)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Used by both branches that build the login URL. It reads the job's connection and
        /// returns its API version string.
        /// </summary>
        public static string GetSoapUrlSuffix(IStatementContext job)
        {
            string ret = GetApiVersion((ConnectionHandle) job.DZ("connection"));
            return ret;
        }

        public static string GetApiVersion(ConnectionHandle conn)
        {
            // The apiversion value is combined through DataUtils.AL with "58.0". The server-URL
            // step above reads apiversion directly and does not call this method.
            string ret = DataUtils.AL(conn.wP("apiversion"), "58.0");
            return ret;
        }
	}
}
