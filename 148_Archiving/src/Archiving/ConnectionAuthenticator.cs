/*
 * Prepares Azure OAuth parameters and hands them either to ManagedIdentityTokenAction or to
 * AzureOAuthClient.PushAuthorizationParams. Authenticate first lets the AuthRequestBuilder build
 * the request source. It then branches on the connection's scheme value: "AzureMSI" only adds the
 * resource, while the other schemes go through tenant checks, prompt, embedded credentials, the
 * SAML_1 assertion, JWT timing values and, optionally, ApplyCertificateAssertion. ResolveResource
 * is a virtual hook over the builder's GetResource. Execute does nothing here;
 * OAuthTokenProvider.SamlRefreshStep overrides it to call Authenticate with a
 * RefreshRequestBuilder.
 */
using System;

namespace Archiving
{
    internal class ConnectionAuthenticator : IRequestHandler
    {
        public void Authenticate(IConnectionContext a, AuthRequestBuilder c)
        {
            // BuildRequest must run before ResolveResource. RefreshRequestBuilder records the
            // context there, and its GetResource depends on it.
            IConfigSource d = c.BuildRequest(a);
            DbConnection2 e = (DbConnection2) a.oo("connection");
            string f = ResolveResource(e, c);
            string g = e.lv("");
            string h;
            string m;
            AzureOAuthClient n;
            string o;

            // The managed-identity branch skips every check and parameter below; only "Resource"
            // is added before the action runs.
            if (StringUtil.Nu(g, "AzureMSI"))
            {
                d.Sl("Resource", f);
                a.lE(new ManagedIdentityTokenAction(), d);
            }
            else
            {
                // The parentheses make the tenant check apply to both service principal schemes.
                // The error uses code 196611 and names the scheme in the message.
                if ((StringUtil.Nu("AzureServicePrincipal", g) || StringUtil.Nu("AzureServicePrincipalCert", g)) && StringUtil.lS(e.lv(AzureOAuthClient.AzureTenantKey)))
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetFormattedMessage("When connecting with {0} Authentication, the {1} must be specified!", g, AzureOAuthClient.AzureTenantKey).SetCategory(ErrorCode.Authentication).SetCode(196611).Build());

                // A "GrantType" written by ApplyPasswordGrant ("saml_1" or "password") takes
                // priority over the connection's OAuthGrantType.
                h = d.pi("GrantType");
                if (StringUtil.lS(h))
                    h = e.lv("OAuthGrantType");
                // The prompt is not sent for REFRESH grants. Otherwise it defaults to
                // "select_account" and is lowercased, so a prompt of "Login" is sent as
                // "param:prompt" = "login".
                if (!StringUtil.Nu(h, "REFRESH"))
                {
                    m = d.pi("prompt");
                    if (StringUtil.lS(m))
                        m = "select_account";
                    d.Sl("param:prompt", m.ToLower());
                }

                if (StringUtil.Nu(h, "CLIENT") && StringUtil.lS(e.lv(AzureOAuthClient.AzureTenantKey)))
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetFormattedMessage("When using CLIENT OAuthGrantType, the {0} must be specified!", AzureOAuthClient.AzureTenantKey).SetCategory(ErrorCode.Authentication).SetCode(196611).Build());
                n = new AzureOAuthClient(f, d);
                // Embedded credentials apply when h fails the lS test or is none of CLIENT, SAML_1
                // and password. For SAML_1 and password, the builder's client id is used only when
                // neither d nor the connection has "oauthclientid". CLIENT grants get neither.
                if (StringUtil.lS(h) || !(StringUtil.Nu(h, "CLIENT") || StringUtil.Nu(h, "SAML_1") || StringUtil.Nu(h, "password")))
                {
                    ((OAuthClientBase) n).EmbeddedClientId = c.GetClientSecret();
                    n.EmbeddedClientSecret = c.GetPassword();
                }
                else
                {
                    if ((StringUtil.Nu(h, "SAML_1") || StringUtil.Nu(h, "password")) && (StringUtil.lS(d.pi("oauthclientid")) && StringUtil.lS(e.lv("oauthclientid"))))
                        d.Sl("oauthclientid", c.GetClientId());
                }
                // The inner NR call on "UseEvdeFenCallback" with false supplies the second
                // argument to the outer call on "iscdataapp".
                n.UseEvdeFenCallback = StringUtil.NR(d.pi("iscdataapp"), StringUtil.NR(d.pi("UseEvdeFenCallback"), false));

                if (StringUtil.Nu(h, "SAML_1"))
                {
                    // User and password are copied from the connection only when the request lacks
                    // them, so the values placed in d by the builder win.
                    if (StringUtil.lS(d.pi("user")) && !StringUtil.lS(e.lv("user")))
                        d.Sl("user", e.lv("user"));
                    if (StringUtil.lS(d.pi("password")) && !StringUtil.lS(e.lv("password")))
                        d.Sl("password", e.lv("password"));
                    // Wxz.D receives d twice plus the connection. A result that fails the lS test
                    // aborts with code 196612; otherwise the ST form of the result is stored as
                    // "verifier".
                    o = Wxz.D(d, d, e);
                    if (StringUtil.lS(o))
                        throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("Failed to get ws-trust assertion.").SetCategory(ErrorCode.Authentication).SetCode(196612).Build());
                    d.Sl("verifier", StringUtil.ST(o));
                }
                // These three values are copied for every non-MSI scheme.
                // ApplyCertificateAssertion reads "OAuthJWTNotBeforeTime" back as the nbf claim in
                // test mode.
                d.Sl("OAuthJWTNotBeforeTime", e.lv("OAuthJWTNotBeforeTime"));
                d.Sl("OAuthJWTIssuedAt", e.lv("OAuthJWTIssuedAt"));
                d.Sl("OAuthJWTExpiration", e.lv("OAuthJWTExpiration"));

                // && binds tighter than ||, so the tenant requirement only qualifies the five-name
                // list. "OAUTHJWT" and "AzureServicePrincipalCert" always get the certificate
                // assertion.
                if (StringUtil.Nu(g, "OAUTHJWT") || StringUtil.Nu(g, "AzureServicePrincipalCert") || StringUtil.NQ(new string[5]
{
"AzureServicePrincipal",
"AzureAd",
"oauth",
"auto",
"AzureADOpenID"
}, g) && !StringUtil.lS(e.lv(AzureOAuthClient.AzureTenantKey)))
                    ApplyCertificateAssertion(e, d);
                // Runs last, so it sees every parameter written above.
                n.PushAuthorizationParams(a, d);
            }
        }

        /// <summary>
        /// Writes the JWT client-assertion fields into c: algorithm RS256, the x5t header from
        /// CreateJwtSignature, nbf/jti/sub claims, issuer, client id and audience. The issuer d is
        /// OAuthJWTIssuer with oauthclientid as the fallback argument. f is raised when
        /// HTTPTestFile or GenerateHTTPTestFile pass the lS check; it replaces the clock-based nbf
        /// and the generated jti with fixed inputs.
        /// </summary>
        private static void ApplyCertificateAssertion(DbConnection2 a, IConfigSource c)
        {
            string d = StringUtil.No(a.lv("OAuthJWTIssuer"), a.lv("oauthclientid"));
            string e = a.lv("");
            bool f = !StringUtil.lS(a.lv("HTTPTestFile")) || !StringUtil.lS(a.lv("GenerateHTTPTestFile"));

            c.Sl("jwt_signature_algorithm", "RS256");
            c.Sl("jwt_extraHeaderParams", "x5t");
            c.Sl("jwt_extraHeaderParamsValue", AuthRequestBuilder.CreateJwtSignature(a));
            string g = f ? c.pi("OAuthJWTNotBeforeTime") : "" + DateTimeValue.w().wd();
            // The index argument pairs each claim name with the value at the same position: 0 for
            // nbf, 1 for jti, 2 for sub.
            c.hR("jwt_extraClaimParams", "nbf", 0);
            c.hR("jwt_extraClaimParamsValue", g, 0);
            string h = f ? "offline-test-guid" : StringUtil.WE();
            c.hR("jwt_extraClaimParams", "jti", 1);
            c.hR("jwt_extraClaimParamsValue", h, 1);

            c.hR("jwt_extraClaimParams", "sub", 2);
            c.hR("jwt_extraClaimParamsValue", d, 2);
            c.Sl("jwt_assertion_name", "client_assertion");
            c.Sl("jwt_cert_subject", StringUtil.No(a.lv("OAuthJWTSubject"), "*"));
            c.Sl("jwt_issuer", d);
            c.Sl("param:client_id", d);
            c.Sl("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
            string m = StringUtil.No(c.pi("GrantType"), a.lv("oauthgranttype"));

            // CLIENT grants and the three listed schemes get client_credentials, and CODE is
            // rejected with 327683. Any other grant leaves "param:grant_type" unset.
            if (StringUtil.Nu(m, "CLIENT") || StringUtil.NQ(new string[3]{"AzureServicePrincipal", "AzureServicePrincipalCert", "OAuthJWT"}, e))
                c.Sl("param:grant_type", "client_credentials");
            else if (StringUtil.Nu(m, "CODE"))
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("Azure AD certificate authentication is not supported for Authorization Code grant type. Set AuthScheme to AzureServicePrincipalCert to use certificate authentication with the Client Credentials grant type.").SetCategory(ErrorCode.Authentication).SetCode(327683).Build());
            }
            string n = a.lv(AzureOAuthClient.AzureTenantKey);

            if (StringUtil.lS(n))
                throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!").SetCategory(ErrorCode.Authentication).SetCode(196611).Build());
            string o = StringUtil.No(a.lv("AzureEnvironment"), "GLOBAL");
            // "2.0" selects endpoint version 2; anything else, including an unset value, selects
            // 1. AzureEndpoints.GetTokenUrl builds the audience from the environment, the tenant
            // and this version.
            int p = StringUtil.Nu(c.pi("OAuthEndpointVersion"), "2.0") ? 2 : 1;
            string r = AzureEndpoints.GetTokenUrl(o, n, p);
            c.Sl("jwt_audience", r);
        }

        /// <summary>
        /// Virtual so that subclasses can supply the resource another way. Here it simply returns
        /// the builder's GetResource.
        /// </summary>
        public virtual string ResolveResource(DbConnection2 a, AuthRequestBuilder c)
        {
            string d = c.GetResource();

            return d;
        }
        public virtual void Execute(IConnectionContext a)
        {
        }
        public string GetDescription()
        {
            string a = "";

            return a;
        }
    }
}
