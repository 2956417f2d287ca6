/*
 * Validates raw context values for the access-token step by reading context.Mf directly rather
 * than a settings object. It builds an OAuthClientRequest from the context, fills defaults on the
 * request itself, and passes it to OAuthRequestHelper.s with false as the third argument. The last
 * argument is 1 in APP mode (the default) and 0 otherwise. APP mode throws ConnectorException when
 * a web request context is present, whatever the grant type. Nothing is read back from the request
 * afterwards.
 */
using System;
using System.Data.Common;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace QueryRewriting
{
    internal class AccessTokenValidator : IOperation
    {
        
        public string GetDescription()
        {
            string description = "";
            return description;
        }
        
        public void Handle(OAuthContext context)
        {
            
            // Only access_token_url is mandatory. Each later guard throws unless its first test
            // passes or one of the listed literals matches.
            if (Compare.yO(context.Mf("access_token_url")))
                throw new InvalidSettingException("access_token_url is required");
            if (!( Compare.yO(context.Mf("version")) || Compare.sm(context.Mf("version"), "1.0") || Compare.sm(context.Mf("version"), "2.0") ))
                throw new InvalidSettingException("version should be set to one of these values: 1.0,2.0");
            if (!( Compare.yO(context.Mf("sign_method")) || Compare.sm(context.Mf("sign_method"), "HMAC-SHA1") || Compare.sm(context.Mf("sign_method"), "PLAINTEXT") ))
                throw new InvalidSettingException("sign_method should be set to one of these values: HMAC-SHA1,PLAINTEXT");
            if (!( Compare.yO(context.Mf("grant_type")) || Compare.sm(context.Mf("grant_type"), "CODE") || Compare.sm(context.Mf("grant_type"), "PASSWORD") || Compare.sm(context.Mf("grant_type"), "CLIENT") || Compare.sm(context.Mf("grant_type"), "REFRESH") ))
                throw new InvalidSettingException("grant_type should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH");
            if (!( Compare.yO(context.Mf("proxy_auto")) || Compare.sm(context.Mf("proxy_auto"), "TRUE") || Compare.sm(context.Mf("proxy_auto"), "FALSE") ))
                throw new InvalidSettingException("proxy_auto should be set to one of these values: TRUE,FALSE");
            if (!( Compare.yO(context.Mf("")) || Compare.sm(context.Mf(""), "BASIC") || Compare.sm(context.Mf(""), "DIGEST") || Compare.sm(context.Mf(""), "PROPRIETARY") || Compare.sm(context.Mf(""), "NONE") || Compare.sm(context.Mf(""), "NTLM") || Compare.sm(context.Mf(""),  "NEGOTIATE")))
                throw new InvalidSettingException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            if (!( Compare.yO(context.Mf("proxy_ssltype")) || Compare.sm(context.Mf("proxy_ssltype"), "AUTO") || Compare.sm(context.Mf("proxy_ssltype"), "ALWAYS") || Compare.sm(context.Mf("proxy_ssltype"), "NEVER") || Compare.sm(context.Mf("proxy_ssltype"), "TUNNEL") ))
                throw new InvalidSettingException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            if (!( Compare.yO(context.Mf("firewall_type")) || Compare.sm(context.Mf("firewall_type"), "NONE") || Compare.sm(context.Mf("firewall_type"), "TUNNEL") || Compare.sm(context.Mf("firewall_type"), "SOCKS4") || Compare.sm(context.Mf("firewall_type"), "SOCKS5") ))
                throw new InvalidSettingException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");

            // Built only after every guard has passed, so the request never starts from a rejected
            // value.
            OAuthClientRequest request = OAuthClientRequest.aO(context);

            // Defaults go on the request, not the context: each setter receives its literal only
            // when the Compare test passes for the matching getter. The literals repeat values the
            // guards above accept.
            if (Compare.yO(request.e()))
                request.n("1.0");
            if (Compare.yO(request.pC()))
                request.ux("CODE");
            if (Compare.yO(request.HL()))
                request.am("FALSE");
            if (Compare.yO(request.HK()))
                request.ar("BASIC");
            if (Compare.yO(request.Hu()))
                request.an("AUTO");
            if (Compare.yO(request.Hr()))
                request.Pd("NONE");

            // This reads the lower-case authmode key and upper-cases it, so any value other than
            // APP in any casing, for example "web", takes the 0 branch.
            string authMode = Compare.sV(context.Mf("authmode"), "APP").ToUpper();
            if (authMode.Equals("APP"))
            {
                // Unlike the settings-based handler, client and password grants get no exemption
                // from this check.
                if (IsHttpContextPresent())
                {
                    throw new ConnectorException("OAuth", "HTTP context should be null when App mode is set.");
                }
                OAuthRequestHelper.s(request, context, false, 1);
            }
            else
            {
                OAuthRequestHelper.s(request, context, false, 0);
            }

        }

        /// <summary>
        /// Same reflection lookup as in the token handler: the type name depends on the runtime
        /// version and the System.Web key token, and any exception yields false.
        /// </summary>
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
