/*
 * Builds the parameter set for OAuth token requests and hands it, with a command object, to the
 * connection context. OAuthBase.Authorize is the shared path. LoadSettings copies URLs and the
 * grant type from the connection properties into fields, and ApplyParams moves them and the client
 * values into AuthParameters through OAuthParams. Authorize then settles the grant type, validates
 * the required values, copies request values from the context and calls context.Tw with the
 * operation. AzureOAuth overrides both hooks to pick tenant-based or adfs-host endpoints plus
 * resource or scope, and OAuthGrantHandler wires it to an authenticator. ManagedIdentityAuth
 * separately fetches a token over HTTP and stores it on the connection and the context.
 */
namespace App.Connector.Metadata
{
    internal class OAuthBase
    {
        /// <summary>
        /// Both entry points share Authorize and differ only in the operation passed on to
        /// context.Tw: an AccessTokenCommand here, an AuthUrlCommand in RunCodeAuth.
        /// </summary>
        public void RunPasswordAuth(ConnectionContext context, AuthParameters parameters)
        {
            this.Authorize(context, parameters, new AccessTokenCommand());
        }
        public void RunCodeAuth(ConnectionContext context, AuthParameters parameters)
        {
            this.Authorize(context, parameters, new AuthUrlCommand());
        }
        /// <summary>
        /// Each connection setting replaces its field only when StringHelper.Ov is false for it, so
        /// an absent setting keeps the field's current value. AzureOAuth calls this base version
        /// after its own UpdateEndpoints, so explicit URL settings on the connection take
        /// precedence over the tenant-derived endpoints.
        /// </summary>
        protected internal virtual void LoadSettings(ConnectionContext context, AuthParameters parameters)
        {
            ConnectionProperties connection = (ConnectionProperties)context.oC("connection");
            if (!StringHelper.Ov(connection.CC("OAuthVersion")))
            {
                OAuthVersion = connection.CC("OAuthVersion");
            }
            if (!StringHelper.Ov(connection.CC("OAuthAuthorizationUrl")))
            {
                AuthorizationUrl = connection.CC("OAuthAuthorizationUrl");
            }
            if (!StringHelper.Ov(connection.CC("OAuthAccessTokenUrl")))
            {
                AccessTokenUrl = connection.CC("OAuthAccessTokenUrl");
            }
            if (!StringHelper.Ov(connection.CC("OAuthRequestTokenUrl")))
            {
                RequestTokenUrl = connection.CC("OAuthRequestTokenUrl");
            }
            if (!StringHelper.Ov(connection.CC("OAuthRefreshTokenURL")))
            {
                RefreshTokenUrl = connection.CC("OAuthRefreshTokenURL");
            }
            // When the first test holds, GrantType becomes "Password" and the OAuthGrantType
            // setting is ignored; Authorize can still replace either value later.
            if (!StringHelper.Ov(connection.CC("")) && StringHelper.YU("AzurePassword", connection.CC("")))
            {
                GrantType = "Password";
            }
            else if (!StringHelper.Ov(connection.CC("OAuthGrantType")))
            {
                GrantType = connection.CC("OAuthGrantType");
            }
        }
        /// <summary>
        /// Passes version and endpoint values to parameters, then lets OAuthParams.AddTokenParams
        /// add tokens, client values and JWT options, and afterwards takes client_id, client_secret
        /// and callback_url back into fields. Authorize's credential check depends on those fields,
        /// so the read-back must follow AddTokenParams.
        /// </summary>
        protected internal virtual void ApplyParams(ConnectionContext context, AuthParameters parameters)
        {
            parameters.aI("version", OAuthVersion);
            parameters.aI("OAuthAuthorizationUrl", AuthorizationUrl);
            parameters.aI("OAuthAccessTokenUrl", AccessTokenUrl);
            parameters.aI("oauthversion", OAuthVersion);
            // string.Concat on a bool yields "True" or "False".
            parameters.aI("useEvdeFenCallback", string.Concat(UseEvdeFenCallback));
            // AddTokenParams passes "version" to aI again with "2.0", after the OAuthVersion value
            // given above.
            OAuthParams.AddTokenParams((ConnectionProperties)context.oC("connection"), parameters, this.EncryptedClientId, EncryptedClientSecret, this.DefaultCallbackUrl);
            this.ClientId = parameters.oK("client_id");
            ClientSecret = parameters.oK("client_secret");
            CallbackUrl = parameters.oK("callback_url");
            // The callback chosen by AddClientParams (parameter, connection or default) is
            // mirrored under callbackurl.
            parameters.aI("callbackurl", CallbackUrl);
        }
        /// <summary>
        /// LoadSettings must run before ApplyParams so the fields it fills reach the parameters.
        /// The grant type left by the hooks can still be replaced by the context's granttype value,
        /// or failing that the parameters' one, and the result is what the checks below test.
        /// </summary>
        protected internal void Authorize(ConnectionContext context, AuthParameters parameters, IOperation operation)
        {
            this.LoadSettings(context, parameters);
            this.ApplyParams(context, parameters);
            if (!StringHelper.Ov(context.RM("granttype")))
            {
                GrantType = context.RM("granttype");
            }
            else if (!StringHelper.Ov(parameters.oK("granttype")))
            {
                GrantType = parameters.oK("granttype");
            }
            parameters.aI("granttype", GrantType);
            // OAuth 1.0 needs a request token URL; the test uses exact Equals, so only the string
            // "1.0" triggers it.
            if (!StringHelper.Ov(OAuthVersion) && OAuthVersion.Equals("1.0") && StringHelper.Ov(RequestTokenUrl))
            {
                throw ErrorFactory.c("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
            }
            // Every flow needs AccessTokenUrl, whether it came from the connection settings or
            // from AzureOAuth.UpdateEndpoints.
            if (StringHelper.Ov(AccessTokenUrl))
            {
                throw ErrorFactory.c("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
            }
            // For the refresh grant the OAuthAccessTokenUrl key is repointed to RefreshTokenUrl;
            // this test uses exact Equals, so only "REFRESH" in that form matches, while the other
            // grant tests use StringHelper.YU.
            if ("REFRESH".Equals(GrantType) && !StringHelper.Ov(RefreshTokenUrl))
            {
                parameters.aI("OAuthAccessTokenUrl", RefreshTokenUrl);
            }
            // Password and SAML_1 grants may run without client id and secret; every other grant
            // throws when either one fails the Ov test. These fields come from the read-back at
            // the end of ApplyParams.
            bool credentialsOptional = StringHelper.YU(GrantType, "PASSWORD") || StringHelper.YU(GrantType, "SAML_1");
            if (!credentialsOptional && (StringHelper.Ov(ClientId) || StringHelper.Ov(ClientSecret)))
            {
                throw ErrorFactory.c("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
            }
            if (!StringHelper.Ov(context.RM("authmode")))
            {
                string authMode = context.RM("authmode");
                // The value is lowercased before comparing, so "WEB" gives "Web"; any other value,
                // such as "desktop", gives "App".
                if (authMode.ToLower().Equals("web"))
                {
                    parameters.aI("authmode", "Web");
                }
                else
                {
                    parameters.aI("authmode", "App");
                }
            }
            // Verifier, AuthToken, AuthSecret, State and OAuthVersion pass from the context only
            // when present per Ov; Verifier is renamed to the lowercase key "verifier".
            if (!StringHelper.Ov(context.RM("Verifier")))
            {
                parameters.aI("verifier", context.RM("Verifier"));
            }
            if (!StringHelper.Ov(context.RM("AuthToken")))
            {
                parameters.aI("AuthToken", context.RM("AuthToken"));
            }
            if (!StringHelper.Ov(context.RM("AuthSecret")))
            {
                parameters.aI("AuthSecret", context.RM("AuthSecret"));
            }
            if (!StringHelper.Ov(context.RM("State")))
            {
                parameters.aI("State", context.RM("State"));
            }
            if (!StringHelper.Ov(context.RM("OAuthVersion")))
            {
                parameters.aI("OAuthVersion", context.RM("OAuthVersion"));
            }
            // Hands the finished parameters to the context together with the command chosen by the
            // entry point.
            context.Tw(operation, parameters);
        }
        /// <summary>
        /// State shared between the hooks and Authorize: LoadSettings and ApplyParams fill these
        /// fields and Authorize validates them. A new instance starts with every string null except
        /// DefaultCallbackUrl.
        /// </summary>
        public string CallbackUrl = null;
        public string ClientId = null;
        public string ClientSecret = null;
        public string GrantType = null;
        public string OAuthVersion = null;
        public string AuthorizationUrl = null;
        public string AccessTokenUrl = null;
        public string RequestTokenUrl = null;
        public string RefreshTokenUrl = null;
        public string EncryptedClientSecret = null;
        public string EncryptedClientId = null;
        /// <summary>
        /// Used as the callback only when neither the parameters nor the connection give a
        /// CallbackUrl.
        /// </summary>
        public string DefaultCallbackUrl = OAuthParams.LocalRedirectUrl;
        public bool UseEvdeFenCallback = false;
        public OAuthBase()
        {
        }
    }
    /// <summary>
    /// Endpoint templates are indexed 0 for the default endpoint version, 1 for version "2.0" and 2
    /// for the host form used when TenantHost is set; admin consent has only the first two.
    /// </summary>
    internal class AzureOAuth : OAuthBase
    {
        /// <summary>
        /// These static arrays are shared by all instances, and every AzureOAuth constructor
        /// reassigns them from its AzureEnvironment parameter, so the literal values only hold
        /// until the first construction.
        /// </summary>
        public static string[] AuthorizeUrlTemplates = new string[]
        {
            "https://login.microsoftonline.com/{0}/oauth2/authorize",
            "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize",
            "{0}/adfs/oauth2/authorize"
        };
        public static string[] TokenUrlTemplates = new string[]
        {
            "https://login.microsoftonline.com/{0}/oauth2/token",
            "https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
            "{0}/adfs/oauth2/token"
        };
        public static string[] RefreshUrlTemplates = new string[]
        {
            "https://login.microsoftonline.com/{0}/oauth2/token",
            "https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
            "{0}/adfs/oauth2/token"
        };
        public static string[] AdminConsentUrlTemplates = new string[]
        {
            "https://login.microsoftonline.com/{0}/adminconsent",
            "https://login.microsoftonline.com/{0}/v2.0/adminconsent"
        };
        public static string AdfsServerKey = "ADFSServer";
        public static string ApiVersionKey = "ApiVersion";
        public static string IncludeNavigationKey = "IncludeNavigationProperties";
        public static string OrganizationUrlKey = "OrganizationUrl";
        public static string AzureTenantKey = "AzureTenant";
        public static string TenantKey = "Tenant";
        public static string DefaultRedirectUrl = "http://localhost:33333";
        /// <summary>
        /// Set once from oauthendpointversion. When YU matches it to "2.0", index 1 templates and
        /// Scope are used; otherwise index 0 and Resource are used.
        /// </summary>
        private string endpointVersion;
        public string TenantHost = null;
        public string Resource = null;
        /// <summary>
        /// Default tenant. LoadSettings may replace it, and the client grant refuses to proceed
        /// while it is still exactly "common".
        /// </summary>
        public string Tenant = "common";
        public string Scope = null;
        /// <summary>
        /// Set only by RunCodeFlow. It switches the authorization template to admin consent and
        /// makes ApplyParams pin GrantType to CODE.
        /// </summary>
        private bool useAdminConsent = false;
        /// <summary>
        /// The templates are rebuilt from the AzureEnvironment parameter, with "GLOBAL" passed to
        /// YG alongside it, before UpdateEndpoints first runs with the default tenant. LoadSettings
        /// runs UpdateEndpoints again once tenant settings are known.
        /// </summary>
        public AzureOAuth(string resource, AuthParameters parameters)
        {
            this.endpointVersion = parameters.oK("oauthendpointversion");
            OAuthVersion = "2.0";
            string environment = StringHelper.YG(parameters.oK("AzureEnvironment"), "GLOBAL");
            AuthorizeUrlTemplates = new string[]
            {
                UrlFormatter.W(environment, "{0}", 1),
                UrlFormatter.W(environment, "{0}", 2),
                "{0}/adfs/oauth2/authorize"
            };
            TokenUrlTemplates = new string[]
            {
                UrlFormatter.Q(environment, "{0}", 1),
                UrlFormatter.Q(environment, "{0}", 2),
                "{0}/adfs/oauth2/token"
            };
            RefreshUrlTemplates = new string[]
            {
                UrlFormatter.Q(environment, "{0}", 1),
                UrlFormatter.Q(environment, "{0}", 2),
                "{0}/adfs/oauth2/token"
            };
            AdminConsentUrlTemplates = new string[]
            {
                UrlFormatter.L(environment, "{0}", 1),
                UrlFormatter.L(environment, "{0}", 2)
            };
            this.UpdateEndpoints();
            AzureOAuth.SetErrorPaths(parameters);
            // Only one of Scope and Resource is filled here: version "2.0" takes scope from the
            // parameters, and any other version takes the resource argument.
            if (StringHelper.YU(this.endpointVersion, "2.0"))
            {
                Scope = parameters.oK("scope");
            }
            else
            {
                Resource = resource;
            }
        }
        /// <summary>
        /// The flag is set before Authorize so that UpdateEndpoints, run again inside LoadSettings,
        /// picks the admin consent template. The GrantType set here can be overwritten by
        /// base.LoadSettings, which is why ApplyParams resets it to CODE while the flag is on.
        /// </summary>
        public void RunCodeFlow(ConnectionContext context, AuthParameters parameters)
        {
            useAdminConsent = true;
            GrantType = "CODE";
            this.Authorize(context, parameters, new AuthUrlCommand());
        }
        /// <summary>
        /// Pairs errormessagepath and errorcodepath with JSON paths for the error description and
        /// error codes. It is static so the constructor can call it without instance state.
        /// </summary>
        public static void SetErrorPaths(AuthParameters parameters)
        {
            parameters.aY("errormessagepath", "/json/error_description");
            parameters.aY("errorcodepath", "/json/error_codes");
        }
        /// <summary>
        /// Tenant precedence is: connection Tenant, then parameters Tenant, then connection
        /// AzureTenant, then parameters AzureTenant; when none passes Ov, the current value stays.
        /// Endpoints are recomputed before base.LoadSettings so that explicit OAuth URL settings
        /// still override them.
        /// </summary>
        protected internal override void LoadSettings(ConnectionContext context, AuthParameters parameters)
        {
            ConnectionProperties connection = (ConnectionProperties)context.oC("connection");
            if (!StringHelper.Ov(connection.CC("AzureADResource")))
            {
                Resource = connection.CC("AzureADResource");
            }
            if (!StringHelper.Ov(connection.CC(TenantKey)))
            {
                Tenant = connection.CC(TenantKey);
            }
            else if (!StringHelper.Ov(parameters.oK(TenantKey)))
            {
                Tenant = parameters.oK(TenantKey);
            }
            else if (!StringHelper.Ov(connection.CC(AzureTenantKey)))
            {
                Tenant = connection.CC(AzureTenantKey);
            }
            else if (!StringHelper.Ov(parameters.oK(AzureTenantKey)))
            {
                Tenant = parameters.oK(AzureTenantKey);
            }
            // A configured ADFS server sets TenantHost, which makes UpdateEndpoints use the index
            // 2 host templates and ignore Tenant.
            if (!StringHelper.Ov(connection.CC(AdfsServerKey)))
            {
                TenantHost = StringHelper.Yf(connection.CC(AdfsServerKey), true);
            }
            if (!StringHelper.Ov(Tenant))
            {
                this.UpdateEndpoints();
            }
            base.LoadSettings(context, parameters);
        }
        /// <summary>
        /// A resource wins over a scope: only without one is a scope added, and never for the
        /// PASSWORD grant. GrantType is taken from the parameters first when nothing set it
        /// earlier, because the PASSWORD test needs it before Authorize's own lookup.
        /// </summary>
        protected internal override void ApplyParams(ConnectionContext context, AuthParameters parameters)
        {
            if (GrantType == null && !StringHelper.Ov(parameters.oK("granttype")))
            {
                GrantType = parameters.oK("granttype");
            }
            if (!StringHelper.Ov(Resource))
            {
                parameters.aI("oauthparam:resource", Resource);
                parameters.aI("param:resource", Resource);
            }
            else if (!StringHelper.Ov(Scope) && !StringHelper.YU(GrantType, "PASSWORD"))
            {
                parameters.aI("oauthparam:scope", Scope);
                parameters.aI("param:scope", Scope);
            }
            base.ApplyParams(context, parameters);
            // Comes after base.ApplyParams, so it follows any authscheme that AddClientParams
            // added.
            parameters.aI("authscheme", "NONE");
            // For a client grant on version "2.0", the Graph default scope goes into both scope
            // keys unless there is no Resource and Scope contains "/.default" (for example, Scope
            // "myapi/.default" is kept). Any client grant whose Tenant is still exactly "common"
            // throws.
            if (GrantType != null && StringHelper.YU(GrantType, "CLIENT"))
            {
                if (StringHelper.YU(this.endpointVersion, "2.0"))
                {
                    bool keepScope = StringHelper.Ov(Resource) && !StringHelper.Ov(Scope) && Scope.Contains("/.default");
                    if (!keepScope)
                    {
                        parameters.aI("oauthparam:scope", "https://graph.microsoft.com/.default");
                        parameters.aI("param:scope", "https://graph.microsoft.com/.default");
                    }
                    parameters.aI("other_options", " ");
                }
                if (Tenant.Equals("common"))
                {
                    throw new ConnectorException("500", "When the client credential grant type, the Tenant must be specified!");
                }
            }
            // A null grant type falls back to CODE, and the admin consent flow always resets it to
            // CODE; Authorize may still replace it from the context or parameters afterwards.
            if (GrantType == null || useAdminConsent)
            {
                GrantType = "CODE";
            }
        }
        /// <summary>
        /// The template index is 0 or 1 from endpointVersion, or 2 when TenantHost is set, and all
        /// three endpoint fields are filled from that index. The admin consent template is used
        /// only in the tenant branch, so the index there never passes its two entries.
        /// </summary>
        private void UpdateEndpoints()
        {
            int index = StringHelper.YU(this.endpointVersion, "2.0") ? 1 : 0;
            if (!StringHelper.Ov(TenantHost))
            {
                index = 2;
                if (!(TenantHost.ToLower().StartsWith("http:") || TenantHost.ToLower().StartsWith("https:")))
                {
                    TenantHost = "https://" + TenantHost;
                }
                AuthorizationUrl = StringHelper.ah(AuthorizeUrlTemplates[index], new string[] { TenantHost });
                AccessTokenUrl = StringHelper.ah(TokenUrlTemplates[index], new string[] { TenantHost });
                RefreshTokenUrl = StringHelper.ah(RefreshUrlTemplates[index], new string[] { TenantHost });
            }
            else
            {
                string authorizeTemplate = useAdminConsent ? AdminConsentUrlTemplates[index] : AuthorizeUrlTemplates[index];
                AuthorizationUrl = StringHelper.ah(authorizeTemplate, new string[] { Tenant });
                AccessTokenUrl = StringHelper.ah(TokenUrlTemplates[index], new string[] { Tenant });
                RefreshTokenUrl = StringHelper.ah(RefreshUrlTemplates[index], new string[] { Tenant });
            }
        }
    }
    /// <summary>
    /// Static helpers chained as AddTokenParams, then AddClientParams, then AddJwtParams. Each adds
    /// to the same parameters, drawing on the parameters themselves, the connection properties and
    /// the caller's defaults.
    /// </summary>
    internal class OAuthParams
    {
        public static string LocalRedirectUrl = "http://localhost:33333";
        /// <summary>
        /// Same as AddTokenParams, with LocalRedirectUrl as the default callback.
        /// </summary>
        public static void AddTokenParamsBasic(ConnectionProperties connection, AuthParameters parameters, string encryptedClientId, string encryptedClientSecret)
        {
            OAuthParams.AddTokenParams(connection, parameters, encryptedClientId, encryptedClientSecret, OAuthParams.LocalRedirectUrl);
        }
        /// <summary>
        /// For both the access token and the refresh token, a value in the parameters is preferred
        /// over the same key on the connection, and it goes under token or refresh_token.
        /// </summary>
        public static void AddTokenParams(ConnectionProperties connection, AuthParameters parameters, string encryptedClientId, string encryptedClientSecret, string defaultCallbackUrl)
        {
            if (!StringHelper.Ov(parameters.oK("OAuthAccessToken")))
            {
                parameters.aI("token", parameters.oK("OAuthAccessToken"));
            }
            else if (!StringHelper.Ov(connection.CC("OAuthAccessToken")))
            {
                parameters.aI("token", connection.CC("OAuthAccessToken"));
            }
            if (!StringHelper.Ov(parameters.oK("OAuthRefreshToken")))
            {
                parameters.aI("refresh_token", parameters.oK("OAuthRefreshToken"));
            }
            else if (!StringHelper.Ov(connection.CC("OAuthRefreshToken")))
            {
                parameters.aI("refresh_token", connection.CC("OAuthRefreshToken"));
            }
            // Passes "2.0" for version after OAuthBase.ApplyParams gave it OAuthVersion.
            parameters.aI("version", "2.0");
            OAuthParams.AddClientParams(connection, parameters, encryptedClientId, encryptedClientSecret, defaultCallbackUrl);
        }
        public static void AddClientParams(ConnectionProperties connection, AuthParameters parameters, string encryptedClientId, string encryptedClientSecret, string defaultCallbackUrl)
        {
            byte[] key = new byte[] { 0, 0, 0, 0, 0, 0, 0 };
            string clientId = "";
            string clientSecret = "";
            // The embedded encrypted pair is deciphered only when an encrypted id is given. Any
            // failure is rethrown as a ConnectorException carrying the text StringHelper.MB gives
            // for the exception.
            if (!StringHelper.Ov(encryptedClientId))
            {
                try
                {
                    clientId = StringHelper.MC(CryptoCipher.Q(StringHelper.MC(key), encryptedClientId));
                    clientSecret = StringHelper.MC(CryptoCipher.Q(StringHelper.MC(key), encryptedClientSecret));
                }
                catch (System.Exception exception)
                {
                    throw new ConnectorException("", StringHelper.MB(exception));
                }
            }
            // A scope on the connection is used only when the parameters carry none, so the
            // caller's scope wins.
            if (StringHelper.Ov(parameters.oK("scope")) && !StringHelper.Ov(connection.CC("scope")))
            {
                parameters.aI("scope", connection.CC("scope"));
            }
            if (!StringHelper.Ov(connection.CC("OAuthLaunchBrowserCmd")))
            {
                parameters.aI("launch_browser_cmd", connection.CC("OAuthLaunchBrowserCmd"));
            }
            // Callback precedence is the parameters' CallbackUrl, then the connection's, then
            // defaultCallbackUrl. The result goes under callback_url, which OAuthBase.ApplyParams
            // reads back.
            if (!StringHelper.Ov(parameters.oK("CallbackUrl")))
            {
                parameters.aI("callback_url", parameters.oK("CallbackUrl"));
            }
            else if (!StringHelper.Ov(connection.CC("CallbackUrl")))
            {
                parameters.aI("callback_url", connection.CC("CallbackUrl"));
            }
            else
            {
                parameters.aI("callback_url", defaultCallbackUrl);
            }
            // Client id and secret configured on the connection pass through separately. Only when
            // both fail Ov are the deciphered embedded values used and IsEvdeFenOAuth given
            // "true"; if just one is configured, this method adds nothing for the other key.
            if (!StringHelper.Ov(connection.CC("oauthclientid")))
            {
                parameters.aI("client_id", connection.CC("oauthclientid"));
            }
            if (!StringHelper.Ov(connection.CC("oauthclientsecret")))
            {
                parameters.aI("client_secret", connection.CC("oauthclientsecret"));
            }
            if (StringHelper.Ov(connection.CC("oauthclientid")) && StringHelper.Ov(connection.CC("oauthclientsecret")))
            {
                parameters.aI("client_id", clientId);
                parameters.aI("client_secret", clientSecret);
                parameters.aI("IsEvdeFenOAuth", "true");
                // With UseEvdeFenCallback, the callback chosen above moves to state and a fixed
                // callback URL takes its place.
                if (StringHelper.Ym(parameters.oK("UseEvdeFenCallback"), false))
                {
                    parameters.aI("state", parameters.oK("callback_url"));
                    parameters.aI("callback_url", "https://oauth.vendor.example/oauth/");
                }
            }
            if (!StringHelper.Ov(connection.CC("")))
            {
                parameters.aI("authscheme", connection.CC(""));
            }
            // JWT options are added last, after the client and callback values.
            OAuthParams.AddJwtParams(connection, parameters);
        }
        /// <summary>
        /// Maps each OAuthJWT connection setting to its jwt key when Ov is false for it. A
        /// certificate setting also makes a later aI call for oauth_use_jwt with "true", after the
        /// one for oauthusejwt.
        /// </summary>
        public static void AddJwtParams(ConnectionProperties connection, AuthParameters parameters)
        {
            if (!StringHelper.Ov(connection.CC("oauthusejwt")))
            {
                parameters.aI("oauth_use_jwt", connection.CC("oauthusejwt"));
            }
            if (!StringHelper.Ov(connection.CC("OAuthJWTIssuer")))
            {
                parameters.aI("jwt_issuer", connection.CC("OAuthJWTIssuer"));
            }
            if (!StringHelper.Ov(connection.CC("OAuthJWTSubject")))
            {
                parameters.aI("jwt_subject", connection.CC("OAuthJWTSubject"));
            }
            if (!StringHelper.Ov(connection.CC("OAuthJWTValidityTime")))
            {
                parameters.aI("jwt_validity_time", connection.CC("OAuthJWTValidityTime"));
            }
            if (!StringHelper.Ov(connection.CC("OAuthJWTCertType")))
            {
                parameters.aI("jwt_cert_store_type", connection.CC("OAuthJWTCertType"));
            }
            if (!StringHelper.Ov(connection.CC("OAuthJWTCert")))
            {
                parameters.aI("jwt_cert_store", connection.CC("OAuthJWTCert"));
                parameters.aI("oauth_use_jwt", "true");
            }
            if (!StringHelper.Ov(connection.CC("OAuthJWTCertPassword")))
            {
                parameters.aI("jwt_cert_store_password", connection.CC("OAuthJWTCertPassword"));
            }
            if (!StringHelper.Ov(connection.CC("OAuthJWTCertSubject")))
            {
                parameters.aI("jwt_cert_subject", connection.CC("OAuthJWTCertSubject"));
            }
        }
    }
    /// <summary>
    /// ExecuteAuth builds an AzureOAuth from the values of authenticator.nl and authenticator.nD,
    /// and it always starts the code flow through RunCodeFlow.
    /// </summary>
    internal class OAuthGrantHandler : IOperation
    {
        public void ExecuteAuth(ConnectionContext context, AuthenticatorBase authenticator)
        {
            AuthParameters parameters = authenticator.nl(context);
            AzureOAuth oauth = new AzureOAuth(authenticator.nD(), parameters);
            ConnectionProperties connection = (ConnectionProperties)context.oC("connection");
            // When the connection's grant type matches CLIENT, the encrypted client values are not
            // assigned, so AddClientParams receives null for them.
            bool clientGrant = !StringHelper.Ov(connection.CC("OAuthGrantType")) && StringHelper.YU(connection.CC("OAuthGrantType"), "CLIENT");
            if (!clientGrant)
            {
                oauth.EncryptedClientId = authenticator.nw();
                oauth.EncryptedClientSecret = authenticator.nM();
            }
            oauth.RunCodeFlow(context, parameters);
        }
        public virtual void Execute(ConnectionContext context)
        {
        }
        public string GetKey()
        {
            return "";
        }
    }
    internal class ManagedIdentityAuth : IOperation
    {
        public void Execute(ConnectionContext context)
        {
            AuthParameters parameters = context.GT();
            StringHelper.vJ(context.GC(), parameters, false);
            // A pool key is supplied only when oj for connectionpoolkey is not above zero.
            if (!(parameters.oj("connectionpoolkey") > 0))
            {
                parameters.aI("connectionpoolkey", "OAuthOputils");
            }
            string resource = parameters.oK("Resource");
            string clientId = parameters.oK("client_id");
            HttpRequest request = new HttpRequest(parameters);
            string msiEndpoint = System.Environment.GetEnvironmentVariable("MSI_ENDPOINT");
            string msiSecret = System.Environment.GetEnvironmentVariable("MSI_SECRET");
            // The MSI_ENDPOINT branch is taken only when both environment variables pass Ov; it
            // uses a Secret header and api-version 2017-09-01. Otherwise the fixed metadata
            // address is used with a Metadata: true header and 2018-02-01. The client id query
            // name also differs between the branches: clientid versus client_id.
            bool useAppService = !StringHelper.Ov(msiEndpoint) && !StringHelper.Ov(msiSecret);
            string url = useAppService ? msiEndpoint : "http://169.254.169.254/metadata/identity/oauth2/token";
            url = url + "?api-version=" + (useAppService ? "2017-09-01" : "2018-02-01");
            // Each optional value is appended only when present. For example, resource R and
            // client C on the metadata branch end the URL with "&resource=R&client_id=C" after the
            // api-version.
            if (!StringHelper.Ov(resource))
            {
                url = url + "&resource=" + resource;
            }
            if (!StringHelper.Ov(clientId))
            {
                url = url + (useAppService ? "&clientid=" : "&client_id=") + clientId;
            }
            request.Je(url);
            request.Pf("application/json");
            request.r("application/json");
            if (useAppService)
            {
                request.Q("Secret", msiSecret);
            }
            else
            {
                request.Q("Metadata", "true");
            }
            HttpRequestMessage message = new HttpRequestMessage(request);
            HttpClientWrapper client = new HttpClientWrapper();
            string response = client.d(message, "GET");
            JsonResponseReader reader = new JsonResponseReader(context);
            reader.i(response, "/json");
            ResultList<AuthParameters> results = reader.B();
            // An empty result list throws a ConnectorException with code "500"; otherwise only the
            // first result is used.
            if (results.VR() == 0)
            {
                throw new ConnectorException("500", "Failed to get Managed Identities OAuth Access Token");
            }
            AuthParameters token = results.uS(0);
            DataConnectionBase connection = (DataConnectionBase)context.oC("CONNECTION");
            connection.xP("_persist_oauthaccesstoken", token.oK("access_token"));
            if (useAppService)
            {
                // Only the MSI_ENDPOINT branch turns expires_on into expires_in seconds: ticks
                // divided by 10000 give milliseconds, and the difference divided by 1000 gives
                // seconds, so an expiry one hour ahead yields 3600. The other branch uses its
                // expires_in value unchanged.
                System.DateTime expiresOn = DateTimeParser.N(token.oK("expires_on"), "MM/dd/yy HH:mm:ss zzzz").Xr();
                long expiresIn = (expiresOn.Ticks / 10000L - System.DateTime.Now.Ticks / 10000L) / 1000L;
                token.aI("expires_in", string.Concat(expiresIn));
            }
            // The same token values go to the connection under _persist_ keys and to the context
            // under OAuthAccessToken and ExpiresIn, before context.Ga is called.
            connection.xP("_persist_oauthexpiresin", token.oK("expires_in"));
            context.TP("OAuthAccessToken", token.oK("access_token"));
            context.TP("ExpiresIn", token.oK("expires_in"));
            context.Ga();
        }
        public string GetKey()
        {
            string result = null;
            return result;
        }
    }
}
