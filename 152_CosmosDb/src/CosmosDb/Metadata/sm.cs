/*
 * Configures Azure authentication for a request. ConfigureAzureAuth builds properties from the
 * given authenticator, reads ConnectionSettings from the context under "connection", and takes the
 * resource from the overridable GetAuthSettingsName. It then branches on the auth scheme setting.
 * "AzureMSI" passes a ManagedIdentityAuthStep to context.Xa. AzureServicePrincipal throws when cI
 * holds for the tenant setting. Every other case goes through OAuth setup that ends in
 * AuthenticateWithAuthMode. ApplyJwtAssertion adds certificate-assertion parameters for JWT-based
 * schemes. AzureAuthHandler's own Execute does nothing, and AzureServicePrincipalAuthHandler
 * supplies an AccountEndpointAuthenticator.
 */
namespace CosmosDb.Metadata
{
    internal class AzureAuthHandler : IAuthStep
    {
        public virtual void Execute(RequestContext context)
        {
        }

        public string GetLabel()
        {
            string result = "";
            return result;
        }

        public virtual string GetAuthSettingsName(ConnectionSettings settings, AzureAuthenticationBase authentication)
        {
            string endpoint = authentication.GetAccountEndpoint();
            return endpoint;
        }

        public void ConfigureAzureAuth(RequestContext context, AzureAuthenticationBase authentication)
        {
            ConnectionProperties properties = authentication.BuildConnectionProperties(context);
            ConnectionSettings settings = (ConnectionSettings)context.rN("connection");
            string resource = GetAuthSettingsName(settings, authentication);
            string authScheme = settings.dv("");

            if (ConnectionStringUtil.jA("AzureMSI", authScheme))
            {
                // Managed identity gets only the resource; none of the prompt, grant or JWT
                // properties below are set.
                properties.UN("Resource", resource);
                context.Xa(new ManagedIdentityAuthStep(), properties);
            }
            else if (ConnectionStringUtil.jA("AzureServicePrincipal", authScheme) && ConnectionStringUtil.cI(settings.dv(AzureAdOAuthSettings.AzureTenantKey)))
            {
                throw new ConnectorException("500", "When connecting with AzureServicePrincipal Authentication, the " + AzureAdOAuthSettings.AzureTenantKey + " must be specified!");
            }
            else
            {
                // A GrantType property takes precedence; when cI holds for it, the OAuthGrantType
                // setting is used instead.
                string grantType = properties.rw("GrantType");
                string prompt = properties.rw("prompt");

                if (ConnectionStringUtil.cI(prompt))
                {
                    prompt = "select_account";
                }
                properties.UN("param:prompt", prompt.ToLower());

                if (ConnectionStringUtil.cI(grantType))
                {
                    grantType = settings.dv("OAuthGrantType");
                }

                // CLIENT grants require the tenant setting, and this is checked before any OAuth
                // object is created.
                if (ConnectionStringUtil.jA(grantType, "CLIENT") && ConnectionStringUtil.cI(settings.dv(AzureAdOAuthSettings.AzureTenantKey)))
                {
                    throw new ConnectorException("", "When using CLIENT OAuthGrantType, the " + AzureAdOAuthSettings.AzureTenantKey + " must be specified!");
                }

                AzureAdOAuthSettings oauth = new AzureAdOAuthSettings(resource, properties);

                // Client and tenant ids are assigned unless the grant type fails cI and is CLIENT,
                // SAML_1 or password. For SAML_1 and password with no client id in either the
                // properties or the settings, oauthclientid is set from the resource URI instead.
                if (!(!ConnectionStringUtil.cI(grantType) && (ConnectionStringUtil.jA(grantType, "CLIENT") || ConnectionStringUtil.jA(grantType, "SAML_1") || ConnectionStringUtil.jA(grantType, "password"))))
                {
                    oauth.SecretKeyName = authentication.GetClientId();
                    oauth.TokenKeyName = authentication.GetTenantId();
                }
                else if ((ConnectionStringUtil.jA(grantType, "SAML_1") || ConnectionStringUtil.jA(grantType, "password")) && ConnectionStringUtil.cI(properties.rw("oauthclientid")) && ConnectionStringUtil.cI(settings.dv("oauthclientid")))
                {
                    properties.UN("oauthclientid", authentication.GetResourceUri());
                }

                oauth.UseEvdeFenCallback = ConnectionStringUtil.jx(properties.rw("iscdataapp"), ConnectionStringUtil.jx(properties.rw("UseEvdeFenCallback"), false));
                if (ConnectionStringUtil.jA(grantType, "SAML_1"))
                {
                    // SAML_1 copies user and password from the settings only where the properties
                    // lack them. It then needs an assertion from SamlTokenClient.x for which cI
                    // does not hold, stored through FB as "verifier"; otherwise "WSTrustAuth" is
                    // thrown.
                    if (ConnectionStringUtil.cI(properties.rw("user")) && !ConnectionStringUtil.cI(settings.dv("user")))
                    {
                        properties.UN("user", settings.dv("user"));
                    }

                    if (ConnectionStringUtil.cI(properties.rw("password")) && !ConnectionStringUtil.cI(settings.dv("password")))
                    {
                        properties.UN("password", settings.dv("password"));
                    }

                    string assertion = SamlTokenClient.x(properties, properties, settings);
                    if (ConnectionStringUtil.cI(assertion))
                    {
                        throw new ConnectorException("WSTrustAuth", "Failed to get ws-trust assertion.");
                    }
                    properties.UN("verifier", ConnectionStringUtil.FB(assertion));
                }

                // The JWT assertion is applied for the OAUTHJWT scheme, or for one of the five
                // listed schemes when the second settings check also holds. It runs after the SAML
                // step and before authentication.
                if (ConnectionStringUtil.jA(authScheme, "OAUTHJWT") || (ConnectionStringUtil.jD(new string[] {
                "AzureServicePrincipal",
                "AzureAd",
                "oauth",
                "auto",
                "AzureADOpenID"
            }, authScheme) &&
            !ConnectionStringUtil.cI(settings.dv(""))))
                {
                    ApplyJwtAssertion(settings, properties);
                }

                oauth.AuthenticateWithAuthMode(context, properties);
            }
        }

        /// <summary>
        /// Sets RS256 signing with an x5t header value from CreateJwtAssertion, plus three extra
        /// claims stored by index through GX: nbf (0) with DateParser.c().lk(), jti (1) from
        /// ConnectionStringUtil.s(), and sub (2) with the issuer. The issuer, produced by ji from
        /// OAuthJWTIssuer and oauthclientid, also becomes jwt_issuer and client_id. CLIENT grants,
        /// or the AzureServicePrincipal and OAuthJWT schemes, use client_credentials. Code grants
        /// require CallbackUrl and send it as redirect_uri. The tenant setting is required in every
        /// case and fixes the audience to the Azure AD token endpoint of that tenant.
        /// </summary>
        private static void ApplyJwtAssertion(ConnectionSettings settings, ConnectionProperties properties)
        {
            string issuer = ConnectionStringUtil.ji(settings.dv("OAuthJWTIssuer"), settings.dv("oauthclientid"));
            string authScheme = settings.dv("");
            properties.UN("jwt_signature_algorithm", "RS256");
            properties.UN("jwt_extraHeaderParams", "x5t");
            properties.UN("jwt_extraHeaderParamsValue", AzureAuthenticationBase.CreateJwtAssertion(settings));
            properties.GX("jwt_extraClaimParams", "nbf", 0);
            properties.GX("jwt_extraClaimParamsValue", DateParser.c().lk() + "", 0);
            properties.GX("jwt_extraClaimParams", "jti", 1);
            properties.GX("jwt_extraClaimParamsValue", ConnectionStringUtil.s(), 1);
            properties.GX("jwt_extraClaimParams", "sub", 2);
            properties.GX("jwt_extraClaimParamsValue", issuer, 2);
            properties.UN("jwt_assertion_name", "client_assertion");
            properties.UN("jwt_cert_subject", ConnectionStringUtil.ji(settings.dv("OAuthJWTSubject"), "*"));
            properties.UN("jwt_issuer", issuer);
            properties.UN("param:client_id", issuer);
            properties.UN("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
            string grantType = ConnectionStringUtil.ji(properties.rw("GrantType"), settings.dv("oauthgranttype"));
            if (ConnectionStringUtil.jA(grantType, "CLIENT") || ConnectionStringUtil.jD(new string[] {
                "AzureServicePrincipal",
                "OAuthJWT"
            }, authScheme))
            {
                properties.UN("param:grant_type", "client_credentials");
            }
            else if (ConnectionStringUtil.jA(grantType, "code"))
            {
                string callbackUrl = settings.dv("CallbackUrl");
                if (ConnectionStringUtil.cI(callbackUrl))
                {
                    throw new ConnectorException("300", "When connecting with Azure AD Certificate Authentication and CODE grant type, the Callback Url must be specified!");
                }
                properties.UN("param:redirect_uri", settings.dv("CallbackUrl"));
                properties.UN("param:grant_type", "authorization_code ");
            }
            string tenant = settings.dv(AzureAdOAuthSettings.AzureTenantKey);
            if (ConnectionStringUtil.cI(tenant))
            {
                throw new ConnectorException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
            }
            properties.UN("jwt_audience", "https://login.microsoftonline.com/" + tenant + "/oauth2/token");
        }
    }

    /// <summary>
    /// Executing this step runs ConfigureAzureAuth with a new AccountEndpointAuthenticator;
    /// OperationRouter dispatches GetOAuthAccessToken to it.
    /// </summary>
    internal class AzureServicePrincipalAuthHandler : AzureAuthHandler
    {
        public override void Execute(RequestContext context)
        {
            ConfigureAzureAuth(context, new AccountEndpointAuthenticator());
        }
    }
}
