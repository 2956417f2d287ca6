/*
 * Copies connection properties into the option bag for one Salesforce request: credentials, the
 * SOAP login URL, session state, SSO and OAuth settings, and bulk and metadata options.
 * ApplyConnectionSettings reads the ConfigProvider stored under connection and decides whether the
 * cached session is still usable. It then calls EnsureSession, which logs in through
 * SessionRefresher and writes the new session id, server URLs and timestamp back onto the
 * connection. The cached _sf values are copied into the options only after that call, so a login
 * made here reaches the same request. Most properties are copied only when Pd returns false for
 * them, leaving the bag untouched otherwise.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Data.SqlTypes;

namespace SalesforceConnector
{
    internal class SessionConfigurator
    {
        public static void ApplyConnectionSettings(IExecutionContext executionContext, IOptionBag options)
        {
            ConfigProvider config = (ConfigProvider)executionContext.Ar("connection");
            // usesandbox is read with yH, given the result of reading UseSalesforceSandbox (itself
            // given false) as the second argument.
            bool useSandbox = SafeStringUtil.yH(config.sG("usesandbox"), SafeStringUtil.yH(config.sG("UseSalesforceSandbox"), false));
            bool useToolingApi = SafeStringUtil.yH(config.sG("usetoolingapi"), false);
            options.Ts("SSLEnabledProtocols", "0xFC0");
            options.Ts("iterator@key", executionContext.AX("iterator@key"));
            string loginUrl = null;
            bool skip = !SafeStringUtil.Pd(options.Gk("")) || SafeStringUtil.Pd(config.sG(""));
            if (!skip)
            {
                options.Ts("authscheme", config.sG(""));
            }
            skip = SafeStringUtil.Pd(config.sG("user"));
            if (!skip)
            {
                options.Ts("user", config.sG("user"));
            }
            skip = SafeStringUtil.Pd(config.sG("password"));
            if (!skip)
            {
                options.Ts("password", config.sG("password"));
            }
            // securitytoken takes precedence over accesstoken, and whichever is used goes into the
            // accesstoken option.
            skip = SafeStringUtil.Pd(config.sG("securitytoken"));
            if (!skip)
            {
                options.Ts("accesstoken", config.sG("securitytoken"));
            }
            else
            {
                skip = SafeStringUtil.Pd(config.sG("accesstoken"));
                if (!skip)
                {
                    options.Ts("accesstoken", config.sG("accesstoken"));
                }
            }
            skip = SafeStringUtil.Pd(config.sG("allornone"));
            if (!skip)
            {
                options.Ts("allornone", config.sG("allornone"));
            }
            skip = SafeStringUtil.Pd(config.sG("calloptionsclient"));
            if (!skip)
            {
                options.Ts("calloptionsclient", config.sG("calloptionsclient"));
            }
            // The ? replacement string is set only when yH yields true for
            // replaceinvalidutf8chars.
            skip = !SafeStringUtil.yH(config.sG("replaceinvalidutf8chars"), false);
            if (!skip)
            {
                options.Ts("decoderReplacementString", "?");
            }
            skip = SafeStringUtil.Pd(config.sG("loginurl"));
            if (!skip)
            {
                loginUrl = config.sG("loginurl");
                skip = loginUrl.StartsWith("https://");
                if (!skip)
                {
                    loginUrl = "https://" + loginUrl;
                }

                try
                {
                    UrlParser parsedUrl = new UrlParser(loginUrl);
                    String path = SafeStringUtil.yi(parsedUrl.v(), "/");
                    skip = !path.Equals("/");
                    if (!skip)
                    {
                        skip = !loginUrl.EndsWith("/");
                        if (!skip)
                        {
                            loginUrl = ColumnPathHelper.d(loginUrl, 0, loginUrl.Length - 1);
                        }
                        loginUrl = loginUrl + "/services/Soap/c/" + SafeStringUtil.yi(config.sG("apiversion"), "56.0");
                    }
                }
                catch (Exception ex)
                {
                    // Any parse failure is reported together with the URL text that was tried.
                    throw new ConfigurationError("Salesforce", "LoginURL " + loginUrl + " cannot be parsed as a URL: " + SafeStringUtil.qP(ex), ex);
                }
            }
            else
            {
                // Without loginurl, useSandbox picks the sandbox or production login host, and the
                // same Soap/c/ plus version suffix is appended.
                skip = !useSandbox;
                if (!skip)
                {
                    loginUrl = "https://test.salesforce.com/services/";
                }
                else
                {
                    loginUrl = "https://login.salesforce.com/services/";
                }
                String apiVersion = SafeStringUtil.yi(config.sG("apiversion"), "56.0");
                loginUrl = loginUrl + "Soap/c/" + apiVersion;
            }
            // The final login URL is passed through ResolveVersionedUrl with useToolingApi, as are
            // the server URLs set later.
            options.Ts("loginurl", OAuthSessionRefresher.ResolveVersionedUrl(executionContext, loginUrl, useToolingApi));
            bool mfaExpired;
            mfaExpired = SalesforceSoapClient.IsMfaRequired(config) && SafeStringUtil.yH(options.Gk("MFA_TOKEN_EXPIRED"), false);
            MetadataHelper.g(options, config);
            skip = !SafeStringUtil.Pd(options.Gk("APIVersion")) || SafeStringUtil.Pd(config.sG("APIVersion"));
            if (!skip)
            {
                options.Ts("APIVersion", config.sG("APIVersion"));
            }
            // -1 means a login is needed, and 1 means a cached session and server both exist. MFA
            // expiry then resets the state to -1. A stored _sessiontimeout is applied last and
            // overrides both: it is parsed as DateTime ticks and compared with now. A future
            // timeout gives a positive state, while an equal or past one gives 0 or below, which
            // lets EnsureSession log in. Non-numeric text makes long.Parse throw.
            int sessionState = -1;
            skip = SafeStringUtil.Pd(config.sG("_sfsession")) || SafeStringUtil.Pd(config.sG("_sfserver"));
            if (!skip)
            {
                sessionState = 1;
            }
            skip = !mfaExpired;
            if (!skip)
            {
                sessionState = -1;
            }
            skip = SafeStringUtil.Pd(config.sG("_sessiontimeout"));
            if (!skip)
            {
                DateTime now = new DateTime();
                String timeoutText = config.sG("_sessiontimeout");
                DateTime timeout = new DateTime(long.Parse(timeoutText));
                now = DateTime.Now;
                sessionState = timeout.CompareTo(now);
            }
            // Each SSO property becomes an option whose name is its key passed through yi with a
            // whitespace pattern. Any exception ends the copy silently, keeping the properties
            // already set.
            skip = SafeStringUtil.Pd(config.sG("ssoproperties"));
            if (!skip)
            {
                try
                {
                    ColumnDictionary ssoProperties = MetadataHelper.f(config.sG("ssoproperties"));
                    DictionaryCursor cursor = ssoProperties.i();
                    while (cursor.oJ())
                    {
                        String key = (String)cursor.ow();
                        String propertyName = SafeStringUtil.yi(key, "\\s+", "");
                        options.Ts(propertyName, (String)ssoProperties.U(key));
                    }
                }
                catch (Exception)
                {
                }
            }
            skip = SafeStringUtil.Pd(config.sG("ssologinurl"));
            if (!skip)
            {
                options.Ts("ssologinurl", config.sG("ssologinurl"));
            }
            String exchangeUrl = SafeStringUtil.yi(config.sG("SSOExchangeUrl"), config.sG("ssotokenurl"));
            skip = SafeStringUtil.Pd(exchangeUrl);
            if (!skip)
            {
                options.Ts("SSOExchangeUrl", exchangeUrl);
            }
            // Must run before the _sf values below are copied, so a login made now is used by this
            // request.
            EnsureSession(sessionState, config, executionContext, options);
            skip = SafeStringUtil.Pd(config.sG("_sfmetadataserver"));
            if (!skip)
            {
                options.Ts("metadataserverurl", config.sG("_sfmetadataserver"));
            }
            skip = SafeStringUtil.Pd(config.sG("_sfsession"));
            if (!skip)
            {
                options.Ts("sessionid", config.sG("_sfsession"));
            }
            skip = SafeStringUtil.Pd(config.sG("_rawsfserver"));
            if (!skip)
            {
                options.Ts("rawserverurl", config.sG("_rawsfserver"));
            }
            skip = SafeStringUtil.Pd(config.sG("_sfserver"));
            if (!skip)
            {
                options.Ts("serverurl", OAuthSessionRefresher.ResolveVersionedUrl(executionContext, config.sG("_sfserver"), useToolingApi));
            }
            // Copied after _sfsession, so oauthaccesstoken replaces sessionid when both exist.
            skip = SafeStringUtil.Pd(config.sG("oauthaccesstoken"));
            if (!skip)
            {
                options.Ts("sessionid", config.sG("oauthaccesstoken"));
            }
            skip = SafeStringUtil.Pd(config.sG("WaitForBulkResults"));
            if (!skip)
            {
                options.Ts("WaitForBulkResults", config.sG("WaitForBulkResults"));
            }
            String serverUrl = config.sG("oauthserverurl");
            // A lookup runs only when oauthserverurl is empty, an access token exists, and yA
            // matches initiateoauth against OFF. The connection's state store entry ServerURL is
            // reused when present. Otherwise the URL is fetched from the user-info URL with the
            // access token, quotes are stripped, and the versioned form is cached for later calls.
            skip = !SafeStringUtil.Pd(serverUrl) || SafeStringUtil.Pd(config.sG("oauthaccesstoken")) || !SafeStringUtil.yA(config.sG("initiateoauth"), "OFF");
            if (!skip)
            {
                IStateStore stateStore = config.yx();
                String stateKey = "ServerURL";
                skip = MetadataHelper.XZ(stateStore, stateKey) == null;
                if (!skip)
                {
                    serverUrl = (String)MetadataHelper.XZ(stateStore, stateKey);
                }
                else
                {
                    String userInfoUrl = OAuthSessionRefresher.BuildUserInfoUrl(loginUrl, useSandbox);
                    HttpRequest request = new HttpRequest(options);
                    serverUrl = OAuthSessionRefresher.FetchEnterpriseUrl(executionContext, request, userInfoUrl, config.sG("oauthaccesstoken"));
                    skip = SafeStringUtil.Pd(serverUrl);
                    if (!skip)
                    {
                        serverUrl = OAuthSessionRefresher.StripQuotes(executionContext, serverUrl);
                        MetadataHelper.rF(stateStore, stateKey, OAuthSessionRefresher.ResolveVersionedUrl(executionContext, serverUrl, useToolingApi));
                    }
                }
            }
            skip = SafeStringUtil.Pd(serverUrl);
            if (!skip)
            {
                // A server URL that yS does not match against /services/soap gets services/Soap/c/
                // plus apiversion appended, with a slash added only if missing.
                skip = SafeStringUtil.yS(serverUrl, "/services/soap", true);
                if (!skip)
                {
                    String separator = serverUrl.EndsWith("/") ? "" : "/";
                    serverUrl = serverUrl + separator + "services/Soap/c/" + config.sG("apiversion");
                }
                options.Ts("serverurl", OAuthSessionRefresher.ResolveVersionedUrl(executionContext, serverUrl, useToolingApi));
            }
            else
            {
                // With no server URL, the persisted one is forwarded instead.
                skip = SafeStringUtil.Pd(config.sG("_persist_oauthserverurl"));
                if (!skip)
                {
                    options.Ts("_persist_oauthserverurl", config.sG("_persist_oauthserverurl"));
                }
            }
            skip = SafeStringUtil.Pd(config.sG("oauthrefreshtoken"));
            if (!skip)
            {
                options.Ts("refresh_token", config.sG("oauthrefreshtoken"));
            }
            skip = SafeStringUtil.Pd(config.sG("_persist_oauthexpiresin"));
            if (!skip)
            {
                options.Ts("_persist_oauthexpiresin", config.sG("_persist_oauthexpiresin"));
            }
            // Set only when the options lack GrantType and the connection has oauthgranttype.
            // PASSWORD replaces the configured value when yA matches the option read here against
            // OAuthPassword.
            skip = !SafeStringUtil.Pd(options.Gk("GrantType")) || SafeStringUtil.Pd(config.sG("oauthgranttype"));
            if (!skip)
            {
                String grantType = SafeStringUtil.yA(options.Gk(""), "OAuthPassword") ? "PASSWORD" : config.sG("oauthgranttype");
                options.Ts("GrantType", grantType);
            }
            skip = SafeStringUtil.Pd(config.sG("oauthclientid"));
            if (!skip)
            {
                // Client id and secret are each written under two option names.
                options.Ts("consumer_key", config.sG("oauthclientid"));
                options.Ts("oauth_client_id", config.sG("oauthclientid"));
            }
            skip = SafeStringUtil.Pd(config.sG("oauthclientsecret"));
            if (!skip)
            {
                options.Ts("consumer_secret", config.sG("oauthclientsecret"));
                options.Ts("oauth_client_secret", config.sG("oauthclientsecret"));
            }
            // Precedence: the request's CallbackURL, then the connection's CallbackURL, then
            // ConnectionDefaults.S.
            options.Ts("callback_url", SafeStringUtil.yi(options.Gk("CallbackURL"), SafeStringUtil.yi(config.sG("CallbackURL"), ConnectionDefaults.S)));
            skip = SafeStringUtil.Pd(config.sG("_userconnection"));
            if (!skip)
            {
                options.Ts("_userconnection", config.sG("_userconnection"));
            }
            skip = SafeStringUtil.Pd(config.sG("ArchiveMode"));
            if (!skip)
            {
                options.Ts("ArchiveMode", config.sG("ArchiveMode"));
            }
            // A CacheOptions value containing skipdeleted, in any case, forces ArchiveMode to
            // true, overriding any ArchiveMode copied just above.
            skip = SafeStringUtil.Pd(config.sG("CacheOptions")) || !config.sG("CacheOptions").ToLower().Contains("skipdeleted");
            if (!skip)
            {
                options.Ts("ArchiveMode", "true");
            }
            skip = SafeStringUtil.Pd(config.sG("BulkPollingInterval"));
            if (!skip)
            {
                options.Ts("BulkPollingInterval", config.sG("BulkPollingInterval"));
            }
            skip = SafeStringUtil.Pd(config.sG("BulkQueryTimeout"));
            if (!skip)
            {
                options.Ts("BulkQueryTimeout", config.sG("BulkQueryTimeout"));
            }
            skip = SafeStringUtil.Pd(config.sG("BulkPageSize"));
            if (!skip)
            {
                options.Ts("BulkPageSize", config.sG("BulkPageSize"));
            }
            skip = SafeStringUtil.Pd(config.sG("StripCustomSuffix"));
            if (!skip)
            {
                options.Ts("StripCustomSuffix", config.sG("StripCustomSuffix"));
            }
            skip = SafeStringUtil.Pd(config.sG("UseDisplayNames"));
            if (!skip)
            {
                options.Ts("UseDisplayNames", config.sG("UseDisplayNames"));
            }
            skip = SafeStringUtil.Pd(config.sG("UseToolingAPI"));
            if (!skip)
            {
                // Stored under the lower-case key usetoolingapi.
                options.Ts("usetoolingapi", config.sG("UseToolingAPI"));
            }
            skip = SafeStringUtil.Pd(config.sG("AggregateCompoundFields"));
            if (!skip)
            {
                options.Ts("AggregateCompoundFields", config.sG("AggregateCompoundFields"));
            }
            skip = SafeStringUtil.Pd(config.sG("AggregateCompoundFieldsFormat"));
            if (!skip)
            {
                options.Ts("AggregateCompoundFieldsFormat", config.sG("AggregateCompoundFieldsFormat"));
            }
            skip = SafeStringUtil.Pd(config.sG("MaxThreads"));
            if (!skip)
            {
                options.Ts("MaxThreads", config.sG("MaxThreads"));
            }
            skip = SafeStringUtil.Pd(config.sG("BulkAPIConcurrencyMode"));
            if (!skip)
            {
                options.Ts("BulkAPIConcurrencyMode", config.sG("BulkAPIConcurrencyMode"));
            }
            skip = !SafeStringUtil.Pd(options.Gk("OAuthAuthorizationUrl")) || SafeStringUtil.Pd(config.sG("OAuthAuthorizationUrl"));
            if (!skip)
            {
                options.Ts("OAuthAuthorizationUrl", config.sG("OAuthAuthorizationUrl"));
            }
            skip = !SafeStringUtil.Pd(options.Gk("OAuthAccessTokenUrl")) || SafeStringUtil.Pd(config.sG("OAuthAccessTokenUrl"));
            if (!skip)
            {
                options.Ts("OAuthAccessTokenUrl", config.sG("OAuthAccessTokenUrl"));
            }
            // For OAuthJWT, ConnectionDefaults.E runs first. With HttpTestFile set, JWT expiration
            // and issued-at are fixed at 0.
            skip = !SafeStringUtil.yA(options.Gk("AuthScheme"), "OAuthJWT");
            if (!skip)
            {
                ConnectionDefaults.E(config, options);
                skip = SafeStringUtil.Pd(config.sG("HttpTestFile"));
                if (!skip)
                {
                    options.Ts("OAuthJWTExpiration", "0");
                    options.Ts("OAuthJWTIssuedAt", "0");
                }
            }
            // NONE is yi's fallback when IncludeMetadataDescription is unset.
            options.Ts("IncludeMetadataDescription", SafeStringUtil.yi(config.sG("IncludeMetadataDescription"), "NONE"));
        }

        /// <summary>
        /// Logs in only when sessionState is below 1 and Pd returns false for both user and
        /// initiateOAuth. sessiontimeout starts at 10 and is replaced only when MI accepts the
        /// configured text. The new session id, server URLs, timestamp and metadata server are
        /// written back with YY. The method returns true only when this login ran, and
        /// ApplyConnectionSettings does not use the result.
        /// </summary>
        public static bool EnsureSession(int sessionState, IConnection connection, IExecutionContext executionContext, IOptionBag options)
        {
            ConfigProvider config = (ConfigProvider)connection;
            int sessionTimeout = 10;
            bool refreshed = false;
            bool skip = SafeStringUtil.Pd(config.sG("sessiontimeout"));
            if (!skip)
            {
                skip = !SafeStringUtil.MI(config.sG("sessiontimeout"));
                if (!skip)
                {
                    sessionTimeout = SafeStringUtil.Mf(config.sG("sessiontimeout"));
                }
            }
            refreshed = false;
            skip = sessionState >= 1 || SafeStringUtil.Pd(config.sG("user")) || SafeStringUtil.Pd(config.sG("initiateOAuth"));
            if (!skip)
            {
                SessionRefresher refresher = new SessionRefresher();
                refresher.EnsureSession(executionContext, options, sessionTimeout);
                config.YY("_sfsession", refresher.SessionId);
                config.YY("_sfserver", refresher.ServerUrl);
                config.YY("_rawsfserver", refresher.RawServerUrl);
                config.YY("_sessiontimeout", refresher.Timestamp);
                config.YY("_sfmetadataserver", refresher.MetadataServerUrl);
                refreshed = true;
            }
            bool result = refreshed;
            return result;
        }
    }
}
