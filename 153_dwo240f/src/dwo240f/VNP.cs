/*
 * Shared helpers for the HTTP operations. Descriptor fragments (E, l, K, dxz, dxy) are
 * concatenated into each operation's Info. Q rejects bad enumerated inputs before any request. y
 * copies the input item into a request; a rewrites followredirects=NOTHROW on that copy and
 * reports it, and S later tells whether a failed send ended with a 300–399 BB() so the caller may
 * swallow the error. H builds the VJ connection from the request. j and n publish cookie and
 * header collections as outputs, and R turns the content into the rss:guid value.
 */
using System;
using System.Linq;
using System.Text;
using MelmeTro;
using dwo240f;
	
namespace dwo240f
{
    internal sealed class VNP
    {
        /* Common HTTP inputs and outputs */
        public static String E;

        /* HTTP input */
        public static String l = "<input name=user            desc='The username to authenticate with if the authscheme parameter is set to something other than None.' />" +
                              "<input name=password        desc='The password to authenticate with if the authscheme parameter is set to something other than None.' />" +
                              "<input name=authscheme      desc='The authorization mechanism to use. Only relevant if user and password are provided. Valid values are BASIC, DIGEST, and NTLM. Default is BASIC.' />";

        /* Oauth input */
        public static String K = "<input name='version' desc='The OAuth version. Use OAuth to authorize the request. Default is Disabled. Valid values are Disabled,1.0,and 2.0. Default is Disabled' />" +
                        "<input name='token' desc='The request token for OAuth.'/>" +
                        "<input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/>" +
                        "<input name='sign_method' desc='The signature method used to calculate the signature for OAuth 1.0. Valid values are MAC-SHA1 and PLAINTEXT. Default is HMAC-SHA1' />" +
                        "<input name='client_id' desc='The client Id. OAuth 1.0 only.'/>" +
                        "<input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>" ;

        /* HTTP http action methodinput */
        public static String dxz = "<input name=paramname#  desc='The name for each parameter to pass with the request.'/>" +
                    "<input name=paramvalue# desc='The value for each parameter to pass with the request.'/>";


        /// <summary>
        /// These outputs describe what j, n and the callers' SetOutput calls write: statuscode,
        /// content, cookie:*, allcookies and header:*.
        /// </summary>
        public static String dxy = "<output name=statuscode     desc='The HTTP status code returned from the request.' /><output name=content        desc='The content of the HTTP response.' />" +
                             "<output name=cookie:*       desc='The cookies returned with the response.' />" + 
                             "<output name=allcookies     desc='All of the cookies from the response, returned as a single string.' />" + 
                             "<output name=header:*       desc='The headers returned with the response.' />";

        /// <summary>
        /// This string is used only inside E. It adds the ssl namespace, the proxy, firewall,
        /// certificate and logging inputs, and the ssl:issuer and ssl:subject outputs.
        /// </summary>
        private static String connectionInputs = "<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />" +
                             "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout. Default is 60' />" +
                             "<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request. Source is proxy_server' />" +
                             "<input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java. Source is proxy_auto. Valid values are TRUE and FALSE. Default is FALSE' />" +
                             "<input name='proxy_port'        desc='The port number of the proxy server. Source is proxy_port' />" +
                             "<input name='proxy_user'        desc='The user Id used to authenticate with the proxy server. Source is proxy_user' />" +
                             "<input name='proxy_password'    desc='The password used to authenticate with the proxy server. Source is proxy_password' />" +
                             "<input name='proxy_authscheme'  desc='The authentication scheme of the proxy server. Valid values are BASIC,DIGEST,PROPRIETARY,NONE,NTLM, and NEGOTIATE. Default is BASIC' />" +
                             "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
                             "<input name='proxy_ssltype'     desc='The SSL type of the proxy server. Valid value are AUTO, ALWAYS, NEVER, and TUNNEL. Default is AUTO' />" +
                             "<input name='firewall_server'   desc='The IP address or host name of the firewall. Source is firewall_host' />" +
                             "<input name='firewall_port'     desc='The port number of the firewall. Source is firewall_port' />" +
                             "<input name='firewall_user'     desc='The user Id used to authenticate with the firewall. Source is firewall_user' />" +
                             "<input name='firewall_password' desc='The password used to authenticate with the firewall. Source is firewall_password' />" +
                             "<input name='firewall_type'     desc='The type of the firewall. Source is firewall_type. Valid values are NONE,TUNNEL,SOCKS4,and SOCKS5. Default is NONE' />" +
                             "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/>" +
                             "<input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>" +
                             "<input name=internalconfig#     desc='Sets an internal configuration setting.'/>" +
                             "<input name='charset'           desc='The charset of the exchanged/transferred data. Default is UTF-8' />" +
                             "<input name=httpversion      desc='Version of the HTTP protocol to use. Valid values are 1.0 and 1.1. Default is 1.1' />" +
                             "<input name=cookie:*         desc='Any cookies to add to the request.' />" +
                             "<input name=followredirects  desc='Whether or not to follow HTTP redirects. Valid values are TRUE and FALSE. Default is TRUE.' />" +
                             "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted. Default is TRUSTED' />" +
                             "<input name='sslclientcert'     desc='The name of the certificate store for the client certificate.' />" +
                             "<input name='sslclientcerttype' desc='The store type of the client certificate. Valid values are USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P7BFILE,P7BBLOB,SSHPUBLIC_KEY_FILE,PPKFILE,PPKBLOB,XMLFILE,and XMLBLOB' />" +
                             "<input name='sslclientcertpassword' desc='The password of the client certificate.' />" +
                             "<input name='sslclientcertsubject' desc='The subject of the client certificate. Using an asterisk will find the first certificate in the store.' />" +
                             "<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>" +
                             "<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>" +
                             "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />" +
                             "<output name=ssl:subject         desc='The subject of the SSL certificate.' />";

        /// <summary>
        /// Static field initializers run before this body, so connectionInputs and dxy are already
        /// set when E is assembled once for the whole type.
        /// </summary>
        static VNP()
        {
            E = qu.o("http") + qu.n("http", "header") + qu.n("http", "cookie") + connectionInputs + dxy;
        }

      
        /// <summary>
        /// Validates the inputs in a fixed order and stops at the first failure with an EM. Each
        /// enumerated input passes when LA.Gh is true for it or when LA.NL pairs it with one of the
        /// listed words.
        /// </summary>
        public static void Q(RSBContext rsbContext)
        {
            String sSslClientCertType;
            // url is the only input that must be present; every other check below accepts an input
            // that LA.Gh flags.
            if (LA.Gh(rsbContext.GetInput("url")))
            {
                throw new EM("URL is requireed");
            }


            if (!(LA.Gh(rsbContext.GetInput("proxy_ssltype")) || LA.NL(rsbContext.GetInput("proxy_ssltype"), "AUTO") || LA.NL(rsbContext.GetInput("proxy_ssltype"), "ALWAYS") || LA.NL(rsbContext.GetInput("proxy_ssltype"), "NEVER") || LA.NL(rsbContext.GetInput("proxy_ssltype"), "TUNNEL")))
            {
                throw new EM("ProxySSLType should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            }


            if (!(LA.Gh(rsbContext.GetInput("proxy_authscheme")) || LA.NL(rsbContext.GetInput("proxy_authscheme"), "BASIC") || LA.NL(rsbContext.GetInput("proxy_authscheme"), "DIGEST") || LA.NL(rsbContext.GetInput("proxy_authscheme"), "PROPRIETARY") || LA.NL(rsbContext.GetInput("proxy_authscheme"), "NONE") || LA.NL(rsbContext.GetInput("proxy_authscheme"), "NTLM") || LA.NL(rsbContext.GetInput("proxy_authscheme"), "NEGOTIATE")))
            {
                throw new EM("ProxAuthScheme should be set to one of these values: BASIC, DIGEST, PROPRIETARY, NONE, NTLM, NEGOTIATE");
            }


            if (!(LA.Gh(rsbContext.GetInput("proxy_auto")) || LA.NL(rsbContext.GetInput("proxy_auto"), "TRUE") || LA.NL(rsbContext.GetInput("proxy_auto"), "FALSE")))
            {
                throw new EM("ProxyAuto should be set to one of these values: TRUE,FALSE");
            }


            if (!(LA.Gh(rsbContext.GetInput("firewall_type")) || LA.NL(rsbContext.GetInput("firewall_type"), "NONE") || LA.NL(rsbContext.GetInput("firewall_type"), "TUNNEL") || LA.NL(rsbContext.GetInput("firewall_type"), "SOCKS4") || LA.NL(rsbContext.GetInput("firewall_type"), "SOCKS5")))
            {
                throw new EM("FirewallType should be set to one of these values: NONE, TUNNEL, SOCKS4, SOCKS5");
            }


            if (!(LA.Gh(rsbContext.GetInput("httpversion")) || LA.NL(rsbContext.GetInput("httpversion"), "1.0") || LA.NL(rsbContext.GetInput("httpversion"), "1.1")))
            {
                throw new EM("HttpVersion should be set to one of these values: 1.0, 1.1");
            }


            // NOTHROW is accepted here in addition to TRUE and FALSE; a() later turns it into
            // false on the request copy.
            if (!(LA.Gh(rsbContext.GetInput("followredirects")) || LA.NL(rsbContext.GetInput("followredirects"), "TRUE") || LA.NL(rsbContext.GetInput("followredirects"), "FALSE") || LA.NL(rsbContext.GetInput("followredirects"), "NOTHROW")))
            {
                throw new EM("FollowRedirects should be set to one of these values: TRUE,FALSE,NOTHROW");
            }

            sSslClientCertType = rsbContext.GetInput("sslclientcerttype");
            if (!LA.Gh(sSslClientCertType))
            {
                // LA.he must map the given store type to something other than -1; -1 rejects the
                // value.
                int cert = LA.he(sSslClientCertType);
                if (cert == -1)
                {
                    throw new EM("Invalid SSLClientCertType value, refer to the documentation for a list of supported values");
                }
            }

            // This accepts Disabled as well as 1.0 and 2.0. The callers add OAuth only for exactly
            // "1.0" or "2.0".
            if (!(LA.Gh(rsbContext.GetInput("version")) || LA.NL(rsbContext.GetInput("version"), "Disabled") || LA.NL(rsbContext.GetInput("version"), "1.0") || LA.NL(rsbContext.GetInput("version"), "2.0")))
            {
                throw new EM("HttpVersion should be set to one of these values: Disabled,1.0, 2.0");
            }

        }

        public static Boolean S(Ju connection)
        {
            // The bounds are inclusive at 300 and exclusive at 400. For example, 302 gives true,
            // while 299 and 400 give false.
            Boolean bRet = connection.BB() >= 300 && connection.BB() < 400;
            return bRet;
        }

        /// <summary>
        /// Turns a NOTHROW followredirects into "false" on the given request and returns true.
        /// Every other value leaves the request unchanged and returns false. Callers pass the
        /// result, together with S, to their catch blocks.
        /// </summary>
        public static Boolean a(RSBItem request)
        {
            Boolean bReset = false;
            String sFollowRedirects = request.GetAttr("followredirects");

            if (LA.NL(sFollowRedirects, "nothrow"))
            {
                request.SetAttr("followredirects", "false");
                bReset = true;
            }

            return bReset;
        }

        /// <summary>
        /// Keeps only '@', ASCII digits and ASCII letters, so "Set-Cookie_1" becomes "SetCookie1"
        /// and a key with none of them becomes empty. A null key throws on key.Length.
        /// </summary>
        private static String keyValue(String key)
        {
            String output = "";
            for (int i = 0; i < key.Length; i++)
            {
                Char c = key[i];
                if (c == ('@') || (c >= ('0') && c <= ('9')) || (c >= ('A') && c <= ('Z')) || (c >= ('a') && c <= ('z')))
                {
                    output += c;
                }
            }

            return output;
        }

        /// <summary>
        /// Writes every entry of headers as a cookie:&lt;filtered key&gt; output and builds
        /// allcookies as key=value; pairs. allcookies uses the unfiltered key. For example, sid=abc
        /// alone gives cookie:sid = abc and allcookies "sid=abc;".
        /// </summary>
        public static void j(RSBContext rsb, JAC headers)
        {
            String sAllCookies = "";
            JAN keys = headers.H();
            // The loop runs while keys.Tq() is true, taking each key from keys.TA().
            while (keys.Tq())
            {
                String key = (String)keys.TA();
                // A JAL value yields one output per element, all under the same name ending in
                // "#". A plain value is cast to String and gets the bare name.
                if (headers.S(key) is JAL)
                {
                    JAL multiple = (JAL)headers.S(key);
                    for (int i = 0; i < multiple.m(); i++)
                    {
                        String value = (String)multiple.m(i);

                        rsb.SetOutput("cookie:" + keyValue(key) + "#", value);

                        // Each element of a multi-valued entry adds its own key=value; pair. Two
                        // values for sid therefore appear as "sid=a;sid=b;".
                        sAllCookies += key + "=" + value + ";";
                    }

                }
                else
                {
                    String value = (String)headers.S(key);
                    rsb.SetOutput("cookie:" + keyValue(key), value);

                    sAllCookies += key + "=" + value + ";";
                }
            }

            // allcookies is always written, even as an empty string when headers has no keys.
            rsb.SetOutput("allcookies", sAllCookies);
        }

        /// <summary>
        /// Same walk as j but with the header: prefix and no combined output. Two keys that differ
        /// only in filtered characters, such as "X-A" and "XA", map to the same output name.
        /// </summary>
        public static void n(RSBContext rsb, JAC headers)
        {
            JAN keys = headers.H();
            while (keys.Tq())
            {
                String key = (String)keys.TA();
                if (headers.S(key) is JAL)
                {
                    JAL multiple = (JAL)headers.S(key);
                    for (int i = 0; i < multiple.m(); i++)
                    {
                        String value = (String)multiple.m(i);
                        rsb.SetOutput("header:" + keyValue(key) + "#", value);
                    }
                }
                else
                {
                    String value = (String)headers.S(key);
                    rsb.SetOutput("header:" + keyValue(key), value);
                }
            }

        }

        public static String R(String s)
        {
            // Encoding.ASCII replaces every non-ASCII character with '?', so strings that differ
            // only in such characters give LT.F identical bytes. A null s makes GetBytes throw
            // ArgumentNullException.
            String encoded = LA.sx(LT.F(System.Text.Encoding.ASCII.GetBytes(s)));
            return encoded;
        }

        /// <summary>
        /// Callers edit the returned item (a rewrites followredirects, H sets connectionpoolkey and
        /// verbosity) instead of the context's input item.
        /// </summary>
        public static RSBItem y(RSBContext rsb)
        {
            RSBItem request = rsb.CreateItem();
            LA.bP(rsb.GetInputItem(), request, false);
            return request;
        }
		
        public static VJ H(RSBContext rsb, RSBItem request)
        {
            // A caller-supplied connectionpoolkey is kept; "HttpOps" is set only when the
            // attribute count is zero or less.
            if (request.GetAttrCount("connectionpoolkey") <= 0)
            {
                request.SetAttr("connectionpoolkey", "HttpOps");
            }


            // When LA.Gh flags verbosity, it is taken from the context's "Connection" object
            // through Wu("Verbosity"). If no such object exists, the attribute stays as it was.
            if (LA.Gh(request.GetAttr("verbosity")))
            {
                kE connection = (kE)rsb.GetObject("Connection");
                if (!(connection == null))
                {
                    request.SetAttr("verbosity", connection.Wu("Verbosity"));
                }
            }

            // The connection is built only after both attributes above are settled, so it sees the
            // final pool key and verbosity.
            var oConnection = new VJ(request, IO.cQ(rsb));
            return oConnection;
        }
    }
}
