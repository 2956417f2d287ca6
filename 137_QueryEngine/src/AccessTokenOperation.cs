/*
 * Runs a get-access-token request and writes the results back to the editor. WriteReport builds a
 * settings node from editor.Ny, passes it and editor.Na to StringUtil.Tj, and fills gaps from the
 * _connection object through OAuthConnectionHelper. It then checks each enumerated option against
 * its allowed values and stores defaults. Next it builds an OAuthSettings, tops it up from editor
 * inputs and applies scope parameters. One of three OAuthRequestBuilder paths is chosen from the x
 * result, AuthMode and the grant type. Token, secret and every returned parameter go out through
 * editor.bm before editor.Ni, and App mode is refused when IsHttpContextAvailable finds a live
 * HTTP context.
 */
using System;
using System.Text;
using System.Data;
using System.Net.Mail;
using System.Reflection;
namespace QueryEngine
{
    class AccessTokenOperation : IReportWriter
    {
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public String GetReport()
        {
            string tableName = "";
            return tableName;
        }

        /// <summary>
        /// Connection values are copied before the checks below, so values inherited from
        /// _connection are validated and defaulted along with the request's own.
        /// </summary>
        public void WriteReport(IDocumentEditor editor)
        {
            IDocumentNode connectionProps = editor.Ny();
            // CopyConnectionSettings only fills keys where wF holds for the request value, so
            // anything already in the node at this point takes precedence over _connection.
            StringUtil.Tj(editor.Na(), connectionProps, false);
            OAuthConnectionHelper.CopyConnectionSettings(editor, connectionProps);

            // OAuthVersion may be left as is when wF holds, or be 1.0 or 2.0; any other value
            // stops the operation with WrappedException before a request is made.
            if (!StringUtil.wF(connectionProps.Gq("OAuthVersion")) && !StringUtil.Ay(connectionProps.Gq("OAuthVersion"), "1.0") && !StringUtil.Ay(connectionProps.Gq("OAuthVersion"), "2.0"))
                throw new WrappedException("OAuthVersion should be set to one of these values: 1.0,2.0");
            // When wF holds, SignMethod becomes HMAC-SHA1; otherwise HMAC-SHA1, HMAC-SHA256,
            // RSA-SHA1 and PLAINTEXT are the accepted values.
            if (StringUtil.wF(connectionProps.Gq("SignMethod")))
            {
                connectionProps.DK("SignMethod", "HMAC-SHA1");
            }
            else if (!StringUtil.wF(connectionProps.Gq("SignMethod")) && !StringUtil.Ay(connectionProps.Gq("SignMethod"), "HMAC-SHA1") && (!StringUtil.Ay(connectionProps.Gq("SignMethod"), "HMAC-SHA256") && !StringUtil.Ay(connectionProps.Gq("SignMethod"), "RSA-SHA1")) && !StringUtil.Ay(connectionProps.Gq("SignMethod"), "PLAINTEXT"))
                throw new WrappedException("SignMethod should be set to one of these values: HMAC-SHA1,PLAINTEXT");
            // Accepted grant types are CODE, PASSWORD, CLIENT, REFRESH and SAML_1; a GrantType for
            // which wF holds passes unchanged.
            if (!StringUtil.wF(connectionProps.Gq("GrantType")) && !StringUtil.Ay(connectionProps.Gq("GrantType"), "CODE") && (!StringUtil.Ay(connectionProps.Gq("GrantType"), "PASSWORD") && !StringUtil.Ay(connectionProps.Gq("GrantType"), "CLIENT")) && (!StringUtil.Ay(connectionProps.Gq("GrantType"), "REFRESH") && !StringUtil.Ay(connectionProps.Gq("GrantType"), "SAML_1")))
                throw new WrappedException("GrantType should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH, SAML_1");
            // The timeout default is stored as the string "60", like every other setting in this
            // node.
            if (StringUtil.wF(connectionProps.Gq("timeout")))
                connectionProps.DK("timeout", "60");
            if (StringUtil.wF(connectionProps.Gq("proxy_auto")))
                connectionProps.DK("proxy_auto", "FALSE");
            else if (!StringUtil.wF(connectionProps.Gq("proxy_auto")) && !StringUtil.Ay(connectionProps.Gq("proxy_auto"), "TRUE") && !StringUtil.Ay(connectionProps.Gq("proxy_auto"), "FALSE"))
                throw new WrappedException("proxy_auto should be set to one of these values: TRUE,FALSE");
            if (StringUtil.wF(connectionProps.Gq("proxy_authscheme")))
            {
                connectionProps.DK("proxy_authscheme", "BASIC");
            }
            else if (!StringUtil.wF(connectionProps.Gq("proxy_authscheme")) && !StringUtil.Ay(connectionProps.Gq("proxy_authscheme"), "BASIC") && !StringUtil.Ay(connectionProps.Gq("proxy_authscheme"), "DIGEST") && !StringUtil.Ay(connectionProps.Gq("proxy_authscheme"), "PROPRIETARY") && (!StringUtil.Ay(connectionProps.Gq("proxy_authscheme"), "NONE") && !StringUtil.Ay(connectionProps.Gq("proxy_authscheme"), "NTLM")) && !StringUtil.Ay(connectionProps.Gq("proxy_authscheme"), "NEGOTIATE"))
                throw new WrappedException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            if (StringUtil.wF(connectionProps.Gq("proxy_ssltype")))
            {
                connectionProps.DK("proxy_ssltype", "AUTO");
            }
            else if (!StringUtil.wF(connectionProps.Gq("proxy_ssltype")) && !StringUtil.Ay(connectionProps.Gq("proxy_ssltype"), "AUTO") && !StringUtil.Ay(connectionProps.Gq("proxy_ssltype"), "ALWAYS") && (!StringUtil.Ay(connectionProps.Gq("proxy_ssltype"), "NEVER") && !StringUtil.Ay(connectionProps.Gq("proxy_ssltype"), "TUNNEL")))
                throw new WrappedException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            if (StringUtil.wF(connectionProps.Gq("firewall_type")))
            {
                connectionProps.DK("firewall_type", "NONE");
            }
            else if (!StringUtil.wF(connectionProps.Gq("firewall_type")) && !StringUtil.Ay(connectionProps.Gq("firewall_type"), "NONE") && (!StringUtil.Ay(connectionProps.Gq("firewall_type"), "TUNNEL") && !StringUtil.Ay(connectionProps.Gq("firewall_type"), "SOCKS4")) && !StringUtil.Ay(connectionProps.Gq("firewall_type"), "SOCKS5"))
                throw new WrappedException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
            // The lowercase granttype key is given CODE when wF holds for it.
            if (StringUtil.wF(connectionProps.Gq("granttype")))
                connectionProps.DK("granttype", "CODE");
            // M runs on the finished settings before x is read; the x result later chooses the V
            // path over a fresh R request.
            OAuthRequestBuilder.M(connectionProps);
            bool cachedValuesAreValid = OAuthRequestBuilder.x(connectionProps);

            // The access token URL may come from the request or from _connection, because the copy
            // has already run.
            if (StringUtil.wF(connectionProps.Gq("OAuthAccessTokenUrl")))
            {
                throw new WrappedException("The attribute OAuthAccessTokenUrl is required by GetAccessToken.");
            }

            OAuthSettings oauthClient = OAuthSettings.FromRequest(connectionProps);
            // Values from FromRequest take priority; the authtoken and authkey editor inputs only
            // fill a token or secret for which wF holds.
            if (StringUtil.wF(oauthClient.Token()) && !StringUtil.wF(editor.vN("authtoken")))
                oauthClient.Token(editor.vN("authtoken"));
            if (StringUtil.wF(oauthClient.TokenSecret()) && !StringUtil.wF(editor.vN("authkey")))
                oauthClient.TokenSecret(editor.vN("authkey"));
            if (StringUtil.wF(oauthClient.Verifier()) && !StringUtil.wF(editor.vN("oauthverifier")))
                oauthClient.Token(editor.vN("oauthverifier"));
            oauthClient.SourceSettings(editor);
            OAuthConnectionHelper.ApplyScopeParameters(oauthClient, connectionProps);
            string grantType = oauthClient.GrantType();

            // For a client grant where wF holds for both User and OtherOptions, OtherOptions is
            // set to useBasicAuthToGetToken.
            if (LikeMatcher.M(grantType, "client") && StringUtil.wF(oauthClient.User()) && StringUtil.wF(oauthClient.OtherOptions()))
                oauthClient.OtherOptions("useBasicAuthToGetToken");

            // For a refresh grant, AccessTokenUrl is replaced by the AS result of
            // OAuthRefreshTokenURL and the current AccessTokenUrl.
            if (StringUtil.Ay(grantType, "refresh"))
            {
                String refreshTokenURL = StringUtil.AS(connectionProps.Gq("OAuthRefreshTokenURL"), oauthClient.AccessTokenUrl());
                oauthClient.AccessTokenUrl(refreshTokenURL);
            }

            // The mode is upper-cased, so an input of "web" compares equal to "WEB" below.
            String authMode = StringUtil.AS(editor.vN("AuthMode"), "APP").ToUpper();

            // UsePKCE is read through Ax with false as the second argument, and a refresh grant
            // never acts as a PKCE client.
            bool actingAsPKCEClient = StringUtil.Ax(connectionProps.Gq("UsePKCE"), false) && !StringUtil.Ay(grantType, "refresh");
            if (actingAsPKCEClient)
            {
                oauthClient.SkipValidation(true);
                String pkceVerifier = connectionProps.Gq("PKCEVerifier");
                // AuthorizationUrlOperation outputs a PKCEVerifier when PKCE is on. WEB mode
                // requires that verifier back here, while other modes pass it on only when one is
                // present.
                if (authMode.Equals("WEB"))
                {
                    if (StringUtil.wF(pkceVerifier))
                        throw new WrappedException("PKCEVerifier is required when getting access tokens with UsePKCE=true");
                    oauthClient.CodeVerifier(pkceVerifier);
                }
                else
                {
                    if (!StringUtil.wF(pkceVerifier))
                    {
                        oauthClient.CodeVerifier(pkceVerifier);
                    }
                }
            }

            // The three paths work as follows. If x is true, V runs. APP mode with a grant other
            // than client uses R with 1. Everything else uses R with 0. For example, AuthMode WEB
            // with grant CODE goes to R with 0, and so does APP with CLIENT.
            if (cachedValuesAreValid)
            {
                OAuthRequestBuilder.V(oauthClient, editor, true);
            }
            else if (authMode.Equals("APP") && !LikeMatcher.M(grantType, "client"))
            {
                // Password grants skip the HTTP context probe; any other grant in APP mode throws
                // when a context is live.
                if (!LikeMatcher.M(grantType, "password") && IsHttpContextAvailable())
                {
                    throw new CdcException("OAuth", "HTTP context should be null when App mode is set.");
                }
                else
                    OAuthRequestBuilder.R(oauthClient, editor, true, 1);
            }
            else
            {
                OAuthRequestBuilder.R(oauthClient, editor, true, 0);
            }
            // Token and secret are written only when wF does not hold for them.
            if (!StringUtil.wF(oauthClient.Token()))
                editor.bm("OAuthAccessToken", oauthClient.Token());
            if (!StringUtil.wF(oauthClient.TokenSecret()))
                editor.bm("OAuthAccessTokenSecret", oauthClient.TokenSecret());
            // expires_in becomes ExpiresIn and refresh_token becomes OAuthRefreshToken; any other
            // key is prefixed, so token_type becomes OAuthParam:token_type.
            KeyEnumerator keys = oauthClient.Parameters().e();
            while (keys.NN())
            {
                String strKey = (String) keys.NP();
                if (LikeMatcher.M(strKey, "expires_in"))
                    editor.bm("ExpiresIn", (String) oauthClient.Parameters().U(strKey));
                else if (LikeMatcher.M(strKey, "refresh_token"))
                    editor.bm("OAuthRefreshToken", (String) oauthClient.Parameters().U(strKey));
                else
                    editor.bm("OAuthParam:" + strKey, (String) oauthClient.Parameters().U(strKey));
            }
            // Ni runs after all outputs are written.
            editor.Ni();
        }
        /// <summary>
        /// Locates System.Web by partial name and builds an assembly-qualified HttpContext type
        /// name from the runtime version and the assembly's public key token. Any exception along
        /// the way, such as System.Web not being found, yields false.
        /// </summary>
        private bool IsHttpContextAvailable()
        {
            try
            {
                var asm = System.Reflection.Assembly.LoadWithPartialName("System.Web");
                byte[] pubKey = asm.GetName().GetPublicKeyToken();
                StringBuilder sb = new StringBuilder();
                // Each token byte becomes two lowercase hex digits, so an 8-byte token gives 16
                // characters.
                for (int i = 0; i < pubKey.Length; i++)
                    sb.Append(pubKey[i].ToString("x2"));

                // With Environment.Version 4.0 this produces Version=4.0.0.0. If Type.GetType
                // finds no such type it returns null, and the next line then throws into the
                // catch.
                string type = String.Concat("System.Web.HttpContext, System.Web, Version=", Environment.Version.Major, ".", Environment.Version.Minor, ".0.0, Culture=neutral, PublicKeyToken=", sb.ToString());
                Type httpCtx = Type.GetType(type);
                PropertyInfo curProp = httpCtx.GetProperty("Current");
                object curHandler = curProp.GetValue(null, null);
                // A null Current makes the Equals call throw NullReferenceException, which the
                // catch turns into false; a non-null value returns true.
                return (!curHandler.Equals(null));
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
