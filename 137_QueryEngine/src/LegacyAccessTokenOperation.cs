/*
 * Older get-access-token path that reads its inputs from the editor by lowercase, underscored
 * names rather than from a settings node. WriteReport requires access_token_url and checks each
 * enumerated input against its allowed values. It then builds OAuthSettings from the editor with
 * FromSettings, fills defaults, and sends the request through OAuthRequestBuilder.R. App mode is
 * refused when IsHttpContextAvailable reports a live HTTP context. The method makes no bm or Ni
 * calls of its own.
 */
using System;
using System.Text;
using System.Data;
using System.Net.Mail;
using System.Reflection;
namespace QueryEngine
{
    class LegacyAccessTokenOperation : IReportWriter
    {
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public String GetReport()
        {
            string tableName = "";
            return tableName;
        }

        public void WriteReport(IDocumentEditor args)
        {
            OAuthSettings oauthClient;
            // access_token_url is checked before any other input, so a request missing it fails
            // here even if its other values are invalid.
            if (StringUtil.wF(args.vN("access_token_url")))
            {
                throw new WrappedException("access_token_url is required");
            }
            if (!StringUtil.wF(args.vN("version")) && !StringUtil.Ay(args.vN("version"), "1.0") && !StringUtil.Ay(args.vN("version"), "2.0"))
                throw new WrappedException("version should be set to one of these values: 1.0,2.0");
            // This path accepts only HMAC-SHA1 and PLAINTEXT for sign_method, fewer than the newer
            // operations.
            if (!StringUtil.wF(args.vN("sign_method")) && !StringUtil.Ay(args.vN("sign_method"), "HMAC-SHA1") && !StringUtil.Ay(args.vN("sign_method"), "PLAINTEXT"))
                throw new WrappedException("sign_method should be set to one of these values: HMAC-SHA1,PLAINTEXT");
            // SAML_1 is not among the accepted grant types here.
            if (!StringUtil.wF(args.vN("grant_type")) && !StringUtil.Ay(args.vN("grant_type"), "CODE") && (!StringUtil.Ay(args.vN("grant_type"), "PASSWORD") && !StringUtil.Ay(args.vN("grant_type"), "CLIENT")) && !StringUtil.Ay(args.vN("grant_type"), "REFRESH"))
                throw new WrappedException("grant_type should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH");
            if (!StringUtil.wF(args.vN("proxy_auto")) && !StringUtil.Ay(args.vN("proxy_auto"), "TRUE") && !StringUtil.Ay(args.vN("proxy_auto"), "FALSE"))
                throw new WrappedException("proxy_auto should be set to one of these values: TRUE,FALSE");
            if (!StringUtil.wF(args.vN("proxy_authscheme")) && !StringUtil.Ay(args.vN("proxy_authscheme"), "BASIC") && !StringUtil.Ay(args.vN("proxy_authscheme"), "DIGEST") && !StringUtil.Ay(args.vN("proxy_authscheme"), "PROPRIETARY") && (!StringUtil.Ay(args.vN("proxy_authscheme"), "NONE") && !StringUtil.Ay(args.vN("proxy_authscheme"), "NTLM")) && !StringUtil.Ay(args.vN("proxy_authscheme"), "NEGOTIATE"))
                throw new WrappedException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            if (!StringUtil.wF(args.vN("proxy_ssltype")) && !StringUtil.Ay(args.vN("proxy_ssltype"), "AUTO") && !StringUtil.Ay(args.vN("proxy_ssltype"), "ALWAYS") && (!StringUtil.Ay(args.vN("proxy_ssltype"), "NEVER") && !StringUtil.Ay(args.vN("proxy_ssltype"), "TUNNEL")))
                throw new WrappedException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            if (!StringUtil.wF(args.vN("firewall_type")) && !StringUtil.Ay(args.vN("firewall_type"), "NONE") && (!StringUtil.Ay(args.vN("firewall_type"), "TUNNEL") && !StringUtil.Ay(args.vN("firewall_type"), "SOCKS4")) && !StringUtil.Ay(args.vN("firewall_type"), "SOCKS5"))
                throw new WrappedException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");

            // Defaults are applied to the OAuthSettings after validation rather than to the
            // inputs. For example, an absent version becomes 1.0 and an absent grant type becomes
            // CODE.
            oauthClient = OAuthSettings.FromSettings(args);

            if (StringUtil.wF(oauthClient.Version()))
                oauthClient.Version("1.0");
            if (StringUtil.wF(oauthClient.GrantType()))
                oauthClient.GrantType("CODE");
            if (StringUtil.wF(oauthClient.ProxyAuto()))
                oauthClient.ProxyAuto("FALSE");
            if (StringUtil.wF(oauthClient.ProxyBypass()))
                oauthClient.ProxyBypass("BASIC");
            if (StringUtil.wF(oauthClient.ProxySslType()))
                oauthClient.ProxySslType("AUTO");
            if (StringUtil.wF(oauthClient.FirewallType()))
                oauthClient.FirewallType("NONE");
            // The mode input here is the lowercase key authmode, upper-cased so that "app" matches
            // APP.
            String authMode = StringUtil.AS(args.vN("authmode"), "APP").ToUpper();

            // In APP mode every grant type triggers the HTTP context probe, with no client or
            // password exemption as in AccessTokenOperation.
            if (authMode.Equals("APP"))
            {
                if (IsHttpContextAvailable())
                {
                    throw new CdcException("OAuth", "HTTP context should be null when App mode is set.");
                }
                else
                    OAuthRequestBuilder.R(oauthClient, args, false, 1);
            }
            else
            {
                // Any mode other than APP goes to R with 0; the third argument is false on both
                // paths here, where AccessTokenOperation passes true.
                OAuthRequestBuilder.R(oauthClient, args, false, 0);
            }
        }

        /// <summary>
        /// Looks up HttpContext.Current by reflection and returns true only for a non-null value; a
        /// missing assembly or type, or a null Current, ends in the catch and returns false.
        /// </summary>
        private bool IsHttpContextAvailable()
        {
            try
            {
                var asm = System.Reflection.Assembly.LoadWithPartialName("System.Web");
                byte[] pubKey = asm.GetName().GetPublicKeyToken();
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < pubKey.Length; i++)
                    sb.Append(pubKey[i].ToString("x2"));

                string type = String.Concat("System.Web.HttpContext, System.Web, Version=", Environment.Version.Major, ".", Environment.Version.Minor, ".0.0, Culture=neutral, PublicKeyToken=", sb.ToString());
                Type httpCtx = Type.GetType(type);
                PropertyInfo curProp = httpCtx.GetProperty("Current");
                object curHandler = curProp.GetValue(null, null);

                return (!curHandler.Equals(null));
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
