/*
 * Builds the IConfigSource of Azure OAuth settings that ConnectionAuthenticator and
 * SamlAuthenticatorBase pass to AzureOAuthClient. BuildRequest takes a fresh source from the
 * context and runs StringUtil.Wz with the context's YS source. BuildBaseRequest then adds
 * "AzureEnvironment", runs ConnectionFactory3.b, registers the JSON error paths, and calls
 * ApplyPasswordGrant and ApplyScopes in that order. The four Get* methods return null here and are
 * virtual hooks: RefreshRequestBuilder overrides GetResource, and the authenticators read all
 * four. CreateJwtSignature is static and supplies the x5t header value used by
 * ConnectionAuthenticator.ApplyCertificateAssertion.
 */
using System;
using System.Web;

namespace Archiving
{
    internal class AuthRequestBuilder
    {
        /// <summary>
        /// Subclasses such as RefreshRequestBuilder call this base version first and then add
        /// fields to the returned source, so every key set below is already present when they run.
        /// </summary>
        public virtual IConfigSource BuildRequest(IConnectionContext a)
        {
            IConfigSource c = a.YQ();

            // This runs before BuildBaseRequest. The Sl calls made there therefore come after
            // whatever this call does to c.
            StringUtil.Wz(a.YS(), c, true);
            IConfigSource e = BuildBaseRequest(a, c);

            return e;
        }
        public virtual IConfigSource BuildBaseRequest(IConnectionContext a, IConfigSource c)
        {
            // A plain C# cast: if the object under "connection" is not a DbConnection2, this
            // throws InvalidCastException before anything is written to c.
            DbConnection2 e = (DbConnection2) a.oo("connection");
            // "GLOBAL" is the fallback argument given to No. ApplyCertificateAssertion uses the
            // same fallback when it picks the token endpoint.
            string f = StringUtil.No(e.lv("AzureEnvironment"), "GLOBAL");
            c.Sl("AzureEnvironment", f);
            ConnectionFactory3.b(c, e);
            // Passes the two static one-element arrays set in the static constructor:
            // "/json/error_description" and "/json/error_codes".
            StringUtil.WB(c, errorDescriptionPaths, errorCodePaths);
            // ApplyPasswordGrant may write "GrantType". ConnectionAuthenticator.Authenticate reads
            // that key before falling back to the connection's OAuthGrantType.
            this.ApplyPasswordGrant(a, c);
            ApplyScopes(e, c);

            IConfigSource g = c;
            return g;
        }
        /// <summary>
        /// Returns null in the base builder. ConnectionAuthenticator.ResolveResource and
        /// SamlAuthenticatorBase.ResolveConnectionAssertion pass this value straight to the
        /// AzureOAuthClient constructor.
        /// </summary>
        public virtual string GetResource()
        {
            string a = null;

            return a;
        }
        /// <summary>
        /// Returns null here. Both authenticators assign this value to EmbeddedClientId.
        /// </summary>
        public virtual string GetClientSecret()
        {
            string a = null;

            return a;
        }
        /// <summary>
        /// Returns null here. Both authenticators assign this value to EmbeddedClientSecret.
        /// </summary>
        public virtual string GetPassword()
        {
            string a = null;

            return a;
        }
        /// <summary>
        /// Returns null here. ConnectionAuthenticator uses it as "oauthclientid" only for SAML_1 or
        /// password grants when neither the request nor the connection has that value.
        /// </summary>
        public virtual string GetClientId()
        {
            string a = null;

            return a;
        }
        /// <summary>
        /// Works on two fresh sources from the context. g receives ConnectionFactory3.b output and
        /// the connection's "user", and Wxz.K(g, f, e) then chooses the grant. On the "saml_1"
        /// path, f is copied into c with Wz(…, false). When the outer test fails, "GrantType" is
        /// left untouched.
        /// </summary>
        public void ApplyPasswordGrant(IConnectionContext a, IConfigSource c)
        {
            DbConnection2 e = (DbConnection2) a.oo("connection");

            if (StringUtil.Nu(e.lv(""), "AzurePassword"))
            {
                IConfigSource f = a.YQ();
                IConfigSource g = a.YQ();
                ConnectionFactory3.b(g, e);
                g.Sl("user", e.lv("user"));
                if (Wxz.K(g, f, e))
                {
                    c.Sl("GrantType", "saml_1");
                    StringUtil.Wz(f, c, false);
                }
                else
                    c.Sl("GrantType", "password");
            }
        }
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so UseOIDCProtocol only qualifies the "AzureAD"
        /// comparison; "AzureADOpenID" enters the block on its own.
        /// </summary>
        public void ApplyScopes(DbConnection2 a, IConfigSource c)
        {
            string e = StringUtil.No(c.pi(""), a.lv(""));
            bool f = StringUtil.NG(c.pi("UseOIDCProtocol"), false);
            string g;

            if (StringUtil.Nu(e, "AzureADOpenID") || StringUtil.Nu(e, "AzureAD") && f)
            {
                // The tenant check runs before any scope is written, so a failure with code 196611
                // leaves "scope" and "oauthendpointversion" unset.
                if (StringUtil.lS(a.lv(AzureOAuthClient.AzureTenantKey)))
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("When connecting using the AzureAD OpenID Authentication, the AzureTenant must be specified!").SetCategory(ErrorCode.Authentication).SetCode(196611).Build());
                // Scope precedence: a "scope" already in c, then the connection's "scope", then
                // "openid offline_access".
                if (!StringUtil.lS(c.pi("scope")))
                    g = c.pi("scope");
                else if (!StringUtil.lS(a.lv("scope")))
                    g = a.lv("scope");
                else
                    g = "openid offline_access";
                c.Sl("scope", g);
                // ApplyCertificateAssertion later compares c.pi("OAuthEndpointVersion") with "2.0"
                // to choose endpoint version 2 or 1.
                c.Sl("oauthendpointversion", "2.0");
            }
        }
        /// <summary>
        /// Loads the configured certificate into a CryptoClient and turns GetKeyOrganization's
        /// result, through Bh, Sd and SR, into the string used as the "x5t" JWT header value.
        /// </summary>
        public static string CreateJwtSignature(DbConnection2 a)
        {
            int c = StringUtil.BY(a.lv("OAuthJWTCertType"));
            string e = a.lv("");
            string f = a.lv("OAuthJWTCertPassword");
            // "*" is the subject fallback; ApplyCertificateAssertion uses the same fallback for
            // "jwt_cert_subject".
            string g = StringUtil.No(a.lv("OAuthJWTSubject"), "*");
            string h;
            CryptoClient j;
            string n, o;

            if (StringUtil.lS(e))
            {
                // Two error texts share this branch: code 196610 names the
                // AzureServicePrincipalCert scheme, and code 196611 covers every other scheme.
                if (StringUtil.Nu(a.lv(""), "AzureServicePrincipalCert"))
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("The OAuthJWTCert connection property is required to connect with the AzureServicePrincipalCert auth scheme.").SetCategory(ErrorCode.Authentication).SetCode(196610).Build());
                else
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage("To connect with Azure AD Certificate Authentication, JWT connection properties are required.").SetCategory(ErrorCode.Authentication).SetCode(196611).Build());
            }

            h = null;
            // CryptoClient is built with null settings and a new plain object. The calls below
            // must run in this order: hash algorithm, then LoadPackage, then GetKeyOrganization.
            j = new CryptoClient((CryptoSettings) null, new Object());
            j.SetHashAlgorithm(2);
            j.LoadPackage(c, e, f, g);
            h = j.GetKeyOrganization();
            // The three conversions are applied innermost first: Bh, then Sd, then SR.
            n = StringUtil.SR(StringUtil.Sd(StringUtil.Bh(h)));
            o = n;

            return o;
        }

    /// <summary>
    /// Filled once by the static constructor on the next line and shared by every BuildBaseRequest
    /// call.
    /// </summary>
    private static string[] errorDescriptionPaths;
    private static string[] errorCodePaths; static AuthRequestBuilder(){errorDescriptionPaths = new string[1]{
"/json/error_description"};
errorCodePaths = new string[1]{
"/json/error_codes"};}
    }
}
