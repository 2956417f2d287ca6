/*
 * Produces the user authorization URL from the settings object held by the context. It first
 * passes context.gP() to settings.XS, then checks and defaults the settings. If
 * OAuthRequestHelper.n reports a custom flow, it returns at once and writes nothing to the
 * context. Otherwise it checks the required attributes, builds a request from settings and gets
 * the URL from OAuthRequestHelper.I. It then stores url, AuthToken, AuthKey, PKCEVerifier and, for
 * version 1.0, response entries in the context before calling context.gq.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal class AuthorizationUrlHandler : IOperation
    {
        
        public string GetDescription()
        {
            string description = "";
            return description;
        }
        
        public void Handle(OAuthContext context)
        {
            OAuthSettings settings = context.gE();
            
            settings.XS(context.gP());
            
            // The version is checked here before OAuthSessionHelper.y runs, the reverse of the
            // order in the token handler.
            if (!( Compare.yO(settings.XD("OAuthVersion")) || Compare.sm(settings.XD("OAuthVersion"), "1.0") || Compare.sm(settings.XD("OAuthVersion"), "2.0") ))
                throw new InvalidSettingException("OAuthVersion should be set to one of these values: 1.0,2.0");

            OAuthSessionHelper.y(context, settings);
            
            if ( Compare.yO(settings.XD("SignMethod")) )
                settings.aC("SignMethod", "HMAC-SHA1");
            else if (!( Compare.yO(settings.XD("SignMethod")) || Compare.sm(settings.XD("SignMethod"), "HMAC-SHA1") || Compare.sm(settings.XD("SignMethod"), "HMAC-SHA256") || Compare.sm(settings.XD("SignMethod"), "RSA-SHA1") || Compare.sm(settings.XD("SignMethod"), "PLAINTEXT") ))
                throw new InvalidSettingException("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
            // A bad ResponseType throws ConnectorException, not InvalidSettingException, so
            // callers that catch only one of the two types see a difference.
            if ( Compare.yO(settings.XD("ResponseType")) )
                settings.aC("ResponseType", "CODE");
            else if (!( Compare.yO(settings.XD("ResponseType")) || Compare.sm(settings.XD("ResponseType"), "CODE") || Compare.sm(settings.XD("ResponseType"), "IMPLICIT") ))
                throw new ConnectorException("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
            // Without a callback, a loopback address is used.
            if ( Compare.yO(settings.XD("CallbackUrl")) )
                settings.aC("CallbackUrl", "http://127.0.0.1/");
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
                
            OAuthRequestHelper.I(settings);
            bool customFlow = OAuthRequestHelper.n(settings);

            // The custom path returns before url is set and before context.gq is called.
            if (customFlow)
            {
                return;
            }
            else
            {
                if (Compare.yO(settings.XD("OAuthAuthorizationUrl")))
                    throw new ConnectorException("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");

                // Throws only when the test passes for both OAuthClientId and client_id; one key
                // failing it is enough to continue.
                if (Compare.yO(settings.XD("OAuthClientId")) && Compare.yO(settings.XD("client_id")))
                    throw new ConnectorException("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");

                OAuthClientRequest request = OAuthClientRequest.ab(settings);

                request.ad(context);
                // No grant type is involved here, so PKCE has no refresh exclusion. The verifier
                // the request ends up with is published as PKCEVerifier, the name the token
                // handler reads from its settings.
                bool usePkce = Compare.st(settings.XD("UsePKCE"), false);
                if (usePkce)
                {
                    request.uP(true);
                }
                OAuthSessionHelper.d(request, settings);
                string url = OAuthRequestHelper.I(request, context, true);
                context.aD("url", url);
                // AuthToken is written only when OAuthVersion is not "2.0", while AuthKey is
                // written for any version.
                if ((!Compare.yO(request.pH())) && (!settings.XD("OAuthVersion").Equals("2.0")))
                    context.aD("AuthToken", request.pH());
                if (!Compare.yO(request.pn()))
                    context.aD("AuthKey", request.pn());
                if (usePkce)
                {
                    context.aD("PKCEVerifier", request.pm());
                }
                // For version 1.0, each response entry is forwarded through OAuthSessionHelper.y.
                // A name with a colon after position 0 is first passed to StringUtil.YE with the
                // index just past the colon; for "ns:tok" that index is 3.
                if (settings.XD("OAuthVersion").Equals("1.0") && OAuthSessionHelper.m(context))
                {
                    DictionaryCursor cursor = request.pj().n();
                    while (cursor.KD())
                    {
                        String name = (string)cursor.gZ();
                        if (name.IndexOf(':') > 0) name = StringUtil.YE(name, name.IndexOf(':') + 1);
                        OAuthSessionHelper.y(context, name, (string)request.pj().k(name));
                    }
                }
                context.gq();
            }
        }

    }
}
