/*
 * Obtains a Graph API OAuth access token and reports it along with its lifetime. RV returns the
 * rsb:info description, and dC configures a qdu object from the input and runs the token request
 * through qdW.X. When the returned lifetime is under a day and extension is requested with client
 * credentials, dC runs a second exchange request on the same object. The token and an ExpiresIn
 * value then go to input.Hd, and input.jf is called last.
 */
using System;
using rsb;

namespace obrelio {
    internal class qNK : oH {
        /// <summary>
        /// Returns the rsb:info description assembled from literal fragments; no request input is
        /// read.
        /// </summary>
        public string RV() {
            qcA info = new qcA();
            info.fl("<rsb:info desc='Get access token or get new access token by refresh token.'>");
            info.fl("<input name='Scope' desc='The specific permissions request from the user.'/>");
            info.fl("<input name='Extend_Access_Token' desc='Boolean indicating whether or not to automatically extend the access token. A client_id and client_secret must also be specified for this to work. Only available for OAUTH.' default='true'/>");
            info.fl("<input name='AuthMode' desc='The mode to get auth request. If you choose the App mode. It will launch your browser and auth your account. Only available for OAUTH.' values='App,Web' def='Web'/>");
            info.fl("<input name='Auth_Type' desc='An optional parameter to pass Facebook. Set the value to rerequest to request the same permissions again if the user declined some of them.'/>");
            info.fl("<input name='verifier' desc='The verifier code.'/>");
            info.fl("<input name='client_id' desc='The client id.'/>");
            info.fl("<input name='client_secret' desc='The client secret'/>");
            info.fl("<input name='callback_url' desc='The callback URL.'/>");
            info.fl("<input name='grant_type' values='Code,Password,Client,Refresh' default='Code' desc='Authorization grant type.'/>");
            info.fl("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.fl("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            info.fl("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.fl("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            info.fl("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            info.fl("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
            info.fl("<output name='OAuthAccessToken' desc='The access token.'/>");
            info.fl("<output name='ExpiresIn' desc='The remaining lifetime on the access token.'/>");
            info.fl("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        public void dC(qWW input) {
            qdu oauth = qdu.Qj(input);
            // The configuration calls pass "2.0", the Graph v2.1 OAuth token endpoint and two
            // result texts to the oauth object before any request is made.
            oauth.s("2.0");
            oauth.Q("https://graph.facebook.com/v2.1/oauth/access_token");
            oauth.Qm("Facebook Authorization Successful!");
            oauth.QW("Facebook Authorization Failed!");
            // AuthMode is upper-cased before the comparison, so "app", "App" and "APP" all select
            // the first branch, and any other value takes the second.
            string authMode = qrM.W(input.jg("AuthMode"), "Web").ToUpper();
            if (authMode.Equals("APP"))
            {
                qNP.X(oauth, input);
                // oauth.W is given a localhost value only in App mode, and only when qrM.lx holds
                // for callback_url. The two branches also differ in the last argument to qdW.X, 1
                // versus 0.
                if (qrM.lx(input.jg("callback_url")))
                {
                    oauth.W("http://localhost/");
                }
                qdW.X(oauth, input, true, 1);
            } else {
                qdW.X(oauth, input, true, 0);
            }
            // expires_at stays 0 when the response has no "expires" entry, so a missing lifetime
            // counts as under a day below. int.Parse throws FormatException on non-numeric text
            // and OverflowException beyond the Int32 range.
            int expires_at = 0;
            if (oauth.lj().ContainsKey("expires"))
            {
                expires_at = int.Parse((string)(oauth.lj().c("expires")));
            }
            // 86400 is one day in seconds (24 × 60 × 60). The extension path is taken only when
            // Extend_Access_Token is given and the lifetime is below that; otherwise the else
            // branch sets ExpiresIn to 3600.
            if (!qrM.lx(input.jg("Extend_Access_Token")) && expires_at < 86400)
            {
                // Accepted values are "true", "t" and "1" in any letter case. Anything else, or a
                // missing client_id or client_secret, skips the exchange and sets no ExpiresIn at
                // this point.
                string bExtendAT = input.jg("Extend_Access_Token").ToLower();
                if ((bExtendAT.Equals("true") || bExtendAT.Equals("t") || bExtendAT.Equals("1")) && !qrM.lx(input.jg("client_id")) && !qrM.lx(input.jg("client_secret")))
                {
                    oauth.k("");
                    // The exchange reuses the same oauth object: fb_exchange_token carries
                    // oauth.E() from the first request, and grant_type is switched before the
                    // second qdW.X call.
                    oauth.lj().i("fb_exchange_token", oauth.E());
                    oauth.lj().i("grant_type", "fb_exchange_token");
                    qdW.X(oauth, input, true, 0);
                    // 60 × 60 × 24 × 60 = 5184000, which is sixty days in seconds.
                    input.Hd("ExpiresIn", 60 * 60 * 24 * 60 + "");
                }
            } else {
                input.Hd("ExpiresIn", 60 * 60 + "");
            }
            input.Hd("OAuthAccessToken", oauth.E());
            // Runs after the defaults above, so an "expires" entry in the final response leads to
            // one more input.Hd call for ExpiresIn, with the response's own text.
            qMi responseParams = oauth.lj();
            if (responseParams != null && responseParams.O() > 0)
            {
                qML keys = responseParams.W();
                while (keys.jS()) {
                    string key = (string)keys.je();
                    if (key.Equals("expires"))
                    {
                        input.Hd("ExpiresIn", (string)(responseParams.c(key)));
                    }
                }
            }
            input.jf();
        }	
    }
}
