/*
 * Runs the access-token step of an OAuth exchange on the settings object held by the context.
 * Handle checks and defaults a fixed series of settings, then builds an OAuthClientRequest from
 * those settings and fills gaps in it from context values. It then hands the request to
 * OAuthRequestHelper. Finally it copies the tokens, expiry and other response entries back into
 * the context and calls context.gq. The request is built only after every default has been
 * written, so it sees the completed settings. IsHttpContextPresent looks up the current web
 * request context by reflection, so App mode can refuse to run inside a web request.
 */
using System;
using System.Data.Common;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace QueryRewriting
{
    /// <summary>
    /// Has no fields; all state lives in the OAuthContext passed to Handle.
    /// </summary>
    internal class AccessTokenHandler : IOperation
    {
        
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string GetDescription()
        {
            string description = "";
            return description;
        }
        
        public void Handle(OAuthContext context)
        {
            OAuthSettings settings = context.gE();
            
            Compare.PZ(context.gP(), settings, false);
            OAuthSessionHelper.y(context, settings);
            
            // Each guard of this shape throws InvalidSettingException unless one of its Compare
            // tests passes. The first test takes the value alone, and the rest pair it with the
            // literal values that are accepted.
            if (!( Compare.yO(settings.XD("OAuthVersion")) || Compare.sm(settings.XD("OAuthVersion"), "1.0") || Compare.sm(settings.XD("OAuthVersion"), "2.0") ))
                throw new InvalidSettingException("OAuthVersion should be set to one of these values: 1.0,2.0");
            // Defaulted settings follow this pattern: when the first test passes, aC writes the
            // default; otherwise one of the paired literals must match. The else branch repeats
            // the if test, so inside it only the literal comparisons decide.
            if ( Compare.yO(settings.XD("SignMethod")) )
                settings.aC("SignMethod", "HMAC-SHA1");
            else if (!( Compare.yO(settings.XD("SignMethod")) || Compare.sm(settings.XD("SignMethod"), "HMAC-SHA1") || Compare.sm(settings.XD("SignMethod"), "HMAC-SHA256") || Compare.sm(settings.XD("SignMethod"), "RSA-SHA1") || Compare.sm(settings.XD("SignMethod"), "PLAINTEXT") ))
                throw new InvalidSettingException("SignMethod should be set to one of these values: HMAC-SHA1,PLAINTEXT");
            // GrantType is only checked here and gets no default.
            if (!( Compare.yO(settings.XD("GrantType")) || Compare.sm(settings.XD("GrantType"), "CODE") || Compare.sm(settings.XD("GrantType"), "PASSWORD") || Compare.sm(settings.XD("GrantType"), "CLIENT") || Compare.sm(settings.XD("GrantType"), "REFRESH")|| Compare.sm(settings.XD("GrantType"), "SAML_1") ))
                throw new InvalidSettingException("GrantType should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH, SAML_1");
            // The timeout defaults to "60" and is not range-checked.
            if ( Compare.yO(settings.XD("timeout")) )
                settings.aC("timeout", "60");
            if ( Compare.yO(settings.XD("proxy_auto")) )
                settings.aC("proxy_auto", "FALSE");
            else if (!( Compare.yO(settings.XD("proxy_auto")) || Compare.sm(settings.XD("proxy_auto"), "TRUE") || Compare.sm(settings.XD("proxy_auto"), "FALSE") ))
                throw new InvalidSettingException("proxy_auto should be set to one of these values: TRUE,FALSE");
            if ( Compare.yO(settings.XD("")) )
                settings.aC("proxy_authscheme", "BASIC");
            else if (!( Compare.yO(settings.XD("")) || Compare.sm(settings.XD(""), "BASIC") || Compare.sm(settings.XD(""), "DIGEST") || Compare.sm(settings.XD(""), "PROPRIETARY") || Compare.sm(settings.XD(""), "NONE") || Compare.sm(settings.XD(""), "NTLM") || Compare.sm(settings.XD(""),  "NEGOTIATE")))
                throw new InvalidSettingException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            if ( Compare.yO(settings.XD("proxy_ssltype")) )
                settings.aC("proxy_ssltype", "AUTO");
            else if (!( Compare.yO(settings.XD("proxy_ssltype")) || Compare.sm(settings.XD("proxy_ssltype"), "AUTO") || Compare.sm(settings.XD("proxy_ssltype"), "ALWAYS") || Compare.sm(settings.XD("proxy_ssltype"), "NEVER") || Compare.sm(settings.XD("proxy_ssltype"), "TUNNEL") ))
                throw new InvalidSettingException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            if ( Compare.yO(settings.XD("firewall_type")) )
                settings.aC("firewall_type", "NONE");
            else if (!( Compare.yO(settings.XD("firewall_type")) || Compare.sm(settings.XD("firewall_type"), "NONE") || Compare.sm(settings.XD("firewall_type"), "TUNNEL") || Compare.sm(settings.XD("firewall_type"), "SOCKS4") || Compare.sm(settings.XD("firewall_type"), "SOCKS5") ))
                throw new InvalidSettingException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
            // This lower-case key is defaulted on its own and is not checked against a list.
            if ( Compare.yO(settings.XD("granttype")) )
                settings.aC("granttype", "CODE");

            OAuthRequestHelper.I(settings);
            
            // Decides at the branch below whether the request goes through the custom path or the
            // auth-mode path.
            bool customFlow = OAuthRequestHelper.n(settings);

            // The URL is required only after the helper calls above and before the request is
            // built from settings.
            if ( Compare.yO(settings.XD("OAuthAccessTokenUrl")) )
                throw new InvalidSettingException("The attribute OAuthAccessTokenUrl is required by GetAccessToken.");

            // Built from the settings as they stand after every default above has been written.
            OAuthClientRequest request = OAuthClientRequest.ab(settings);
              
            // A context value is copied in only when the test passes for the request's current
            // value and fails for the context value. Otherwise the request keeps what it already
            // has.
            if (Compare.yO(request.pH()) && !Compare.yO(context.Mf("authtoken")))
            {
                request.z(context.Mf("authtoken"));
            }
            if (Compare.yO(request.pn()) && !Compare.yO(context.Mf("authkey")))
            {
                request.uq(context.Mf("authkey"));
            }
            if (Compare.yO(request.G()) && !Compare.yO(context.Mf("oauthverifier")))
            {
                request.z(context.Mf("oauthverifier"));
            }
            request.ad(context);
            
            OAuthSessionHelper.d(request, settings);
            
            string grantType = request.pC();
            if ((StringUtil.Yq(grantType, "client")) && Compare.yO(request.b()) && Compare.yO(request.HY()))
            {
                request.Pr("useBasicAuthToGetToken");
            }
            // For a refresh grant, Compare.sV chooses between OAuthRefreshTokenURL and the
            // request's current value, and the result is handed to request.u.
            if (Compare.sm(grantType, "refresh"))
            {
                string refreshUrl = Compare.sV(settings.XD("OAuthRefreshTokenURL"), request.H());
                request.u(refreshUrl);
            }
            // The value is upper-cased, so "web" or "App" from the caller still match the WEB and
            // APP comparisons below.
            string authMode = Compare.sV(context.Mf("AuthMode"), "APP").ToUpper();
            // PKCE is never applied to refresh grants, whatever UsePKCE says.
            bool usePkce = (Compare.st(settings.XD("UsePKCE"), false)) && (!Compare.sm(grantType, "refresh"));
            if (usePkce )
            {
                request.uP(true);
                string verifier = settings.XD("PKCEVerifier");
                // WEB mode requires a caller-supplied verifier and throws without one. Any other
                // mode passes a verifier only when one is given and otherwise leaves the request
                // as is.
                if (authMode.Equals("WEB"))
                {
                    if (Compare.yO(verifier))
                    {
                        throw new InvalidSettingException("PKCEVerifier is required when getting access tokens with UsePKCE=true");
                    }
                    request.ua(verifier);
                }
                else
                {
                    if (!Compare.yO(verifier))
                    {
                        request.ua(verifier);
                    }
                }

            }
            // A custom flow skips all auth-mode handling, including the HTTP context check.
            if (customFlow)
            {
                OAuthRequestHelper.n(request, context, true);
            }
            else
            {
                // The last argument is 1 only for APP mode with a grant other than client. For
                // example, APP+password gives 1 with no context check, APP+code gives 1 but throws
                // inside a web request, and APP+client or WEB gives 0.
                if (authMode.Equals("APP") && !StringUtil.Yq(grantType, "client"))
                {
                    if (!StringUtil.Yq(grantType, "password") && IsHttpContextPresent())
                    {
                        throw new ConnectorException("OAuth", "HTTP context should be null when App mode is set.");
                    }
                    OAuthRequestHelper.s(request, context, true, 1);
                }
                else
                {
                    OAuthRequestHelper.s(request, context, true, 0);
                }
            }
            
            // Outputs are written only from request values that fail the Compare test, so an
            // existing context entry is not overwritten in the other case.
            if (!Compare.yO(request.pH()))
                context.aD("OAuthAccessToken", request.pH());
            if (!Compare.yO(request.pn()))
                context.aD("OAuthAccessTokenSecret", request.pn());
            
            // Walks the response entries: expires_in maps to ExpiresIn and refresh_token to
            // OAuthRefreshToken. Any other key is forwarded through OAuthSessionHelper.y only when
            // OAuthSessionHelper.m(context) passes.
            DictionaryCursor cursor = request.pj().n();
            while (cursor.KD())
            {
                string key = (string)cursor.gZ();
                if (StringUtil.Yq(key, "expires_in"))
                {
                    context.aD("ExpiresIn", (string)request.pj().k(key));
                }
                else if (StringUtil.Yq(key, "refresh_token"))
                {
                    context.aD("OAuthRefreshToken", (string)request.pj().k(key));
                }
                else if (OAuthSessionHelper.m(context))
                {
                    OAuthSessionHelper.y(context, key, (string)request.pj().k(key));
                }
            }
            // Reached only on success; any exception above skips this call.
            context.gq();
        }

        private bool IsHttpContextPresent()
        {
            try
            {
                System.Reflection.Assembly webAssembly = System.Reflection.Assembly.LoadWithPartialName("System.Web");
                byte[] keyToken = webAssembly.GetName().GetPublicKeyToken();
                StringBuilder tokenText = new StringBuilder();
                for (int i = 0; i < keyToken.Length; i++)
                {
                    tokenText.Append(keyToken[i].ToString("x2"));
                }

                string typeName = "System.Web.HttpContext, System.Web, Version=" + System.Environment.Version.Major + "." + System.Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + tokenText.ToString();
                Type contextType = Type.GetType(typeName);

                PropertyInfo currentProperty = contextType.GetProperty("Current");
                object current = currentProperty.GetValue(null, null);
                return current != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
