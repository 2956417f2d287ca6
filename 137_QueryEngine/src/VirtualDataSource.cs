/*
 * Builds OAuth token requests for Azure AD style sign-in by merging a connection's options into a
 * document node of parameters and then passing that node, with an operation object, to the
 * editor's br. A request builder (AuthRequestBuilder or SamlRequestBuilder) prepares the node.
 * ConnectionAuthenticator or OAuthConnectHandler then adds the grant type, prompt, credential and
 * JWT entries. Finally an AzureAdOAuth instance settles the tenant, the endpoint URLs and the
 * grant parameters through OAuthRequestBase, always in the order LoadConnectionSettings,
 * ApplyGrantParams, validation, dispatch. SamlTokenFetcher runs this flow with the SAML builder,
 * passing itself as the IItemAdder, and wraps the returned assertion in a SAML 2.0 Response.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Security;
using System.Web;

namespace QueryEngine
{
    /// <summary>
    /// Runs the SAML token request through the editor and keeps the three values that its AddItem
    /// callback receives. The access token it keeps is not the raw value: it is replaced by a full
    /// samlp:Response built around the returned assertion.
    /// </summary>
    class SamlTokenFetcher : AuthenticatorBase, IItemAdder
    {
        /// <summary>
        /// Holds the output of BuildSamlResponse for the node's oauthaccesstoken value, not the
        /// value itself. It stays null until AddItem has run.
        /// </summary>
        private string accessToken;
        private string refreshToken;
        private string expiresIn;
        /// <summary>
        /// When null, GetSamlResponse passes editor.Na() to sJ in its place.
        /// </summary>
        private IDocumentNode config;
        /// <summary>
        /// Set by GetSamlResponse before sJ runs. BuildSamlResponse reads its HTTPTestFile option,
        /// so AddItem depends on this field being assigned first.
        /// </summary>
        private IResultSource connection;

        /// <summary>
        /// Stores the connection first, then hands a SamlRequestAction, the config node and this
        /// object (as IItemAdder) to sJ. After sJ it returns whatever AddItem left in accessToken,
        /// which is null if AddItem was never called.
        /// </summary>
        public string GetSamlResponse(IDocumentEditor editor)
        {
            // This must come before sJ. If AddItem runs during sJ, BuildSamlResponse dereferences
            // this.connection, and a null connection would throw there.
            this.connection = (IResultSource)editor.Gi("connection");
            editor.sJ(new SamlRequestAction(), this.config ?? editor.Na(), (IItemAdder)this);
            string @string = this.accessToken;
            return @string;
        }

        public void AddItem(IDocumentNode node)
        {
            // The assertion passes through BuildSamlResponse before it is stored, so later readers
            // such as OAuthTokenHandler get the wrapped Response. The refresh token and expiry are
            // stored exactly as the node returns them.
            this.accessToken = this.BuildSamlResponse(node.Gq("oauthaccesstoken"));
            this.refreshToken = node.Gq("oauthrefreshtoken");
            this.expiresIn = node.Gq("expiresin");
        }

        public string GetRefreshToken()
        {
            string result = this.refreshToken;
            return result;
        }

        public string GetExpiresIn()
        {
            string result = this.expiresIn;
            return result;
        }

        /// <summary>
        /// Loads the assertion (after jF) into a SamlDocument and reads three values from it: the
        /// Issuer text after selecting /Assertion/Issuer, Recipient from SubjectConfirmationData,
        /// and IssueInstant from the Assertion root. These become the Response's Issuer,
        /// Destination and IssueInstant. The assertion text itself is embedded after the Status
        /// element, and the whole string is returned through wQ.
        /// </summary>
        private string BuildSamlResponse(string assertion)
        {
            string xmlstring = StringUtil.jF(assertion);
            SamlDocument vaxmldoc = new SamlDocument();
            vaxmldoc.W(true);
            vaxmldoc.Wh(xmlstring);
            vaxmldoc.p("/Assertion/Issuer");
            string issuer = vaxmldoc.tD();
            vaxmldoc.p("/Assertion/Subject/SubjectConfirmation/SubjectConfirmationData");
            // GetAttribute returns an empty string when the attribute is absent, so the Response
            // is still built, with Destination="" in that case.
            string recipient = GetAttribute(vaxmldoc, "Recipient");
            vaxmldoc.p("/Assertion");
            string instant = GetAttribute(vaxmldoc, "IssueInstant");
            // A test run is any connection for which wF reports false on HTTPTestFile. It makes
            // the Response ID the fixed text "_guid" instead of "_" plus StringUtil.B(), so the
            // output is repeatable between runs.
            bool isTestRun = !StringUtil.wF(this.connection.GetOptionString("HTTPTestFile"));
            string guid = isTestRun ? "guid" : StringUtil.B();
            string xml;
            string result;
            // The order of the pieces fixes the document shape: the Response attributes come
            // first, then Issuer, then a Success status, then the original assertion, and the
            // closing tag last. None of the inserted values pass through any step between reading
            // and concatenation.
            xml = string.Concat(new string[]
            {
                "<samlp:Response ID=\"_",
                guid,
                "\" Version=\"2.0\" IssueInstant=\"",
                instant,
                "\" Destination=\"",
                recipient,
                "\" xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\"><Issuer xmlns=\"urn:oasis:names:tc:SAML:2.0:assertion\">",
                issuer,
                "</Issuer><samlp:Status><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\"/></samlp:Status>",
                xmlstring,
                "</samlp:Response>"
            });
            result = StringUtil.wQ(xml);
            return result;
        }

        /// <summary>
        /// Walks the current node's attributes by index from 0 while the index stays below tl(). It
        /// compares name with g(num) through Ay and returns B(num) for the first match. Later
        /// duplicates are never reached, and an empty string is returned when nothing matches.
        /// </summary>
        private static string GetAttribute(SamlDocument document, string name)
        {
            int num = 0;
            while (num < document.tl())
            {
                bool flag = StringUtil.Ay(name, document.g(num));
                if (flag)
                {
                    return document.B(num);
                }
                num++;
            }
            string result = "";
            return result;
        }

        /// <summary>
        /// Links the SAML fetch to the generic authenticator: running this report sends the flow
        /// through Authenticate with a SamlRequestBuilder, so the request node carries the saml2
        /// requested_token_type.
        /// </summary>
        private sealed class SamlRequestAction : ConnectionAuthenticator
        {
            public override void WriteReport(IDocumentEditor editor)
            {
                this.Authenticate(editor, new SamlRequestBuilder());
            }
        }
    }
    /// <summary>
    /// Turns a builder's parameter node into a token request. The AuthScheme option and the grant
    /// type decide which extra entries are added before AzureAdOAuth.RequestToken dispatches the
    /// node. Subclasses take part by overriding WriteReport or GetResource.
    /// </summary>
    class ConnectionAuthenticator : IReportWriter
    {
        /// <summary>
        /// BuildParams is called before GetResource, and that order matters for SamlRequestBuilder,
        /// which keeps the editor only during BuildParams. Every validation throws a CdcException
        /// with the message shown, some of them after the node has already been partly filled.
        /// </summary>
        public void Authenticate(IDocumentEditor editor, AuthRequestBuilder builder)
        {
            IDocumentNode mn = builder.BuildParams(editor);
            IResultSource connection = (IResultSource)editor.Gi("connection");
            string resource = this.GetResource(connection, builder);
            string text = connection.GetOptionString("AuthScheme");
            // Managed identity skips everything below: only Resource is added and the node goes to
            // a ManagedIdentityAuthorizer. No prompt, grant type, credentials or JWT entries are
            // written on this path.
            if (StringUtil.Ay(text, "AzureMSI"))
            {
                mn.DK("Resource", resource);
                editor.br(new ManagedIdentityAuthorizer(), mn);
                return;
            }
            // The service-principal tenant check happens before the node gets a prompt or grant
            // type, so a request with no AzureTenant fails here with code "500".
            if (StringUtil.Ay("AzureServicePrincipal", text) && StringUtil.wF(connection.GetOptionString(AzureAdOAuth.AzureTenantKey)))
            {
                throw new CdcException("500", "When connecting with AzureServicePrincipal Authentication, the " + AzureAdOAuth.AzureTenantKey + " must be specified!");
            }
            // The node's GrantType wins. This can be the value written by
            // AuthRequestBuilder.AddWsTrustGrant, for example "saml_1" or "password". The
            // OAuthGrantType option is consulted only when wF holds for the node value.
            string text2 = mn.Gq("GrantType");
            string text3 = mn.Gq("prompt");
            bool flag = StringUtil.wF(text3);
            if (flag)
            {
                // The default prompt is select_account, and whichever prompt is used is
                // lowercased, so a node value "Login" is sent as param:prompt "login". The plain
                // prompt key is left as it was.
                text3 = "select_account";
            }
            mn.DK("param:prompt", text3.ToLower());
            flag = StringUtil.wF(text2);
            if (flag)
            {
                text2 = connection.GetOptionString("OAuthGrantType");
            }
            // This uses the grant type after the option fallback, so CLIENT coming from either the
            // node or OAuthGrantType requires an AzureTenant.
            flag = (StringUtil.Ay(text2, "CLIENT") && StringUtil.wF(connection.GetOptionString(AzureAdOAuth.AzureTenantKey)));
            if (flag)
            {
                throw new CdcException("", "When using CLIENT OAuthGrantType, the " + AzureAdOAuth.AzureTenantKey + " must be specified!");
            }
            AzureAdOAuth oauth = new AzureAdOAuth(resource, mn);
            // Grant types other than CLIENT, SAML_1 and password, including a missing one, take
            // username and password from the builder. The base builder returns null for both. For
            // SAML_1 and password, the builder's client id is written only when wF holds for both
            // the node's and the connection's oauthclientid.
            flag = (!StringUtil.wF(text2) && (StringUtil.Ay(text2, "CLIENT") || StringUtil.Ay(text2, "SAML_1") || StringUtil.Ay(text2, "password")));
            if (!flag)
            {
                oauth.Username = builder.GetUsername();
                oauth.Password = builder.GetPassword();
            }
            else
            {
                flag = ((StringUtil.Ay(text2, "SAML_1") || StringUtil.Ay(text2, "password")) && StringUtil.wF(mn.Gq("oauthclientid")) && StringUtil.wF(connection.GetOptionString("oauthclientid")));
                if (flag)
                {
                    mn.DK("oauthclientid", builder.GetClientId());
                }
            }
            // This is the same expression OAuthConnectHandler.Connect uses, so both paths set this
            // flag from iscdataapp and UseEvdeFenCallback in the same way.
            oauth.UseEvdeFenCallback = StringUtil.Ax(mn.Gq("iscdataapp"), StringUtil.Ax(mn.Gq("UseEvdeFenCallback"), false));
            // For SAML_1, user and password are copied from the connection only when the node
            // lacks them and the connection has them, in wF terms. The node is then passed to
            // WsTrustClient.sN. An empty result throws WSTrustAuth, and a non-empty one is stored
            // as verifier through wQ.
            flag = StringUtil.Ay(text2, "SAML_1");
            if (flag)
            {
                flag = (!StringUtil.wF(mn.Gq("user")) || StringUtil.wF(connection.GetOptionString("user")));
                if (!flag)
                {
                    mn.DK("user", connection.GetOptionString("user"));
                }
                flag = (!StringUtil.wF(mn.Gq("password")) || StringUtil.wF(connection.GetOptionString("password")));
                if (!flag)
                {
                    mn.DK("password", connection.GetOptionString("password"));
                }
                string text4 = WsTrustClient.sN(mn, mn, connection);
                flag = StringUtil.wF(text4);
                if (flag)
                {
                    throw new CdcException("WSTrustAuth", "Failed to get ws-trust assertion.");
                }
                mn.DK("verifier", StringUtil.wQ(text4));
            }
            // JWT entries are added in two cases. The first is AuthScheme OAUTHJWT. The second is
            // when AH(array, AuthScheme) holds for the five listed schemes and wF reports false
            // for the option read in that expression. Every other combination leaves flag2 true
            // and skips AddJwtParameters.
            flag = !StringUtil.Ay(text, "OAUTHJWT");
            bool flag2;
            if (flag)
            {
                string[] array = new string[5];
                array[0] = "AzureServicePrincipal";
                array[1] = "AzureAd";
                array[2] = "oauth";
                array[3] = "auto";
                array[4] = "AzureADOpenID";
                flag2 = (!StringUtil.AH(array, text) || StringUtil.wF(connection.GetOptionString("")));
            }
            else
            {
                flag2 = false;
            }
            flag = flag2;
            if (!flag)
            {
                AddJwtParameters(connection, mn);
            }
            // RequestToken runs LoadConnectionSettings and ApplyGrantParams on this same node, so
            // anything written above can still be changed there before dispatch.
            oauth.RequestToken(editor, mn);
        }

        /// <summary>
        /// Writes the client-assertion JWT settings onto the node. The value text serves as the sub
        /// claim, jwt_issuer and param:client_id. The extra claims are paired by index: nbf at 0,
        /// jti at 1 and sub at 2 each have a matching jwt_extraClaimParamsValue. The tenant is
        /// required on every path and becomes part of jwt_audience.
        /// </summary>
        private static void AddJwtParameters(IResultSource connection, IDocumentNode h2)
        {
            string text = StringUtil.AS(connection.GetOptionString("OAuthJWTIssuer"), connection.GetOptionString("oauthclientid"));
            string text2 = connection.GetOptionString("");
            h2.DK("jwt_signature_algorithm", "RS256");
            h2.DK("jwt_extraHeaderParams", "x5t");
            // The x5t header value is whatever BuildJwtAssertion returns. That method throws
            // before anything is written here if the certificate option fails its wF check.
            h2.DK("jwt_extraHeaderParamsValue", AuthRequestBuilder.BuildJwtAssertion(connection));
            h2.sm("jwt_extraClaimParams", "nbf", 0);
            h2.sm("jwt_extraClaimParamsValue", string.Concat(TimeValueBox.M().Jx()), 0);
            h2.sm("jwt_extraClaimParams", "jti", 1);
            h2.sm("jwt_extraClaimParamsValue", StringUtil.B(), 1);
            h2.sm("jwt_extraClaimParams", "sub", 2);
            h2.sm("jwt_extraClaimParamsValue", text, 2);
            h2.DK("jwt_assertion_name", "client_assertion");
            h2.DK("jwt_cert_subject", StringUtil.AS(connection.GetOptionString("OAuthJWTSubject"), "*"));
            h2.DK("jwt_issuer", text);
            h2.DK("param:client_id", text);
            h2.DK("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
            string text3 = StringUtil.AS(h2.Gq("GrantType"), connection.GetOptionString("oauthgranttype"));
            bool flag;
            string text4;
            bool flag2;
            // flag2 comes out false in two cases: the grant type is CLIENT, or AH(array, text2)
            // holds. Either case sends client_credentials. Otherwise only the grant type "code"
            // adds entries, and any other grant type leaves param:grant_type unset by this method.
            if (!StringUtil.Ay(text3, "CLIENT"))
            {
                string[] array = new string[2];
                array[0] = "AzureServicePrincipal";
                array[1] = "OAuthJWT";
                flag2 = !StringUtil.AH(array, text2);
            }
            else
            {
                flag2 = false;
            }
            flag = flag2;
            if (!flag)
            {
                h2.DK("param:grant_type", "client_credentials");
            }
            else
            {
                flag = !StringUtil.Ay(text3, "code");
                if (!flag)
                {
                    // The code grant needs CallbackUrl as param:redirect_uri. When it is missing,
                    // the exception fires after the JWT entries above are already on the node.
                    text4 = connection.GetOptionString("CallbackUrl");
                    flag = !StringUtil.wF(text4);
                    if (!flag)
                    {
                        throw new CdcException("300", "When connecting with Azure AD Certificate Authentication and CODE grant type, the Callback Url must be specified!");
                    }
                    h2.DK("param:redirect_uri", connection.GetOptionString("CallbackUrl"));
                    h2.DK("param:grant_type", "authorization_code ");
                }
            }
            // Checked last, so a missing AzureTenant still throws even after the grant-type
            // entries have been written.
            text4 = connection.GetOptionString(AzureAdOAuth.AzureTenantKey);
            flag = !StringUtil.wF(text4);
            if (!flag)
            {
                throw new CdcException("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
            }
            h2.DK("jwt_audience", "https://login.microsoftonline.com/" + text4 + "/oauth2/token");
        }

        /// <summary>
        /// Hook for subclasses to change the resource. The base version takes the builder's
        /// GetResourceName, which is null for the base AuthRequestBuilder.
        /// </summary>
        public virtual string GetResource(IResultSource connection, AuthRequestBuilder builder)
        {
            string result = builder.GetResourceName();
            return result;
        }

        /// <summary>
        /// The base does nothing. SamlRequestAction overrides this to start Authenticate with its
        /// own builder.
        /// </summary>
        public virtual void WriteReport(IDocumentEditor editor)
        {
        }

        public string GetReport()
        {
            string result = "";
            return result;
        }
    }
    /// <summary>
    /// Base builder for the parameter node. Its getters for resource, username, password and client
    /// id all return null, and subclasses override the ones their flow needs.
    /// </summary>
    class AuthRequestBuilder
    {
        private static string[] ErrorMessagePaths;
        private static string[] ErrorCodePaths;

        /// <summary>
        /// Starts from a node created by the editor's Ny, applies Tj with the editor's Na() node,
        /// and then fills in connection-derived entries through BuildBaseParams.
        /// </summary>
        public virtual IDocumentNode BuildParams(IDocumentEditor editor)
        {
            IDocumentNode mn = editor.Ny();
            StringUtil.Tj(editor.Na(), mn, true);
            IDocumentNode result = this.BuildBaseParams(editor, mn);
            return result;
        }

        /// <summary>
        /// AzureEnvironment is written as AS of the option and GLOBAL. The AzureAdOAuth constructor
        /// later applies AS with GLOBAL to this node value to pick its URL set. The WS-Trust step
        /// runs before the OpenID step, and the GrantType it may write is read first by
        /// ConnectionAuthenticator.Authenticate.
        /// </summary>
        public virtual IDocumentNode BuildBaseParams(IDocumentEditor editor, IDocumentNode vxconfig)
        {
            IResultSource connection = (IResultSource)editor.Gi("connection");
            string azureEnvironment = StringUtil.AS(connection.GetOptionString("AzureEnvironment"), "GLOBAL");
            vxconfig.DK("AzureEnvironment", azureEnvironment);
            DbUtilities.AddConnectionOptions(vxconfig, connection);
            // Uses the one-element path arrays set by the static constructor.
            // AzureAdOAuth.SetErrorPaths later passes the same two paths to Dc.
            StringUtil.TV(vxconfig, ErrorMessagePaths, ErrorCodePaths);
            this.AddWsTrustGrant(editor, vxconfig);
            this.AddOpenIdScope(connection, vxconfig);
            IDocumentNode result = vxconfig;
            return result;
        }

        public virtual string GetResourceName()
        {
            string result = null;
            return result;
        }

        public virtual string GetUsername()
        {
            string result = null;
            return result;
        }

        public virtual string GetPassword()
        {
            string result = null;
            return result;
        }

        public virtual string GetClientId()
        {
            string result = null;
            return result;
        }

        /// <summary>
        /// Acts only when Ay matches AzurePassword against the option read here. It fills a scratch
        /// node with the connection options and user and passes it to WsTrustClient.sP along with a
        /// second fresh node. A true result gives GrantType "saml_1" and applies Tj from the second
        /// node into c. A false result gives GrantType "password". Any other scheme leaves c
        /// untouched.
        /// </summary>
        public void AddWsTrustGrant(IDocumentEditor editor, IDocumentNode c)
        {
            IResultSource connection = (IResultSource)editor.Gi("connection");
            bool flag2 = StringUtil.Ay("AzurePassword", connection.GetOptionString(""));
            if (flag2)
            {
                IDocumentNode mn = editor.Ny();
                IDocumentNode mn2 = editor.Ny();
                DbUtilities.AddConnectionOptions(mn2, connection);
                mn2.DK("user", connection.GetOptionString("user"));
                flag2 = WsTrustClient.sP(mn2, mn, connection);
                if (flag2)
                {
                    c.DK("GrantType", "saml_1");
                    StringUtil.Tj(mn, c, false);
                    return;
                }
                c.DK("GrantType", "password");
            }
        }

        /// <summary>
        /// Acts only for AzureADOpenID, and then requires an AzureTenant. The scope value is AS of
        /// the connection's scope and "openid offline_access". It also writes oauthendpointversion
        /// 2.0, which makes the AzureAdOAuth constructor pick the v2 URLs and take Scope instead of
        /// Resource.
        /// </summary>
        public void AddOpenIdScope(IResultSource connection, IDocumentNode vxconfig)
        {
            string text = StringUtil.AS(vxconfig.Gq(""), connection.GetOptionString(""));
            bool flag = !StringUtil.Ay(text, "AzureADOpenID");
            if (flag)
            {
                return;
            }
            flag = StringUtil.wF(connection.GetOptionString(AzureAdOAuth.AzureTenantKey));
            if (flag)
            {
                throw new CdcException("300", "When connecting using the AzureADOpenID Authentication, the AzureTenant must be specified!");
            }
            string text2 = connection.GetOptionString("scope");
            vxconfig.DK("scope", StringUtil.AS(text2, "openid offline_access"));
            vxconfig.DK("oauthendpointversion", "2.0");
        }

        /// <summary>
        /// Reads the certificate type (through Iw), the certificate, its password and the subject
        /// (AS with "*"). It throws when wF holds for the certificate value. A JwtSigner is
        /// configured with M(2) and F(...), its F() output passes through jb, wa and wp in that
        /// order, and the result becomes the x5t header value.
        /// </summary>
        public static string BuildJwtAssertion(IResultSource connection)
        {
            int num = StringUtil.Iw(connection.GetOptionString("OAuthJWTCertType"));
            string text = connection.GetOptionString("");
            string text2 = connection.GetOptionString("OAuthJWTCertPassword");
            string text3 = StringUtil.AS(connection.GetOptionString("OAuthJWTSubject"), "*");
            bool flag = StringUtil.wF(text);
            if (flag)
            {
                throw new CdcException("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
            }
            string text4 = null;
            JwtSigner signer = new JwtSigner(default(CryptoContext), new object());
            signer.M(2);
            signer.F(num, text, text2, text3);
            text4 = signer.F();
            string text5 = StringUtil.wp(StringUtil.wa(StringUtil.jb(text4)));
            string result = text5;
            return result;
        }

        /// <summary>
        /// Both error-path arrays are filled before any BuildBaseParams call, so the TV call always
        /// receives one-element arrays.
        /// </summary>
        static AuthRequestBuilder()
        {
            string[] array = new string[1];
            array[0] = "/json/error_description";
            ErrorMessagePaths = array;
            array = new string[1];
            array[0] = "/json/error_codes";
            ErrorCodePaths = array;
        }
    }
    /// <summary>
    /// Adds the saml2 requested_token_type and reads the resource from the editor. It keeps the
    /// editor from BuildParams, so GetResourceName works only after BuildParams has run on this
    /// instance.
    /// </summary>
    class SamlRequestBuilder : AuthRequestBuilder
    {
        private IDocumentEditor editor;

        public override IDocumentNode BuildParams(IDocumentEditor d)
        {
            // Stored for GetResourceName. If GetResourceName were called before this, this.editor
            // would be null and the resulting exception is not a CdcException, so it would not be
            // caught.
            this.editor = d;
            IDocumentNode mn = base.BuildParams(d);
            // Added after the base parameters, so this key overwrites anything of the same name
            // those steps wrote.
            mn.DK("param:requested_token_type", "urn:ietf:params:oauth:token-type:saml2");
            IDocumentNode result = mn;
            return result;
        }

        public override string GetResourceName()
        {
            string result;
            try
            {
                // A CdcException from vN means no resource, and null is returned. Any other
                // exception type propagates to the caller.
                result = this.editor.vN("Resource");
            }
            catch (CdcException)
            {
                result = null;
            }
            return result;
        }
    }
    /// <summary>
    /// Runs SamlTokenFetcher and writes its three results into the editor's NE() node under the
    /// same keys the fetcher read, then calls Ni once all three are written.
    /// </summary>
    class OAuthTokenHandler : IReportWriter
    {
        private readonly bool overrideExpiry = false;

        public void WriteReport(IDocumentEditor t)
        {
            SamlTokenFetcher fetcher = new SamlTokenFetcher();
            string refreshToken = fetcher.GetSamlResponse(t);
            // The value stored under oauthaccesstoken is the SAML Response built by the fetcher.
            // It is null if the fetcher's AddItem never ran.
            t.NE().DK("oauthaccesstoken", refreshToken);
            t.NE().DK("oauthrefreshtoken", fetcher.GetRefreshToken());
            string retheaders = fetcher.GetExpiresIn();
            bool flag = this.overrideExpiry;
            if (flag)
            {
                retheaders = "300";
            }
            t.NE().DK("expiresin", retheaders);
            t.Ni();
        }

        public string GetReport()
        {
            string result = null;
            return result;
        }
    }
    /// <summary>
    /// A second entry path. Unlike ConnectionAuthenticator it does not branch on AuthScheme, add
    /// JWT entries or handle SAML_1, and it dispatches through RequestTokenFor with an
    /// AuthorizationUrlOperation instead of RequestToken.
    /// </summary>
    class OAuthConnectHandler : IReportWriter
    {
        public void Connect(IDocumentEditor a, AuthRequestBuilder dv)
        {
            IDocumentNode mn = dv.BuildParams(a);
            IResultSource connection = (IResultSource)a.Gi("connection");
            AzureAdOAuth oauth = new AzureAdOAuth(this.GetResource(connection, dv), mn);
            // Only the connection's OAuthGrantType is checked here, not the node's GrantType. A
            // GrantType written by AddWsTrustGrant therefore does not stop the builder's username
            // and password from being set.
            bool flag = !StringUtil.Ay(connection.GetOptionString("OAuthGrantType"), "CLIENT");
            if (flag)
            {
                oauth.Username = dv.GetUsername();
                oauth.Password = dv.GetPassword();
            }
            oauth.UseEvdeFenCallback = StringUtil.Ax(mn.Gq("iscdataapp"), StringUtil.Ax(mn.Gq("UseEvdeFenCallback"), false));
            // Same default and lowercasing as in Authenticate: an absent prompt becomes
            // select_account, and "Consent" is sent as "consent".
            string text = mn.Gq("prompt");
            flag = StringUtil.wF(text);
            if (flag)
            {
                text = "select_account";
            }
            mn.DK("param:prompt", text.ToLower());
            oauth.RequestTokenFor(a, mn);
        }

        public virtual string GetResource(IResultSource connection, AuthRequestBuilder builder)
        {
            string result = builder.GetResourceName();
            return result;
        }

        public virtual void WriteReport(IDocumentEditor d)
        {
        }

        public string GetReport()
        {
            string result = "";
            return result;
        }
    }
    /// <summary>
    /// Connects with a SamlRequestBuilder, so the node carries the saml2 token type and the
    /// resource comes from the editor's Resource value.
    /// </summary>
    class OAuthSamlConnectHandler : OAuthConnectHandler, IReportWriter
    {
        public override void WriteReport(IDocumentEditor editor)
        {
            this.Connect(editor, new SamlRequestBuilder());
        }
    }
    /// <summary>
    /// Holds the resolved OAuth settings as public fields and drives both dispatch paths.
    /// RequestToken pairs the node with an AccessTokenOperation and RequestTokenFor with an
    /// AuthorizationUrlOperation. Both paths run LoadConnectionSettings, then ApplyGrantParams,
    /// then checks, then ValidateClientCredentials, and finally br.
    /// </summary>
    class OAuthRequestBase
    {
        public void RequestToken(IDocumentEditor a, IDocumentNode vxconfig)
        {
            this.RequestWebToken(a, vxconfig, new AccessTokenOperation());
        }

        public void RequestTokenFor(IDocumentEditor il, IDocumentNode dv)
        {
            this.RequestTokenFor(il, dv, new AuthorizationUrlOperation());
        }

        /// <summary>
        /// Each URL field is overwritten only when its option passes !wF. Values computed earlier,
        /// such as AzureAdOAuth's endpoint URLs, therefore survive unless a URL is given
        /// explicitly, and an explicit URL replaces the computed one.
        /// </summary>
        protected internal virtual void LoadConnectionSettings(IDocumentEditor editor, IDocumentNode it)
        {
            IResultSource connection = (IResultSource)editor.Gi("connection");
            bool flag = StringUtil.wF(connection.GetOptionString("OAuthVersion"));
            if (!flag)
            {
                this.OAuthVersion = connection.GetOptionString("OAuthVersion");
            }
            flag = StringUtil.wF(connection.GetOptionString("OAuthAuthorizationUrl"));
            if (!flag)
            {
                this.AuthorizationUrl = connection.GetOptionString("OAuthAuthorizationUrl");
            }
            flag = StringUtil.wF(connection.GetOptionString("OAuthAccessTokenUrl"));
            if (!flag)
            {
                this.AccessTokenUrl = connection.GetOptionString("OAuthAccessTokenUrl");
            }
            flag = StringUtil.wF(connection.GetOptionString("OAuthRequestTokenUrl"));
            if (!flag)
            {
                this.RequestTokenUrl = connection.GetOptionString("OAuthRequestTokenUrl");
            }
            flag = StringUtil.wF(connection.GetOptionString("OAuthRefreshTokenURL"));
            if (!flag)
            {
                this.RefreshTokenUrl = connection.GetOptionString("OAuthRefreshTokenURL");
            }
            // The grant type comes from the option read in these tests, checked in this order:
            // AzurePassword or OAuthPassword give "Password", then OAuthClient gives "Client",
            // OAuthImplicit "Implicit", OAuthSAML1 "SAML_1" and OAuthSAML2 "SAML_2". Only after
            // all of these fail is OAuthGrantType used. If that also fails wF, GrantType keeps its
            // earlier value.
            flag = (StringUtil.wF(connection.GetOptionString("")) || !StringUtil.Ay("AzurePassword", connection.GetOptionString("")) && !StringUtil.Ay("OAuthPassword", connection.GetOptionString("")));
            if (!flag)
            {
                this.GrantType = "Password";
            }
            else
            {
                flag = (StringUtil.wF(connection.GetOptionString("")) || !StringUtil.Ay("OAuthClient", connection.GetOptionString("")));
                if (!flag)
                {
                    this.GrantType = "Client";
                }
                else
                {
                    flag = (StringUtil.wF(connection.GetOptionString("")) || !StringUtil.Ay("OAuthImplicit", connection.GetOptionString("")));
                    if (!flag)
                    {
                        this.GrantType = "Implicit";
                    }
                    else
                    {
                        flag = (StringUtil.wF(connection.GetOptionString("")) || !StringUtil.Ay("OAuthSAML1", connection.GetOptionString("")));
                        if (!flag)
                        {
                            this.GrantType = "SAML_1";
                        }
                        else
                        {
                            flag = (StringUtil.wF(connection.GetOptionString("")) || !StringUtil.Ay("OAuthSAML2", connection.GetOptionString("")));
                            if (!flag)
                            {
                                this.GrantType = "SAML_2";
                            }
                            else
                            {
                                flag = !StringUtil.wF(connection.GetOptionString("OAuthGrantType"));
                                if (flag)
                                {
                                    this.GrantType = connection.GetOptionString("OAuthGrantType");
                                }
                            }
                        }
                    }
                }
            }
            // A non-empty ServerHost later lets ValidateClientCredentials pass without client id
            // or secret.
            flag = StringUtil.wF(connection.GetOptionString(""));
            if (!flag)
            {
                this.ServerHost = connection.GetOptionString("");
            }
        }

        /// <summary>
        /// Writes the OAuth version under both "version" and "oauthversion" and calls
        /// AddTokenParameters with the stored username, password and ConfigPrefix. It then reads
        /// client_id, client_secret and callback_url back from the node, so those fields reflect
        /// the node after that call.
        /// </summary>
        protected internal virtual void ApplyGrantParams(IDocumentEditor a, IDocumentNode config)
        {
            config.DK("version", this.OAuthVersion);
            config.DK("OAuthAuthorizationUrl", this.AuthorizationUrl);
            config.DK("OAuthAccessTokenUrl", this.AccessTokenUrl);
            config.DK("oauthversion", this.OAuthVersion);
            config.DK("useEvdeFenCallback", string.Concat(this.UseEvdeFenCallback));
            OAuthParameters.AddTokenParameters((IResultSource)a.Gi("connection"), config, this.Username, this.Password, this.ConfigPrefix);
            this.ClientId = config.Gq("client_id");
            this.ClientSecret = config.Gq("client_secret");
            this.CallbackUrl = config.Gq("callback_url");
            config.DK("callbackurl", this.CallbackUrl);
            // The grant type is taken first from the editor's granttype, then from the node's, and
            // is left unchanged when neither passes !wF. This runs after LoadConnectionSettings,
            // so these values replace the one chosen there.
            bool flag = StringUtil.wF(a.vN("granttype"));
            if (!flag)
            {
                this.GrantType = a.vN("granttype");
            }
            else
            {
                flag = StringUtil.wF(config.Gq("granttype"));
                if (!flag)
                {
                    this.GrantType = config.Gq("granttype");
                }
            }
        }

        /// <summary>
        /// Writes granttype from the resolved field and checks the URLs. Version 1.0 needs a
        /// RequestTokenUrl, and every version needs an AccessTokenUrl. It then copies AuthToken,
        /// AuthSecret and OAuthVersion from the editor when present, validates the client
        /// credentials and dispatches.
        /// </summary>
        protected internal void RequestTokenFor(IDocumentEditor a, IDocumentNode it, IReportWriter hn)
        {
            this.LoadConnectionSettings(a, it);
            this.ApplyGrantParams(a, it);
            it.DK("granttype", this.GrantType);
            bool flag = StringUtil.wF(this.OAuthVersion);
            if (!flag)
            {
                flag = (this.OAuthVersion.Equals("1.0") && StringUtil.wF(this.RequestTokenUrl));
                if (flag)
                {
                    throw ErrorMessages.CreateException("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
                }
            }
            flag = StringUtil.wF(this.AccessTokenUrl);
            if (flag)
            {
                throw ErrorMessages.CreateException("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
            }
            // This must come after ApplyGrantParams, which writes OAuthAccessTokenUrl. For a
            // REFRESH grant with a refresh URL, this replaces that entry with the refresh URL.
            flag = (StringUtil.Ay("REFRESH", this.GrantType) && !StringUtil.wF(this.RefreshTokenUrl));
            if (flag)
            {
                it.DK("OAuthAccessTokenUrl", this.RefreshTokenUrl);
            }
            flag = !StringUtil.wF(a.vN("AuthToken"));
            if (flag)
            {
                it.DK("AuthToken", a.vN("AuthToken"));
            }
            flag = !StringUtil.wF(a.vN("AuthSecret"));
            if (flag)
            {
                it.DK("AuthSecret", a.vN("AuthSecret"));
            }
            flag = !StringUtil.wF(a.vN("OAuthVersion"));
            if (flag)
            {
                it.DK("OAuthVersion", a.vN("OAuthVersion"));
            }
            this.ValidateClientCredentials();
            a.br(hn, it);
        }

        /// <summary>
        /// Same sequence as RequestTokenFor, with additional copies of authmode, Verifier and State
        /// from the editor. Its REFRESH test uses string.Equals, which is ordinal and
        /// case-sensitive, so only the exact text "REFRESH" redirects to the refresh URL here.
        /// </summary>
        protected internal void RequestWebToken(IDocumentEditor a, IDocumentNode c, IReportWriter dv)
        {
            this.LoadConnectionSettings(a, c);
            this.ApplyGrantParams(a, c);
            c.DK("granttype", this.GrantType);
            bool flag = !StringUtil.wF(this.OAuthVersion);
            if (flag)
            {
                flag = (this.OAuthVersion.Equals("1.0") && StringUtil.wF(this.RequestTokenUrl));
                if (flag)
                {
                    throw ErrorMessages.CreateException("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
                }
            }
            flag = StringUtil.wF(this.AccessTokenUrl);
            if (flag)
            {
                throw ErrorMessages.CreateException("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
            }
            flag = ("REFRESH".Equals(this.GrantType) && !StringUtil.wF(this.RefreshTokenUrl));
            if (flag)
            {
                c.DK("OAuthAccessTokenUrl", this.RefreshTokenUrl);
            }
            string vxitem;
            flag = !StringUtil.wF(a.vN("authmode"));
            if (flag)
            {
                vxitem = a.vN("authmode");
                // Any authmode equal to web, ignoring case, becomes "Web", and every other
                // non-empty value becomes "App". For example, "WEB" gives Web and "desktop" gives
                // App.
                flag = !vxitem.ToLower().Equals("web");
                if (!flag)
                {
                    c.DK("authmode", "Web");
                }
                else
                {
                    c.DK("authmode", "App");
                }
            }
            // An editor-supplied Verifier replaces the verifier that Authenticate writes from the
            // WS-Trust assertion in the SAML_1 branch, because both use the key "verifier".
            flag = !StringUtil.wF(a.vN("Verifier"));
            if (flag)
            {
                c.DK("verifier", a.vN("Verifier"));
            }
            flag = !StringUtil.wF(a.vN("AuthToken"));
            if (flag)
            {
                c.DK("AuthToken", a.vN("AuthToken"));
            }
            flag = !StringUtil.wF(a.vN("AuthSecret"));
            if (flag)
            {
                c.DK("AuthSecret", a.vN("AuthSecret"));
            }
            flag = !StringUtil.wF(a.vN("State"));
            if (flag)
            {
                c.DK("State", a.vN("State"));
            }
            flag = !StringUtil.wF(a.vN("OAuthVersion"));
            if (flag)
            {
                c.DK("OAuthVersion", a.vN("OAuthVersion"));
            }
            this.ValidateClientCredentials();
            a.br(dv, c);
        }

        /// <summary>
        /// The check passes in any of three cases: ServerHost is set, the grant type is PASSWORD or
        /// SAML_1, or both ClientId and ClientSecret pass !wF. Otherwise it throws the
        /// GetOAuthAccessToken error.
        /// </summary>
        protected internal virtual void ValidateClientCredentials()
        {
            bool flag = !StringUtil.wF(this.ServerHost) || StringUtil.Ay(this.GrantType, "PASSWORD") || StringUtil.Ay(this.GrantType, "SAML_1") || (!StringUtil.wF(this.ClientId) && !StringUtil.wF(this.ClientSecret));
            if (!flag)
            {
                throw ErrorMessages.CreateException("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
            }
        }

        public string CallbackUrl = null;

        public string ClientId = null;

        public string ClientSecret = null;

        public string GrantType = null;

        public string OAuthVersion = null;

        public string AuthorizationUrl = null;

        public string AccessTokenUrl = null;

        public string RequestTokenUrl = null;

        public string RefreshTokenUrl = null;

        public string Password = null;

        public string Username = null;

        /// <summary>
        /// Passed as the last argument of OAuthParameters.AddTokenParameters in ApplyGrantParams.
        /// </summary>
        public string ConfigPrefix = OAuthParameters.DefaultCallbackUrl;

        public string ServerHost = null;

        public bool UseEvdeFenCallback = false;
    }
    /// <summary>
    /// Azure-specific OAuth request. The URL tables use index 0 for v1, 1 for v2 and 2 for ADFS,
    /// and their templates are filled with the tenant or ADFS server. The class also resolves the
    /// tenant and decides between resource and scope. It adjusts grant parameters for
    /// client-credential, service-principal and code flows before the base class validates and
    /// dispatches.
    /// </summary>
    class AzureAdOAuth : OAuthRequestBase
    {
        public static string[] AuthorizeUrls;

        public static string[] TokenUrls;

        public static string[] RefreshUrls;

        public static string[] AdminConsentUrls;

        public static string AdfsServerKey;

        public static string ApiVersionKey;

        public static string IncludeNavigationPropsKey;

        public static string AzureTenantKey;

        public static string TenantKey;

        public static string UseDeprecatedTenantKey;

        public static string LocalRedirectUrl;

        /// <summary>
        /// "2.0" selects the v2 URL tables and makes the constructor keep Scope instead of
        /// Resource.
        /// </summary>
        private string endpointVersion;

        private string authScheme;

        public string AdfsServer = null;

        public string Resource = null;

        /// <summary>
        /// Stays "common" unless LoadConnectionSettings finds a tenant. A CLIENT grant with this
        /// value throws in ApplyGrantParams.
        /// </summary>
        public string Tenant = "common";

        public string Scope = null;

        /// <summary>
        /// When true, BuildEndpointUrls uses AdminConsentUrls for authorization, and
        /// ApplyGrantParams forces the CODE grant.
        /// </summary>
        private bool useAdminConsent = false;

        /// <summary>
        /// Each construction reassigns the static URL tables from this node's environment, so the
        /// tables always reflect the most recently constructed instance. The endpoints are first
        /// built with Tenant "common" and rebuilt later if a tenant is found. With endpoint version
        /// 2.0 the resource argument is ignored and the node's scope is used. Any other version
        /// keeps the resource and leaves Scope null.
        /// </summary>
        public AzureAdOAuth(string a, IDocumentNode c)
        {
            this.endpointVersion = c.Gq("oauthendpointversion");
            this.OAuthVersion = "2.0";
            string text = StringUtil.AS(c.Gq("AzureEnvironment"), "GLOBAL");
            AzureAdOAuth.AuthorizeUrls = new string[3]
            {
            AuthEndpoints.BuildAuthorizeUrl(text, "{0}", 1),
            AuthEndpoints.BuildAuthorizeUrl(text, "{0}", 2),
            "{0}/adfs/oauth2/authorize"
            };
            AzureAdOAuth.TokenUrls = new string[3]
            {
            AuthEndpoints.BuildTokenUrl(text, "{0}", 1),
            AuthEndpoints.BuildTokenUrl(text, "{0}", 2),
            "{0}/adfs/oauth2/token"
            };
            AzureAdOAuth.RefreshUrls = new string[3]
            {
            AuthEndpoints.BuildTokenUrl(text, "{0}", 1),
            AuthEndpoints.BuildTokenUrl(text, "{0}", 2),
            "{0}/adfs/oauth2/token"
            };
            AzureAdOAuth.AdminConsentUrls = new string[2]
            {
            AuthEndpoints.BuildAdminConsentUrl(text, "{0}", 1),
            AuthEndpoints.BuildAdminConsentUrl(text, "{0}", 2)
            };
            this.BuildEndpointUrls();
            AzureAdOAuth.SetErrorPaths(c);
            bool flag = !StringUtil.Ay(this.endpointVersion, "2.0");
            if (!flag)
            {
                this.Scope = c.Gq("scope");
            }
            else
            {
                this.Resource = a;
            }
        }

        /// <summary>
        /// Passes the same JSON error paths to Dc that AuthRequestBuilder hands to TV.
        /// </summary>
        public static void SetErrorPaths(IDocumentNode a)
        {
            a.Dc("errormessagepath", "/json/error_description");
            a.Dc("errorcodepath", "/json/error_codes");
        }

        /// <summary>
        /// The tenant is chosen in this order: the connection's Tenant, the node's Tenant, the
        /// connection's AzureTenant, then the node's AzureTenant. The two Tenant sources count only
        /// while the UseDeprecatedTenant value (through Ax, default true) holds. The endpoints are
        /// rebuilt before the base call, so any explicit URL options that the base reads still win.
        /// </summary>
        protected internal override void LoadConnectionSettings(IDocumentEditor a, IDocumentNode c)
        {
            IResultSource connection = (IResultSource)a.Gi("connection");
            this.authScheme = connection.GetOptionString("");
            bool flag = !StringUtil.wF(connection.GetOptionString("AzureADResource"));
            if (flag)
            {
                this.Resource = connection.GetOptionString("AzureADResource");
            }
            bool flag2 = StringUtil.Ax(c.Gq(AzureAdOAuth.UseDeprecatedTenantKey), true);
            flag = (!StringUtil.wF(connection.GetOptionString(AzureAdOAuth.TenantKey)) && flag2);
            if (flag)
            {
                this.Tenant = connection.GetOptionString(AzureAdOAuth.TenantKey);
            }
            else
            {
                flag = (!StringUtil.wF(c.Gq(AzureAdOAuth.TenantKey)) && flag2);
                if (flag)
                {
                    this.Tenant = c.Gq(AzureAdOAuth.TenantKey);
                }
                else
                {
                    flag = !StringUtil.wF(connection.GetOptionString(AzureAdOAuth.AzureTenantKey));
                    if (flag)
                    {
                        this.Tenant = connection.GetOptionString(AzureAdOAuth.AzureTenantKey);
                    }
                    else
                    {
                        flag = !StringUtil.wF(c.Gq(AzureAdOAuth.AzureTenantKey));
                        if (flag)
                        {
                            this.Tenant = c.Gq(AzureAdOAuth.AzureTenantKey);
                        }
                    }
                }
            }
            flag = !StringUtil.wF(connection.GetOptionString(AzureAdOAuth.AdfsServerKey));
            if (flag)
            {
                // AdfsServer takes precedence in BuildEndpointUrls: once set, the tenant no longer
                // appears in any endpoint URL.
                this.AdfsServer = StringUtil.AZ(connection.GetOptionString(AzureAdOAuth.AdfsServerKey), true);
            }
            flag = !StringUtil.wF(this.Tenant);
            if (flag)
            {
                this.BuildEndpointUrls();
            }
            base.LoadConnectionSettings(a, c);
        }

        /// <summary>
        /// Resource takes precedence over scope, and a PASSWORD grant sends no scope. The scheme is
        /// captured before the base call, which may change GrantType. CLIENT and service-principal
        /// flows receive extra checks and options, and any flow still without a grant type ends as
        /// CODE.
        /// </summary>
        protected internal override void ApplyGrantParams(IDocumentEditor a, IDocumentNode c)
        {
            // The node's granttype is adopted only when GrantType is still null, so a value chosen
            // in LoadConnectionSettings is kept.
            bool flag = base.GrantType != null || StringUtil.wF(c.Gq("granttype"));
            if (!flag)
            {
                base.GrantType = c.Gq("granttype");
            }
            flag = !StringUtil.wF(this.Resource);
            if (flag)
            {
                c.DK("oauthparam:resource", this.Resource);
                c.DK("param:resource", this.Resource);
            }
            else
            {
                flag = (StringUtil.wF(this.Scope) || StringUtil.Ay(base.GrantType, "PASSWORD"));
                if (!flag)
                {
                    c.DK("oauthparam:scope", this.Scope);
                    c.DK("param:scope", this.Scope);
                }
            }
            string text = StringUtil.AS(c.Gq(""), this.authScheme);
            base.ApplyGrantParams(a, c);
            flag = !StringUtil.Ay(text, "AzureADOpenID");
            if (!flag)
            {
                c.DK("oauth_use_jwt", "false");
            }
            c.DK("authscheme", "NONE");
            flag = (base.GrantType != null && StringUtil.Ay(base.GrantType, "CLIENT"));
            string[] text2;
            int num;
            string text3;
            if (flag)
            {
                flag = StringUtil.Ay(this.endpointVersion, "2.0");
                if (flag)
                {
                    flag = (StringUtil.wF(this.Scope) || this.Scope.Contains("/.default") || this.Scope.IndexOf("https://") <= -1);
                    if (!flag)
                    {
                        text2 = StringUtil.TA(this.Scope, true, ' ');
                        num = 0;
                        while (num < text2.Length)
                        {
                            flag = (text2[num].IndexOf("https://") == 0);
                            if (flag)
                            {
                                text3 = "https://" + StringUtil.mI(text2[num]) + "/.default";
                                c.DK("oauthparam:scope", text3);
                                c.DK("param:scope", text3);
                                break;
                            }
                            num++;
                        }
                    }
                    c.DK("other_options", " ");
                }
                // This check sees the grant type as it stood before the service-principal branch
                // below. A grant type forced to CLIENT there is not checked against "common" here.
                flag = !this.Tenant.Equals("common");
                if (!flag)
                {
                    throw new CdcException("500", "When the client credential grant type, the Tenant must be specified!");
                }
            }
            // Service principal always ends with a CLIENT grant and a grant_type of client, and it
            // returns before the CODE default below can apply.
            flag = StringUtil.Ay(this.authScheme, "azureServicePrincipal");
            if (flag)
            {
                base.GrantType = "CLIENT";
                c.DK("other_options", " ");
                c.DK("grant_type", "client");
                return;
            }
            // A null grant type, or admin consent, ends as CODE. An admin-consent request
            // therefore always uses CODE, whatever was chosen before.
            flag = (base.GrantType != null && !this.useAdminConsent);
            if (!flag)
            {
                base.GrantType = "CODE";
            }
        }

        /// <summary>
        /// Chooses table index 1 for endpoint version 2.0 and 0 otherwise. A configured ADFS server
        /// forces index 2 and fills every template with the server. Without one, the tenant fills
        /// the templates, and admin consent replaces only the authorization URL.
        /// </summary>
        private void BuildEndpointUrls()
        {
            int num = StringUtil.Ay(this.endpointVersion, "2.0") ? 1 : 0;
            bool flag = !StringUtil.wF(this.AdfsServer);
            if (flag)
            {
                num = 2;
                flag = !(this.AdfsServer.ToLower().StartsWith("http:") || this.AdfsServer.ToLower().StartsWith("https:"));
                if (flag)
                {
                    this.AdfsServer = "https://" + this.AdfsServer;
                }
                this.AuthorizationUrl = StringUtil.wn(AzureAdOAuth.AuthorizeUrls[num], new string[]
                {
                this.AdfsServer
                });
                this.AccessTokenUrl = StringUtil.wn(AzureAdOAuth.TokenUrls[num], new string[]
                {
                this.AdfsServer
                });
                this.RefreshTokenUrl = StringUtil.wn(AzureAdOAuth.RefreshUrls[num], new string[]
                {
                this.AdfsServer
                });
                return;
            }
            this.AuthorizationUrl = ((!this.useAdminConsent) ? StringUtil.wn(AzureAdOAuth.AuthorizeUrls[num], new string[]
            {
            this.Tenant
            }) : StringUtil.wn(AzureAdOAuth.AdminConsentUrls[num], new string[]
            {
            this.Tenant
            }));
            this.AccessTokenUrl = StringUtil.wn(AzureAdOAuth.TokenUrls[num], new string[]
            {
            this.Tenant
            });
            this.RefreshTokenUrl = StringUtil.wn(AzureAdOAuth.RefreshUrls[num], new string[]
            {
            this.Tenant
            });
        }

        /// <summary>
        /// Like the base check, ServerHost, PASSWORD or SAML_1 skip validation. AzureADPKCE needs
        /// only a client id, and every other scheme needs both the client id and the secret, each
        /// with its own message.
        /// </summary>
        protected internal override void ValidateClientCredentials()
        {
            bool flag = (!StringUtil.wF(base.ServerHost) || StringUtil.Ay(base.GrantType, "PASSWORD") || StringUtil.Ay(base.GrantType, "SAML_1"));
            bool flag3;
            if (!flag)
            {
                flag3 = StringUtil.Ay("AzureADPKCE", this.authScheme);
                bool flag2 = flag3 && StringUtil.wF(base.ClientId);
                if (flag2)
                {
                    throw ErrorMessages.CreateException("GetOAuthAccessToken", "The OAuthClientId value must be specified.", new object[0]);
                }
                flag2 = !flag3 && (StringUtil.wF(base.ClientId) || StringUtil.wF(base.ClientSecret));
                if (flag2)
                {
                    throw ErrorMessages.CreateException("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
                }
            }
        }

        /// <summary>
        /// Sets the default global tables and option key names before any instance exists. Each
        /// constructor call later replaces the four URL tables for its environment.
        /// </summary>
        static AzureAdOAuth()
        {
            AzureAdOAuth.AuthorizeUrls = new string[3]
            {
            "https://login.microsoftonline.com/{0}/oauth2/authorize",
            "https://login.microsoftonline.com/{0}/oauth2/v2.0/authorize",
            "{0}/adfs/oauth2/authorize"
            };
            AzureAdOAuth.TokenUrls = new string[3]
            {
            "https://login.microsoftonline.com/{0}/oauth2/token",
            "https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
            "{0}/adfs/oauth2/token"
            };
            AzureAdOAuth.RefreshUrls = new string[3]
            {
            "https://login.microsoftonline.com/{0}/oauth2/token",
            "https://login.microsoftonline.com/{0}/oauth2/v2.0/token",
            "{0}/adfs/oauth2/token"
            };
            AzureAdOAuth.AdminConsentUrls = new string[2]
            {
            "https://login.microsoftonline.com/{0}/adminconsent",
            "https://login.microsoftonline.com/{0}/v2.0/adminconsent"
            };
            AzureAdOAuth.AdfsServerKey = "ADFSServer";
            AzureAdOAuth.ApiVersionKey = "ApiVersion";
            AzureAdOAuth.IncludeNavigationPropsKey = "IncludeNavigationProperties";
            AzureAdOAuth.AzureTenantKey = "AzureTenant";
            AzureAdOAuth.TenantKey = "Tenant";
            AzureAdOAuth.UseDeprecatedTenantKey = "UseDeprecatedTenant";
            AzureAdOAuth.LocalRedirectUrl = "http://localhost:33333";
        }
    }
}
