/*
 * Produces the user authorization URL for an OAuth flow. WriteReport copies editor.Na into a
 * settings node through GK, then validates and defaults the enumerated options. Next it fills gaps
 * from the _connection object, runs OAuthRequestBuilder.M and returns with no output when x
 * reports true. Otherwise it requires an authorization URL and a client id, builds OAuthSettings
 * and gets the URL from OAuthRequestBuilder.I. It writes the URL, token, secret, PKCE verifier
 * and, for OAuth 1.0, each parameter through editor.bm before Ni.
 */
using System;
using System.Net.Mail;
namespace QueryEngine
{
    class AuthorizationUrlOperation : IReportWriter
    {
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public String GetReport()
        {
            string tableName = "";
            return tableName;
        }

        public void WriteReport(IDocumentEditor editor)
        {
            IDocumentNode connectionProps = editor.Ny();
            connectionProps.GK(editor.Na());
            if (!StringUtil.wF(connectionProps.Gq("OAuthVersion")) && !StringUtil.Ay(connectionProps.Gq("OAuthVersion"), "1.0") && !StringUtil.Ay(connectionProps.Gq("OAuthVersion"), "2.0"))
                throw new WrappedException("OAuthVersion should be set to one of these values: 1.0,2.0");
            // Accepted SignMethod values are HMAC-SHA1, HMAC-SHA256, RSA-SHA1 and PLAINTEXT; when
            // wF holds, HMAC-SHA1 is stored.
            if (StringUtil.wF(connectionProps.Gq("SignMethod")))
            {
                connectionProps.DK("SignMethod", "HMAC-SHA1");
            }
            else if (!StringUtil.wF(connectionProps.Gq("SignMethod")) && !StringUtil.Ay(connectionProps.Gq("SignMethod"), "HMAC-SHA1") && (!StringUtil.Ay(connectionProps.Gq("SignMethod"), "HMAC-SHA256") && !StringUtil.Ay(connectionProps.Gq("SignMethod"), "RSA-SHA1")) && !StringUtil.Ay(connectionProps.Gq("SignMethod"), "PLAINTEXT"))
                throw new WrappedException("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
            // ResponseType defaults to CODE and otherwise must be CODE or IMPLICIT; unlike the
            // other checks, a bad value raises CdcException.
            if (StringUtil.wF(connectionProps.Gq("ResponseType")))
            {
                connectionProps.DK("ResponseType", "CODE");
            }
            else if (!StringUtil.wF(connectionProps.Gq("ResponseType")) && !StringUtil.Ay(connectionProps.Gq("ResponseType"), "CODE") && !StringUtil.Ay(connectionProps.Gq("ResponseType"), "IMPLICIT"))
                throw new CdcException("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
            if (StringUtil.wF(connectionProps.Gq("CallbackUrl")))
                connectionProps.DK("CallbackUrl", "http://127.0.0.1/");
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
           // Connection values are copied only after the checks above, so those checks see only
           // what GK put into the node and the defaults stored here.
           OAuthConnectionHelper.CopyConnectionSettings(editor, connectionProps);
            OAuthRequestBuilder.M(connectionProps);
            bool cachedValuesAreValid = OAuthRequestBuilder.x(connectionProps);

            // When x reports true the method returns early, without writing a url output or
            // calling Ni.
            if (cachedValuesAreValid)
                return;
            if (StringUtil.wF(connectionProps.Gq("OAuthAuthorizationUrl")))
            {
                throw new CdcException("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
            }
            // A client id under either OAuthClientId or client_id is enough; only when wF holds
            // for both does the operation fail.
            if (StringUtil.wF(connectionProps.Gq("OAuthClientId")) && StringUtil.wF(connectionProps.Gq("client_id")))
            {
                throw new CdcException("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");
            }

            OAuthSettings oauthClient = OAuthSettings.FromRequest(connectionProps);
            oauthClient.SourceSettings(editor);
            bool pkceSet = false;
            // With PKCE on, validation is skipped and pkceSet is remembered, so the verifier is
            // written out after the URL is built.
            if (StringUtil.Ax(connectionProps.Gq("UsePKCE"), false))
            {
                oauthClient.SkipValidation(true);
                pkceSet = true;
            }

            OAuthConnectionHelper.ApplyScopeParameters(oauthClient, connectionProps);
            String authURL = OAuthRequestBuilder.I(oauthClient, editor, true);
            editor.bm("url", authURL);
            if (!StringUtil.wF(oauthClient.Token()))
                editor.bm("AuthToken", oauthClient.Token());
            if (!StringUtil.wF(oauthClient.TokenSecret()))
                editor.bm("AuthKey", oauthClient.TokenSecret());
            // This verifier output is what AccessTokenOperation requires back as PKCEVerifier in
            // WEB mode.
            if (pkceSet)
                editor.bm("PKCEVerifier", oauthClient.CodeVerifier());
            // Parameters are echoed only for OAuth 1.0; Equals is an exact, case-sensitive string
            // match.
            if (connectionProps.Gq("OAuthVersion").Equals("1.0"))
            {
                KeyEnumerator keys = oauthClient.Parameters().e();
                while (keys.NN())
                {
                    String strKey = (String) keys.NP();
                    // A key with a colon after its first character is passed through LikeMatcher.F
                    // with the index just past that colon before it is written.
                    if (strKey.IndexOf(':') > 0)
                        strKey = LikeMatcher.F(strKey, strKey.IndexOf(':') + 1);
                    editor.bm("OAuthParam:" + strKey, (String) oauthClient.Parameters().U(strKey));
                }
            }

            // Ni runs once all outputs are written.
            editor.Ni();
        }
    }
}
