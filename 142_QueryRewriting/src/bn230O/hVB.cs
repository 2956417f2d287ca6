/*
 * Turns the connection options into request arguments on hgb. A resolves the instance URL from url
 * or else Instance, then settles the authentication scheme. It resolves Auto from the user,
 * password, SSO and OAuth options and the operation name, then takes the SSO, OAuth or basic path
 * before passing the endpoint URLs and listing options. k maps the user name and password for the
 * basic and OAuth password paths. L runs only on the SSO path, after the authenticator, to fetch
 * the X-UserToken.
 */
namespace bn230O {
    internal class hVB {
        /// <summary>
        /// Parses the connection string provided.
        /// </summary>
        /// <param name="ro">The request object.</param>
        /// <param name="hgb">The args hashtable.</param>
        public static void A(CtZ ro, hGk hgb) {
            cw c = (cw)ro.SW("connection");
            oj.k(hgb, c);

            // authentication parameters
            string authscheme = c.gd("");
            string instance_url;
            if (!(lk.fC(c.gd("url")))) { 
                instance_url = c.gd("url"); 
                if (!instance_url.StartsWith("http://") && !instance_url.StartsWith("https://")) {
                    instance_url = "https://" + instance_url;
                }
                if (instance_url.EndsWith("/")) {
                    instance_url = instance_url.Substring(0, instance_url.Length - 1);
                }
            } else { 
                string instance = c.gd("Instance");
                if (!lk.fC(instance)) {
                    if (instance.StartsWith("http://") || instance.StartsWith("https://")) {
                        throw haY.E("500", "Instance connection string option is of an invalid format. See documentation at: 'Connection String Options -> Instance' for more information");
                    } else {
                        instance_url = "https://" + instance + ".service-now.com";
                    }
                }
                else { 
                    throw haY.E("500", "Parameter {0} is required in the connection string", "url");
                }
            }
            hgb.fh("InstanceUrl", instance_url);

            // setup connection by mode
            if (lk.Ns(authscheme, "Auto")) {
                // Auto-detect mode here
                if (!lk.fC(c.gd("user")) && !lk.fC(c.gd("password")) && !lk.kn(new string[] { "GetOAuthAccessToken", "GetOAuthAuthorizationURL", "RefreshOAuthAccessToken" }, ro.Sn("operationname"), true)) { // if a user is set, use SSO when configured, else basic auth
                    // SSOProperties is tested before SSOLoginUrl, so with both set OneLogin wins
                    // over PingFederate; the three OAuth token operations skip this branch even
                    // when user and password are set.
                    if (!lk.fC(c.gd("SSOProperties"))) {
                        // if dynamic SSO properties are set, use OneLogin auth
                        authscheme = "OneLogin";
                    } else if (!lk.fC(c.gd("SSOLoginUrl"))) {
                        // if an SSO login url is set, use PingFederate auth
                        authscheme = "PingFederate";
                    } else {
                        // default to basic auth
                        authscheme = "Basic";
                    }
                } else if ((!lk.fC(c.gd("oauthclientid")) && !lk.fC(c.gd("oauthclientsecret"))) || !lk.fC(c.gd("oauthgranttype"))) {
                    // OAuth is chosen from a client id and secret pair or from a grant type alone;
                    // if nothing matches, authscheme stays Auto, which is in neither the SSO nor
                    // the OAuth list, so the basic path handles it unless usesso is set.
                    authscheme = "OAuth";
                }
            }
            hgb.fh("authscheme", authscheme);

            // setup connection by auth scheme
            bool found_auth_shortcut = lk.kn(new string[] { "OneLogin", "OKTA", "ADFS", "PingFederate" }, authscheme, true) || c.cY("usesso", false);
            if (found_auth_shortcut) { // use SSO auth
                // All SSO copies share one try with an empty catch, so an exception at any step
                // skips the copies after it and A carries on.
                try {
                    hCo hmap = oj.L(c.gd("SSOProperties"));
                    hCi keys = hmap.R();
                    while (keys.ja()) {
                        string key = (string)keys.jB();
                        string val = (string)hmap.E(key);
                        hgb.fh(key, val);
                    }
                    hgb.fh("usesso", c.gd("usesso"));
                    hgb.fh("SSOProvider", c.gd("SSOProvider"));
                    hgb.fh("SSOLoginUrl", c.gd("SSOLoginUrl"));
                    hgb.fh("SSOUser", c.gd("SSOUser"));
                    hgb.fh("SSOPassword", c.gd("SSOPassword"));
                    hgb.fh("user", c.gd("user"));
                    hgb.fh("password", lk.NR(c.gd("password"), "OnStart"));
                    hgb.fh("ACSUrl", instance_url);
                } catch (System.Exception) {
                }

                string sensitiveurlparams = lk.NR(hgb.KB("sensitiveurlparams"), "");
                hgb.fh("sensitiveurlparams", sensitiveurlparams + ",JSESSIONID,X-UserToken");
                string sensitiveresponseattributes = lk.NR(hgb.KB("sensitiveresponseattributes"), "");
                hgb.fh("sensitiveresponseattributes", sensitiveresponseattributes + ",JSESSIONID,g_ck");
                string JSESSIONID = c.gd("_jsessionid");
                string XUserToken = c.gd("_usertoken");
                // The first branch reuses the _jsessionid and _usertoken options as the JSESSIONID
                // cookie and X-UserToken header; only the else branch builds hVt and runs it.
                if (!lk.fC(JSESSIONID) && !lk.fC(XUserToken)) {
                    hgb.fo("header:name", "X-UserToken");
                    hgb.fo("header:value", XUserToken);
                    hgb.fo("cookiename", "JSESSIONID");
                    hgb.fo("cookievalue", JSESSIONID);
                } else {
                    SBG data = c.OT();
                    hVt authenticator = new hVt(ro, c, hgb);
                    authenticator.k();

                    // handle auto-SSO-driven flows
                    if (lk.NP(hgb.KB("startSSOFlow"), false)) {
                        // L runs only when startSSOFlow is flagged on hgb, and always before the
                        // X-UserToken read below.
                        L(c, hgb);
                    }

                    string XuserToken = (string)hfr.y(data, "X-UserToken");
                    hgb.fo("header:name", "X-UserToken");
                    hgb.fo("header:value", XuserToken);
                }
            } else if (lk.kn(new string[] { "OAuth", "OAuthPassword" }, authscheme, true)) { // use oauth auth
                hfP.O(c, hgb, null, null);
                // OAuthPassword forces grant_type password; plain OAuth passes oauthgranttype only
                // in its branch, otherwise grant_type keeps whatever hgb already holds.
                if (lk.Ns(authscheme, "OAuthPassword")) {
                    hgb.fh("grant_type", "password");
                } else if (!lk.fC(c.gd("oauthgranttype")) && lk.Ns(authscheme, "OAuth")) {
                    hgb.fh("grant_type", c.gd("oauthgranttype"));
                }
                // Unless initiateoauth is OFF, the grant type must be password, which goes through
                // k, or CODE, which refuses user credentials; any other value throws.
                if (!lk.Ns(c.gd("initiateoauth"), "OFF")) {
                    if (lk.Ns(hgb.KB("grant_type"), "password")) { // username/password mode
                        k(hgb, c);
                    } else if (lk.Ns(hgb.KB("grant_type"), "CODE")) { // code mode
                        if (!lk.fC(c.gd("Username")) || !lk.fC(c.gd("password"))) {
                            throw haY.E("500", "Username and Password connection properties are not allowed when using OAuthGrantType=CODE.");
                        }
                    } else {
                        throw haY.E("500", "The only valid oauth grant type modes are 'code' and 'password'");
                    }
                }
            } else { // use basic auth
                k(hgb, c);
            }
            // This replaces the raw usesso option copied on the SSO path with the bool's text,
            // True or False.
            hgb.fh("usesso", ""+(found_auth_shortcut));

            hgb.fh("BaseUrl", instance_url + "/api/now/v1/table/");
            hgb.fh("authorize_url", instance_url + "/oauth_auth.do");
            hgb.fh("access_token_url", instance_url + "/oauth_token.do");

            // DisplayValue is passed only in this branch; hVn.s reads DisplayValue and PageSize
            // back from the args right after A returns.
            if (!lk.fC(c.gd("DisplayValue"))) {
                hgb.fh("DisplayValue", c.gd("DisplayValue"));
            }
            hgb.fh("PageSize", c.gd("PageSize"));
            hgb.fh("UseDisplayTableNames", c.gd("UseDisplayTableNames"));
            hgb.fh("ShowDescriptions", c.gd("ShowDescriptions"));
            hgb.fh("IncludeSystemTables", c.gd("IncludeSystemTables"));
            hgb.fh("IncludeDatabaseViews", c.gd("IncludeDatabaseViews"));
            hgb.fh("GetColumnsMetadata", c.gd("GetColumnsMetadata"));
        }


        /// <summary>
        /// Maps Username and Password to the authentication parameters.
        /// </summary>
        private static void k (hGk hgb, cw c) {
            // user and Username are alternatives here, while password is checked on its own, so a
            // name without a password throws.
            if ((lk.fC(c.gd("user")) && lk.fC(c.gd("Username"))) || lk.fC(c.gd("password"))) {
                throw haY.E("500", "Username and Password must be provided to setup a connection.");
            }
            // user takes precedence over Username, and the chosen name is passed under both keys.
            if (!lk.fC(c.gd("user"))) {
                hgb.fh("Username", c.gd("user"));
                hgb.fh("user", c.gd("user"));
            } else if (!lk.fC(c.gd("Username"))) {
                hgb.fh("Username", c.gd("Username"));
                hgb.fh("user", c.gd("Username"));
            }
            if (!lk.fC(c.gd("password"))) {
                hgb.fh("password", c.gd("password"));
            }
        }

        /// <summary>
        /// Use the cookies returned from the SSO authentication to re-navigate to the original URL and get the X-UserToken value.
        /// </summary>
        private static void L (cw c, hGk hgb) {
            SBG ah = c.OT();
            hCo cookies = (hCo)hfr.y(ah, "Cookies");
            hU connect = new hU(hgb, c.gn());
            // The request goes to the instance's /navpage.do, built from the InstanceUrl entry
            // that A passes to hgb before this method can be called.
            connect.XP(hgb.KB("InstanceUrl") + "/navpage.do");
            hB t = new hB(connect);
            string response = new ha().y(t);
            if (!response.Contains("var g_ck = '")) {
                throw hrm.E("SSO", "Couldn't retrieve X-UserToken from ServiceNow!");
            }

            // remove 'var g_ck' from the returned page to get the X-UserToken
            string g_ck = response.Substring(response.IndexOf("var g_ck = '") + "var g_ck = '".Length);
            // For page text var g_ck = 'abc123'; the remainder after the marker is abc123'; and
            // cutting at the first quote leaves abc123.
            g_ck = g_ck.Substring(0, g_ck.IndexOf("'"));

            // parse out all cookies passed and put them into the new request
            hCo reqHeaders = t.C();
            hCi keys = reqHeaders.R();
            while (keys.ja())
            {
                string key = (string)keys.jB();
                string val = (string)reqHeaders.E(key);
                hgb.fo("cookiename", key);
                // Each header value is cut at its first ';', so 'xyz; Path=/' gives cookievalue
                // xyz, and every value must contain a ';'; the full value goes into cookies.
                hgb.fo("cookievalue", val.Substring(0, val.IndexOf(";")));
                cookies.X(key, val);
            }

            // set result attributes
            hfr.k(ah, "X-UserToken", g_ck);
            hfr.k(ah, "Cookies", cookies);
        }
    }
}
