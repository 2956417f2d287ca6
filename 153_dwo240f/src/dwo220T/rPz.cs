using MelmeTro;
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace dwo220T
{
    /// <summary>
    /// Perform a set of HTTP requests (GET, PUT, POST, DELETE) against a resource
    /// </summary>
    /// <id>3162CA01-41D8-4F00-87E3-8DA99C2DE88A</id>
    /// <type>ACTIVE</type>
    /// <description>Perform a set of HTTP requests (GET, PUT, POST, DELETE) against a resource</description>
    /// <version>dev</version>
    internal sealed class rPz
    {
        /// <summary>
        /// Output parameters
        /// </summary>
        public static string u = "<output name=statuscode     desc='The HTTP status code returned from the request.' /><output name=content        desc='The content of the HTTP response.' /><output name=cookie:*       desc='The cookies returned with the response.' /><output name=allcookies     desc='All of the cookies from the response, returned as a single string.' /><output name=header:*       desc='The headers returned with the response.' />";

        /// <summary>
        /// Authentication parameters
        /// </summary>
        public static string l = "<input name=user            desc='The username to authenticate with if the authscheme parameter is set to something other than None.' /><input name=password        desc='The password to authenticate with if the authscheme parameter is set to something other than None.' /><input name=authscheme      desc='The authorization mechanism to use. Only relevant if user and password are provided. Valid values are BASIC, DIGEST, and NTLM. Default is BASIC.' />";

        /// <summary>
        /// OAuth parameters
        /// </summary>
        public static string d = "<input name='version' desc='The OAuth version. Use OAuth to authorize the request. Default is Disabled. Valid values are Disabled,1.0,and 2.0. Default is Disabled' /><input name='token' desc='The request token for OAuth.'/><input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/><input name='sign_method' desc='The signature method used to calculate the signature for OAuth 1.0. Valid values are MAC-SHA1 and PLAINTEXT. Default is HMAC-SHA1' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>";


        /// <summary>
        /// Parameters describing the outgoing http request
        /// </summary>
        public static string n = "<input name=paramname#  desc='The name for each parameter to pass with the request.'/><input name=paramvalue# desc='The value for each parameter to pass with the request.'/>";

        /// <summary>
        /// SSL parameters
        /// </summary>
        public static string S = So.H("http") +
            So.H("http", "header") +
            So.H("http", "cookie") +
            "<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />" +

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

            "<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>"+
            "<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>" +

            "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />" +
            "<output name=ssl:subject         desc='The subject of the SSL certificate.' />" +

            u;

        /// <summary>
        /// Validate HTTP operators input
        /// </summary>
        /// <param name="attributes">The inputs provided by the user</param>
        /// <exception cref="MelmeTro.RSBException"/>
        public static void H(MelmeTro.RSBContext attributes)
        {
            /* Validate user input */
            if (Wv.gm(attributes.GetInput("url")))
            {
                // Only the URL is required. Every option below is checked only when it is set.
                throw new Wg("URL is requireed");
            }

            /* Validate proxy_ssltype input */
            if (!Wv.gm(attributes.GetInput("proxy_ssltype")) && !Wv.wq(attributes.GetInput("proxy_ssltype"), "AUTO") && !Wv.wq(attributes.GetInput("proxy_ssltype"), "ALWAYS") && !Wv.wq(attributes.GetInput("proxy_ssltype"), "NEVER") && !Wv.wq(attributes.GetInput("proxy_ssltype"), "TUNNEL"))
            {
                throw new Wg("ProxySSLType should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            }

            /* Validate proxy_authscheme input */
            if (!Wv.gm(attributes.GetInput("proxy_authscheme")) && !Wv.wq(attributes.GetInput("proxy_authscheme"), "BASIC") && !Wv.wq(attributes.GetInput("proxy_authscheme"), "DIGEST") && !Wv.wq(attributes.GetInput("proxy_authscheme"), "PROPRIETARY") && !Wv.wq(attributes.GetInput("proxy_authscheme"), "NONE") && !Wv.wq(attributes.GetInput("proxy_authscheme"), "NTLM") && !Wv.wq(attributes.GetInput("proxy_authscheme"), "NEGOTIATE"))
            {
                throw new Wg("ProxAuthScheme should be set to one of these values: BASIC, DIGEST, PROPRIETARY, NONE, NTLM, NEGOTIATE");
            }

            /* Validate proxy_auto input */
            if (!Wv.gm(attributes.GetInput("proxy_auto")) && !Wv.wq(attributes.GetInput("proxy_auto"), "TRUE") && !Wv.wq(attributes.GetInput("proxy_auto"), "FALSE"))
            {
                throw new Wg("ProxyAuto should be set to one of these values: TRUE,FALSE");
            }

            /* Validate firewall_type input */
            if (!Wv.gm(attributes.GetInput("firewall_type")) && !Wv.wq(attributes.GetInput("firewall_type"), "NONE") && !Wv.wq(attributes.GetInput("firewall_type"), "TUNNEL") && !Wv.wq(attributes.GetInput("firewall_type"), "SOCKS4") && !Wv.wq(attributes.GetInput("firewall_type"), "SOCKS5"))
            {
                throw new Wg("FirewallType should be set to one of these values: NONE, TUNNEL, SOCKS4, SOCKS5");
            }

            /* Validate httpversion input */
            if (!Wv.gm(attributes.GetInput("httpversion")) && !Wv.wq(attributes.GetInput("httpversion"), "1.0") && !Wv.wq(attributes.GetInput("httpversion"), "1.1"))
            {
                throw new Wg("HttpVersion should be set to one of these values: 1.0, 1.1");
            }

            /* Validate followredirects input */
            if (!Wv.gm(attributes.GetInput("followredirects")) && !Wv.wq(attributes.GetInput("followredirects"), "TRUE") && !Wv.wq(attributes.GetInput("followredirects"), "FALSE") && !Wv.wq(attributes.GetInput("followredirects"), "NOTHROW"))
            {
                throw new Wg("FollowRedirects should be set to one of these values: TRUE,FALSE,NOTHROW");
            }

            /* Validate sslclientcerttype input */
            if (!Wv.gm(attributes.GetInput("sslclientcerttype"))
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "USER")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "MACHINE")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "PFXFILE")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "PFXBLOB")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "JKSFILE")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "JKSBLOB")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "PEMKEY_FILE")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "PEMKEY_BLOB")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "PUBLIC_KEY_FILE")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "PUBLIC_KEY_BLOB")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "SSHPUBLIC_KEY_BLOB")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "P7BFILE")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "P7BBLOB")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "SSHPUBLIC_KEY_FILE")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "PPKFILE")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "PPKBLOB")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "XMLFILE")
                && !Wv.wq(attributes.GetInput("sslclientcerttype"), "XMLBLOB"))
            {
                throw new Wg("ProxyAuto should be set to one of these values: USER, MACHINE, PFXFILE, PFXBLOB, JKSFILE, JKSBLOB, PEMKEY_FILE, PEMKEY_BLOB, PUBLIC_KEY_FILE, PUBLIC_KEY_BLOB, SSHPUBLIC_KEY_BLOB, P7BFILE, P7BBLOB, SSHPUBLIC_KEY_FILE, PPKFILE, PPKBLOB, XMLFILE, XMLBLOB");
            }
            //validate oauthversion
            if (!Wv.gm(attributes.GetInput("version")) && !Wv.wq(attributes.GetInput("version"), "Disabled") && !Wv.wq(attributes.GetInput("version"), "1.0") && !Wv.wq(attributes.GetInput("version"), "2.0"))
            {
                throw new Wg("HttpVersion should be set to one of these values: Disabled,1.0, 2.0");
            }
        }

        /// <summary>
        /// Check if the type of the status code is Redirect
        /// </summary>
        /// <param name="result">The result to check</param>
        public static bool y(Pf result)
        {
            // Any 3xx status counts as a redirect, including 304, which doesn't redirect.
            return result.j() >= 300 && result.j() < 400;
        }

        /// <summary>
        /// Predetermine if an exception should be thrown if the response is an HTTP redirect
        /// </summary>
        /// <param name="attributes">The inputs provided by the user</param>
        /// <returns>True is an RSB exception should not be thrown for a redirect, false otherwise</returns>
        public static bool C(MelmeTro.RSBItem attributes)
        {
            bool toReturn = false;

            /* Determine if an exception should not be thrown for HTTP redirects */
            String followRedirects = attributes.GetAttr("followredirects");
            // This changes the caller's item, so followredirects is false afterwards. A second
            // call on the same item returns false.
            if (Wv.wq(followRedirects, "nothrow"))
            {
                attributes.SetAttr("followredirects", "false");
                toReturn = true;
            }

            return toReturn;
        }

        /// <summary>
        /// Strip out every character except letters, digits and '@' from IN and OUT parameter names
        /// </summary>
        /// <param name="str">The string to be cleaned</param>
        private static string CleanName(string str)
        {
            string toReturn = "";

            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                // Everything except ASCII letters, digits and '@' is removed, so "Set-Cookie"
                // becomes "SetCookie". Two names that differ only in removed characters share one
                // output name.
                if (c != '@' && (c < '0' || c > '9') && (c < 'A' || c > 'Z') && (c < 'a' || c > 'z'))
                    continue;
                toReturn += c;
            }

            return toReturn;
        }

        /// <summary>
        /// Set the set of cookies found on the HTTP headers creating new output parameters for each of these values
        /// </summary>
        /// <param name="context">The Melmetro Context object used to set the Output parameters</param>
        /// <param name="cookies">The cookies of the response</param>
        public static void L(MelmeTro.RSBContext context, PkQ cookies)
        {
            string allcookies = "";

            Puz enumerator = cookies.Q();
            while (enumerator.fu())
            {
                /* Retrieve a cookie from the response and parse it for the cookies */
                string name = (string)enumerator.iZ();
                if (cookies.y(name) is Pun)
                {
                    Pun a = (Pun)cookies.y(name);
                    for (int i = 0; i < a.F(); i++)
                    {
                        string cookie = (string)a.md(i);
                        // The '#' suffix marks a list output, one per value.
                        context.SetOutput("cookie:" + rPz.CleanName(name) + "#", cookie);
                        // allcookies uses the raw name, not the cleaned one, and every pair ends
                        // with ';'.
                        allcookies = allcookies + name + "=" + cookie + ";";
                    }
                }
                else
                {
                    string cookie = (string)cookies.y(name);
                    context.SetOutput("cookie:" + rPz.CleanName(name), cookie);
                    allcookies = allcookies + name + "=" + cookie + ";";
                }
            }

            // Set even when there are no cookies, in which case it is empty.
            context.SetOutput("allcookies", allcookies);
        }

        /// <summary>
        /// Convert the set of headers found on the HTTP response creating new output parameters for each of these values
        /// </summary>
        /// <param name="context">The Melmetro Context object used to set the Output parameters</param>
        /// <param name="headers">The HTTP headers</param>
        public static void r(MelmeTro.RSBContext context, PkQ headers)
        {
            Puz enumerator = headers.Q();
            while (enumerator.fu())
            {
                string name = (string)enumerator.iZ();
                if (headers.y(name) is Pun)
                {
                    Pun a = (Pun)headers.y(name);
                    for (int i = 0; i < a.F(); i++)
                    {
                        string header = (string)a.md(i);
                        context.SetOutput("header:" + rPz.CleanName(name) + "#", header);
                    }
                }
                else
                {
                    string header = (string)headers.y(name);
                    context.SetOutput("header:" + rPz.CleanName(name), header);
                }
            }
        }

        public static string V(string value)
        {
            // The value is encoded as ASCII first, so non-ASCII characters become '?' before being
            // passed on.
            string toReturn = Wv.xm(ax.r(Encoding.ASCII.GetBytes(value)));
            return toReturn;
        }

        /// <summary>
        /// Copy all of the attributes the action was called with into a new RSBItem object
        /// </summary>
        /// <param name="context">Thy RsbContext object used to retrieve action input and output parameters</param>
        /// <returns>The new RSBItem</returns>
        /// <exception cref="MelmeTro.RSBException"/>
        public static MelmeTro.RSBItem t(MelmeTro.RSBContext context)
        {
            MelmeTro.RSBItem toReturn = context.CreateItem();
            // The third argument is false here as well, as in rPu.oi.
            Wv.OA(context.GetInputItem(), toReturn, false);

            return toReturn;
        }

        /// <summary>
        /// Retrieve the HttpOps component used in conducting the HTTP operation
        /// </summary>
        /// <param name="item">The RSBItem to be used in the HTTP operation</param>
        /// <returns>The HttpOps component</returns>
        /// <exception cref="MelmeTro.RSBException"/>
        public static Qx p(MelmeTro.RSBItem item)
        {
            /* Use a common connection pool key to avoid duplicate instances of HttpOps from being created */
            if (!(item.GetAttrCount("connectionpoolkey") > 0))
            {
                item.SetAttr("connectionpoolkey", "HttpOps");
            }

            Qx httpOps = new Qx(item);
            return httpOps;
        }
    }
}
