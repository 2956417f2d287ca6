/*
 * Turns item attributes and context inputs into settings on a JCJ request, and supplies shared
 * helpers for content types and logging. m reads the connection's UseManagedSecurityAPI flag into
 * a static field and then calls H with the context's input item. H is where credentials, upload
 * limit, firewall, proxy, virtual hosting, certificates, FIPS, provider, region, URL, keep-alive
 * and redirect settings are applied. G maps the AccessPolicy input to a number and R picks a
 * content type from a file name. t and l write request and response traces to the context's logger
 * and swallow RSBException.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    class JCC
    {
        /// <summary>
        /// Written on every call to m and, being static, shared by the whole class; H reads only
        /// its managedSecurity parameter, never this field.
        /// </summary>
        private static bool useManagedSecurity;

        /// <summary>
        /// The "connection" object must be an fk or the cast throws InvalidCastException.
        /// UseManagedSecurityAPI is read with false as the second argument, and the result is
        /// handed to H together with the input item.
        /// </summary>
        public static void m(RSBContext ctx, JCJ request)
        {
            fk conn = (fk)ctx.GetObject("connection");
            useManagedSecurity = conn.Jg("UseManagedSecurityAPI", false);
            H(ctx.GetInputItem(), request, useManagedSecurity);
        }

        /// <summary>
        /// Settings are applied in a fixed order, with the managed-security flag last. Each
        /// optional block acts only when its attribute is not rejected by LA.Gh, so an absent
        /// attribute leaves the request as it was.
        /// </summary>
        public static void H(RSBItem item, JCJ request, bool managedSecurity)
        {
            // add params
            {
                // The session token is added as a "SessionToken=" string only when the attribute
                // is non-null. The secret and access keys are passed through unconditionally, even
                // when null.
                if (item.GetAttr("securitytoken") != null)
                    request.Cf("SessionToken=" + item.GetAttr("securitytoken"));
                request.aF(item.GetAttr("secretkey"));
                request.a(item.GetAttr("accesskey"));

                request.Cf("UserAgent=EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip");
            }

            // simple upload limit
            string ulimit = item.GetAttr("SimpleUploadLimit");
            if (!LA.Gh(ulimit))
            {
                request.Cf("SimpleUploadLimit=" + ulimit);
            }

            // firewall
            string firewall_server = item.GetAttr("firewall_server");
            if (!LA.Gh(firewall_server))
            {
                request.fV();
                string firewall_type = item.GetAttr("firewall_type").ToLower();
                // Type names are compared after ToLower, so "SOCKS5" and "socks5" both give 3.
                // tunnel gives 1, socks4 gives 2 and any other value gives 0.
                if (firewall_type.Equals("tunnel"))
                {
                    request.Cq(1);
                }
                else if (firewall_type.Equals("socks4"))
                {
                    request.Cq(2);
                }
                else if (firewall_type.Equals("socks5"))
                {
                    request.Cq(3);
                }
                else
                {
                    request.Cq(0);
                }
                // Server, port, user and password are applied only when request.d() returns
                // nonzero after the Cq call above.
                if (request.d() != 0)
                {
                    if (!LA.Gh(firewall_server))
                        request.CE(firewall_server);
                    string firewall_port = item.GetAttr("firewall_port");
                    if (!LA.Gh(firewall_port))
                        request.CM(RSBUtils.GetAsInt(firewall_port));
                    string firewall_user = item.GetAttr("firewall_user");
                    if (!LA.Gh(firewall_user))
                        request.Cu(firewall_user);
                    string firewall_password = item.GetAttr("firewall_password");
                    if (!LA.Gh(firewall_password))
                        request.CL(firewall_password);
                }
            }

            // proxy
            string proxy_server = item.GetAttr("proxy_server");
            if (!LA.Gh(proxy_server))
            {
                // Unlike the firewall, the proxy server is set without a type check. Port, user,
                // exception list, password and authorization are each optional.
                request.S();
                request.aV(proxy_server);
                string proxy_port = item.GetAttr("proxy_port");
                if (!LA.Gh(proxy_port))
                    request.aH(RSBUtils.GetAsInt(proxy_port));
                string proxy_user = item.GetAttr("proxy_user");
                if (!LA.Gh(proxy_user))
                    request.CP(proxy_user);
                string proxy_exceptions = item.GetAttr("proxy_exceptions");
                if (!LA.Gh(proxy_exceptions))
                    request.Cf("ProxyExceptionsList=" + proxy_exceptions);
                string proxy_password = item.GetAttr("proxy_password");
                if (!LA.Gh(proxy_password))
                    request.Cr(proxy_password);
                string proxy_auth = item.GetAttr("proxy_auth");
                if (!LA.Gh(proxy_auth))
                    request.Cf("ProxyAuthorization=" + proxy_auth);
            }

            bool virtualHosting = LA.LS(item.GetAttr("usevirtualhosting"), true);
            request.aB(virtualHosting);

            string proxy_ssltype = item.GetAttr("proxy_ssltype");
            if (LA.Gh(proxy_ssltype))
                request.Ck(3);

            // sslservercert is read only when LA.Gh rejects sslcert, so sslcert wins when both are
            // given.
            string sslcert = item.GetAttr("sslcert");
            if (LA.Gh(sslcert))
                sslcert = item.GetAttr("sslservercert");

            if (!LA.Gh(sslcert))
            {
                // Exactly "*" turns on AcceptAnyServerCert instead of naming a certificate. Any
                // other value goes to CC directly when LA.Q accepts it, otherwise after passing
                // through LA.hj.
                if (sslcert.Equals("*"))
                {
                    request.Cf("AcceptAnyServerCert=true");
                }
                else
                {
                    if (LA.Q(sslcert))
                        request.CC(sslcert);
                    else
                        request.CC(LA.hj(sslcert));
                }
            }

            // Configuration - use the FIPS-compliant Crypto Class
            bool useFips = LA.LS(item.GetAttr("forcefipscompliance"), false);
            if (useFips)
                request.Cf("UseFipsCompliantAPI=true");

            // Azure params
            string host = item.GetAttr("localhost");
            if (!LA.Gh(host))
                request.U(host);
            // A ServiceProvider of 0 leaves the provider unset. A value of 255 also sends the url
            // attribute as a "Url=" setting, while the url check below runs for every provider.
            int provider = LA.LQ(item.GetAttr("ServiceProvider"), 0);
            if (provider != 0)
            {
                request.am(provider);
            }
            string region = item.GetAttr("Region");
            if (!LA.Gh(region))
            {
                request.ae(region);
            }
            string url = item.GetAttr("url");
            if (provider == 255)
                request.Cf("Url=" + url);
            if (LA.oY(url, "", true))
                request.aj(false);

            // try to make a persistent connection with redirect
            if (LA.LS(item.GetAttr("UseHTTPKeepAlive"), false))
                request.Cf("KeepAlive=True");

            // set redirect, default to 0 (no redirect)
            request.j(LA.LQ(item.GetAttr("FollowRedirects"), 0));

            if (managedSecurity)
                request.Cf("UseManagedSecurityAPI=true");
        }

        /// <summary>
        /// AccessPolicy is lowercased, so matching ignores case: private 0, publicread 1,
        /// publicreadwrite 2, authenticatedread 3. Any other string, such as "public", gives 4.
        /// </summary>
        public static void G(RSBContext ctx, JCJ request)
        {
            string access = LA.LU(ctx.GetInput("AccessPolicy"), "");
            access = access.ToLower();
            if (access.Equals("private"))
            {
                request.H(0);
            }
            else if (access.Equals("publicread"))
            {
                request.H(1);
            }
            else if (access.Equals("publicreadwrite"))
            {
                request.H(2);
            }
            else if (access.Equals("authenticatedread"))
            {
                request.H(3);
            }
            else
            {
                request.H(4);
            }
        }

        /// <summary>
        /// Starts from binary/octet-stream and swaps in a built-in type for a few upper-cased
        /// extensions; the cTypes mappings may then override that choice.
        /// </summary>
        public static string R(string fName, string cTypes)
        {
            string fExt = LA.a(fName).ToUpper();
            string type = "binary/octet-stream";
            if (fExt.Equals(".TXT"))
            {
                type = "text/plain";
            }
            else if (fExt.Equals(".HTM") || fExt.Equals(".HTML"))
            {
                type = "text/html";
            }
            else if (fExt.Equals(".GIF"))
            {
                type = "image/gif";
            }
            else if (fExt.Equals(".JPG") || fExt.Equals(".JPEG"))
            {
                type = "image/jpeg";
            }
            else if (fExt.Equals(".PNG"))
            {
                type = "image/png";
            }
            else if (fExt.Equals(".CSV"))
            {
                type = "text/csv";
            }

            // Every mapping is checked and the last match wins. For fExt ".CSV" with pairs
            // (".csv", "a/b") and then ("*", "c/d"), the first sets a/b, then "*" matches any
            // extension, giving c/d. Only the key is upper-cased before comparing; "*" and ".*"
            // are matched literally.
            if (!LA.Gh(cTypes))
            {
                var entries = LA.oj(cTypes, false, ",");
                foreach (string mapping in entries)
                {
                    string[] fileTypeContentPair = JqD.j(mapping, "=");
                    // A mapping whose pair has fewer than two parts is skipped rather than failing
                    // the call.
                    if (fileTypeContentPair.Length < 2)
                        continue;

                    if (fExt.Equals(fileTypeContentPair[0].ToUpper()) || fileTypeContentPair[0].Equals("*") || fileTypeContentPair[0].Equals(".*"))
                    {
                        type = fileTypeContentPair[1];
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Returns at once when LA.Gh accepts the Logfile input; otherwise the bytes are converted
        /// with LA.hs and handed to l. RSBException from either step is swallowed, so tracing never
        /// fails the caller's operation.
        /// </summary>
        public static void t(RSBContext ctx, int direction, int rLevel, string what, byte[] o)
        {
            try
            {
                if (LA.Gh(ctx.GetInput("Logfile")))
                    return;

                l(ctx, direction, rLevel, what, LA.hs(o));
            }
            catch (RSBException)
            {
                // ignore
            }
        }
        public static void l(RSBContext ctx, int direction, int rLevel, string what, string o)
        {
            try
            {
                // Direction 0 is filtered by hidingrequest and direction 1 by hidingresponse. Any
                // other direction, such as the -1 JCf uses for errors and info, is always logged
                // when a logger exists.
                bool hideResponse = LA.LH(ctx.GetInput("hidingresponse"), false);
                bool hideRequest = LA.LH(ctx.GetInput("hidingrequest"), false);

                Ak l = (Ak)ctx.GetObject("logger");
                if (l == null || (direction == 0 && hideRequest) || (direction == 1 && hideResponse))
                    return;

                // The entry reads "[what]: o", e.g. "[S3 Request]: Creating bucket." for JCf's
                // direction-0 message.
                l.L(rLevel, qC.Ty, "[" + what + "]: " + o);
            }
            catch (RSBException)
            {
                // ignore
            }
        }
    }
}
