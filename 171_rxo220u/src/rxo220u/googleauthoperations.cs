/*
 * Implements the Google sign-in operations: getting an OAuth access token, building an
 * authorization URL, and reading the signed-in user's profile. Snc and SnW are entry points that
 * pass the context to SnY.G. SnY.G copies the inputs into the connection properties, rewrites the
 * GOOGLEJSON key-store types, then runs SnS or SnA with those properties. SnS chooses among a JWT
 * service-account grant, the Compute Engine metadata server and the authorization-code or refresh
 * flow, and writes authtoken, refresh_token and expires_in to the output. SnW.T sets the
 * authorization parameters that both the URL builder and the APP sign-in use, and SnB supplies the
 * localized error texts.
 */
using evdefen.core;

namespace rxo220u
{
    class SnY : Sl
    {
        public static void G(cef a, fV operation)
        {
            cOA i = a.JZ();
            pO.KK(a.JQ(), i, false);

            string jwt_cert_store_type = i.MH("jwt_cert_store_type");

            // GOOGLEJSON becomes PEMKEY_FILE and GOOGLEJSONBLOB becomes PEMKEY_BLOB, each with
            // use_google_json_key set, so SnS loads the key through Snp. Other store types pass
            // through unchanged.
            if (pO.QN(jwt_cert_store_type, "GOOGLEJSON"))
            {
                i.NI("jwt_cert_store_type", "PEMKEY_FILE");
                i.NI("use_google_json_key", "true");
            }
            else if (pO.QN(jwt_cert_store_type, "GOOGLEJSONBLOB"))
            {
                i.NI("jwt_cert_store_type", "PEMKEY_BLOB");
                i.NI("use_google_json_key", "true");
            }

            a.ae(operation, i);
        }

        public static string r = "<input name=email            desc='The email adress used to authenticate with Google. ClientLogin required parameter.' />";
        public static string B = "<input name=password         desc='The password used to authenticate with Google. ClientLogin required parameter.' />";
        public static string H = "<ns prefix='ggl' name='http://www.melmetro.com/ns?GoogleauthOps/v1/' />";
    }

    class SnJ : fV, St
    {
        #region fV Interface

        public string yg()
        {
            return null;
        }

        public void HQ(cef connectionContext)
        {
            // Calls the People API for the current user with the token as a bearer credential,
            // asking only for email addresses, names and photos. The /json/error/message path is
            // added to the request. The reply is parsed from /json with this object attached, so
            // sL fills in the result.
            SB req = new SB(connectionContext.JQ());
            req.dI("Bearer " + connectionContext.kc("token"));
            req.dW("application/json");
            req.z().Add("/json/error/message");
            req.lx(peopleApiUrl + pO.YL("emailAddresses,names,photos"));

            ct reqStream = new ct(req);
            Sc respWriter = new Sc();
            string resProp = respWriter.E(reqStream, "GET");

            Wc jsonReader = new Wc(connectionContext);
            jsonReader.h("/json");
            jsonReader.i((St)this);
            jsonReader.m(resProp, "/json");
        }

        public void sL(cef connectionContext)
        {
            cOA props = connectionContext.JZ();
            props.Mo(true);
            pO.KK(connectionContext.Jg(), props, false);
            connectionContext.Jg().Mv(new cup());

            connectionContext.Jg().Mr(new cut());

            string allEmails = "";
            // Joins every emailAddresses.value with commas and no trailing comma. Values A, B and
            // C give A,B,C, and no values give an empty string. Name and PhotoUrl take one value
            // each.
            for (int index = 0; index < props.My("emailAddresses.value"); index++)
            {                         
                if(index != props.My("emailAddresses.value") -1)
                {
                    allEmails = allEmails + props.ND("emailAddresses.value", index) + ",";
                } 
                else
                {
                    allEmails = allEmails +  props.ND("emailAddresses.value", index);
                }               
            }

            connectionContext.aa("Emails", allEmails);
            connectionContext.aa("Name", props.MH("names.displayName"));
            connectionContext.aa("PhotoUrl", props.MH("photos.url"));
            connectionContext.FL();
        }

        private string peopleApiUrl = "https://people.googleapis.com/v1/people/me?personFields=";

        #endregion  fV interface
    }

    class Snc : fV
    {
        #region fV Interface

        public string yg()
        {
            return null;
        }

        public void HQ(cef connectionContext)
        {
            // Token retrieval goes through SnY.G so that the key-store rewrite happens before SnS
            // reads the settings.
            SnY.G(connectionContext, new SnS());
        }

        #endregion  fV interface
    }
    class SnS : SnY, fV
    {
        public string yg()
        {
            return null;
        }

        public void HQ(cef connectionContext)
        {
            Q = connectionContext;
            string xmlresp;
            string refresh_token;
            bool jwt_auth = pO.QH(connectionContext.kc("oauth_use_jwt"), false);
            string authScheme = connectionContext.kc("AuthScheme");
            tB xmlResp = (tB)connectionContext.kX("connection");

            // Client id and secret are required whenever oauth_use_jwt is off, whatever AuthScheme
            // is set.
            if ((pO.YF(Q.kc("client_id")) || pO.YF(Q.kc("client_secret")))
                && jwt_auth == false)
            {
                throw SnB.K("GetOAuthAccessTokenException", "Both the OAuth Client Id and Client Secret must be specified.");
            }

            if (pO.S())
            {
                pO.rA(connectionContext, null);
            }

            var oauthSettings = SlV.Up(Q);
            oauthSettings.E("2.0");
            oauthSettings.mv("Google Authorization Successful!");
            oauthSettings.mz("Google Authorization Failed!");
            if (pO.QH(connectionContext.kc("hiderequestfromlogfile"), true))
            {
                oauthSettings.Uj(true);
            }

            if (jwt_auth)
            {
                // JWT grant: the lifetime comes from jwt_validity_time, with 3600 seconds as the
                // fallback passed. The assertion is signed with RSA-SHA256 and sent to the Google
                // token endpoint, and jwt_subject is passed as the subject.
                int validity_time = pO.Qw(connectionContext.kc("jwt_validity_time"), 3600);

                oauthSettings.mn(validity_time);
                oauthSettings.mp(connectionContext.kc("jwt_cert_store_password"));
                oauthSettings.md(connectionContext.kc("jwt_cert_subject"));
                oauthSettings.mx(connectionContext.kc("jwt_subject"));
                oauthSettings.R("https://www.googleapis.com/oauth2/v3/token");
                oauthSettings.mb("https://www.googleapis.com/oauth2/v3/token");
                oauthSettings.mo("RSA-SHA256");

                // The connection's scope property wins over the scope input. If no token comes
                // back, the error at the end lists the scopes that were used.
                var scope = xmlResp.DJ("scope");
                if (pO.YF(scope))
                {
                    scope = connectionContext.kc("scope");
                }
                if (!pO.YF(scope))
                {
                    oauthSettings.mh(scope);
                }

                var useGoogleJsonKey = pO.QH(connectionContext.kc("use_google_json_key"), false);

                // A Google JSON key is loaded by Snp, which is given the store value and whether
                // it is a blob. Otherwise the store type and the store go to the settings
                // unchanged.
                if (useGoogleJsonKey)
                {
                    bool is_blob = pO.QN(connectionContext.kc("jwt_cert_store_type"), "PEMKEY_BLOB");
                    var jsonKeyLoader = new Snp(oauthSettings, connectionContext.kc("jwt_cert_store"), is_blob);
                    jsonKeyLoader.w();
                }
                else
                {
                    oauthSettings.mg(connectionContext.kc("jwt_cert_store_type"));
                    oauthSettings.mq(connectionContext.kc("jwt_cert_store"));
                }
                
                SlB.C(oauthSettings, connectionContext, true);
            }
            else if (pO.QN(authScheme, "GCPInstanceAccount"))
            {
                // GCPInstanceAccount asks the instance metadata server for the default service
                // account's token, and that server requires the Metadata-Flavor: Google header.
                // This branch returns early with authtoken and expires_in, so it skips the
                // refresh-token handling below.
                SB req = new SB(connectionContext.JQ());
                req.lx("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/default/token");
                req.dW("application/json");
                req.x("application/json");
                req.q("Metadata-Flavor", "Google");
                req.dM(true);
                req.lF("access_token,refresh_token");

                ct reqStream = new ct(req, true);
                try
                {
                    SW httpSenders = new SW();
                    string respAsString = httpSenders.R(reqStream);
                    cB jsonFile = new cB();
                    jsonFile.b(true);
                    jsonFile.A(respAsString);
                    jsonFile.V();
                    jsonFile.n("/json/access_token");
                    xmlresp = pO.bw(jsonFile.g(), true);
                    jsonFile.n("/json/expires_in");
                    string csExpiresIn = pO.bw(jsonFile.g(), true);

                    connectionContext.aa("authtoken", xmlresp);
                    connectionContext.aa("expires_in", csExpiresIn);
                    connectionContext.aN("Google authentication", null);
                    return;
                }
                catch (pp ex)
                {
                    throw ex;
                }
                catch (System.Exception e)
                {
                    throw new Af("CoreException", pO.Fh(e));
                }
                finally
                {
                    // The request stream is closed whether the call succeeded or failed. An error
                    // while closing is swallowed so that it does not replace the outcome of the
                    // call.
                    try
                    {
                        reqStream.j();
                    }
                    catch (System.Exception) { }
                }
            }
            else
            {
                oauthSettings.R("https://accounts.google.com/o/oauth2/token");

                // authmode falls back to Web. APP runs the full sign-in with a local callback,
                // using the loopback address when callback_url is empty. Web exchanges the code or
                // refresh token it was given, using the redirect_uri that was passed in.
                string authMode = pO.Qf(connectionContext.kc("authmode"), "Web").ToUpper();

                try
                {
                    if (authMode.Equals("APP"))
                    {
                        SnW.T(oauthSettings, connectionContext);
                        string redirect_uri = connectionContext.kc("callback_url");
                        if(pO.YF(redirect_uri))
                            redirect_uri = "http://127.0.0.1/";
                        oauthSettings.b(redirect_uri);
                        SlB.O(oauthSettings, connectionContext, true, 1);
                    }
                    else
                    {
                        oauthSettings.i(connectionContext.kc("code"));
                        oauthSettings.Um(connectionContext.kc("refreshToken"));

                        oauthSettings.b(connectionContext.kc("redirect_uri"));
                        SlB.O(oauthSettings, connectionContext, true, 0);
                    }
                }
                catch (Af e)
                {
                    // On failure, a JSON error body with an error field is thrown as its own
                    // message; otherwise the original exception is rethrown.
                    string respBody = oauthSettings.iu();
                    string respType = oauthSettings.iD();

                    if (!pO.YF(respBody) && !pO.YF(respType))
                    {
                        m(connectionContext, respBody, respType);
                    }
                    throw e;
                }
            }
            xmlresp = oauthSettings.Dn();
            refresh_token = oauthSettings.Bi();

            cut extraParams = oauthSettings.ii();

            // refresh_token and expires_in are copied from the extra fields of the token reply to
            // the output, matching the keys in lowercase.
            if (extraParams != null && extraParams.G() > 0)
            {
                cuV sEnum = extraParams.K();
                for (; sEnum.Ft(); )
                {
                    string key = (string)sEnum.FB();
                    key = key.ToLower();

                    if (key.Equals("refresh_token"))
                    {
                        connectionContext.aa("refresh_token", (string)extraParams.U(key));
                    }

                    if (key.Equals("expires_in"))
                    {
                        connectionContext.aa("expires_in", (string)extraParams.U(key));
                    }
                }
            }

            // An empty token is an error only for JWT; the other flows write an empty authtoken as
            // it is.
            if (pO.YF(xmlresp) && jwt_auth)
            {
                throw SnB.K("GetOAuthAccessTokenException", "No access token received. Check that your scopes correct and space-separated. Current scopes: '{0}'", oauthSettings.it());
            }

            connectionContext.aa("authtoken", xmlresp);

            // A refresh token from Bi() replaces one that was copied from the extra fields above.
            if (!pO.YF(refresh_token))
            {
                connectionContext.aa("refresh_token", refresh_token);
            }

            connectionContext.aN("Google authentication", null);
        }

        /// <summary>
        /// Only JSON error bodies are examined. The first parsed row gives error =&gt;
        /// error_description, for example invalid_grant =&gt; Bad Request, or just the error when
        /// there is no description. XML bodies, rows without an error field and empty messages
        /// throw nothing here, which leaves the rethrow to the caller.
        /// </summary>
        private static void m(cef connectionContext, string respBody, string respType)
        {
            bool jsonResp = true;
            JQl<cOA> rows = null;

            if (respType.Contains("application/json"))
            {
                SO xml = new SO(connectionContext);
                xml.K(respBody, "/json");
                rows = xml.t();
            }
            else if (respType.Contains("application/xml"))
            {
                jsonResp = false;
            }

            if (jsonResp && rows != null && rows.oc() > 0)
            {
                cOA errorRow = rows.Nu(0);
                string errorMessage = "";
                if (errorRow.MH("error") != null)
                {
                    errorMessage += errorRow.MH("error");
                    if (errorRow.MH("error_description") != null)
                    {
                        errorMessage += " => " + errorRow.MH("error_description");
                    }
                }

                if (!"".Equals(errorMessage))
                {
                    throw new Af("", errorMessage);
                }
            }
        }
    }

    class SnW : fV
    {
        #region fV Interface

        public string yg()
        {
            return null;
        }

        public void HQ(cef connectionContext)
        {
            SnY.G(connectionContext, new SnA());
        }

        public static void T(SlV clientSettings, cef connectionContext)
        {
            tB connection = (tB)connectionContext.kX("connection");

            clientSettings.E("2.0");
            // Sets the authorization endpoint and redirect_uri. A response_type of code, in any
            // case, asks for code; any other value asks for implicit.
            clientSettings.U("https://accounts.google.com/o/oauth2/auth");
            clientSettings.b(connectionContext.kc("redirect_uri"));

            string responseType = pO.Qf(connectionContext.kc("response_type"), "code");

            if (responseType.ToLower().Equals("code"))
            {
                clientSettings.d("code");
            }
            else
            {
                clientSettings.d("implicit");
            }
            // The connection's scope property wins over the scope input. With neither, no scope
            // parameter is added.
            string scope = connection.DJ("scope");
            if (pO.YF(scope))
            {
                scope = connectionContext.kc("scope");
            }
            if (!pO.YF(scope))
            {
                clientSettings.ii().E("scope", scope);
            }

            // prompt falls back to select_account and is lowercased. select_account always gains
            // consent, so SELECT_ACCOUNT is sent as "select_account consent", while none or
            // consent are sent alone. access_type falls back to online.
            var prompt = pO.Qf(connectionContext.kc("prompt"), "select_account").ToLower();
            if (prompt.Equals("select_account"))
            {
                prompt += " consent";
            }
            clientSettings.ii().E("access_type", pO.Qf(connectionContext.kc("access_type"), "online").ToLower());
            clientSettings.ii().E("prompt", prompt);
        }

        public static string q(SlV clientSettings, cef connectionContext)
        {
            // T runs first, so the URL carries the same parameters that the APP flow uses.
            T(clientSettings, connectionContext);
            string url = SlB.p(clientSettings, connectionContext, true);
            return url;
        }
        #endregion  fV interface
    }

    class SnA : fV
    {
        #region fV Interface

        public string yg()
        {
            return null;
        }

        public void HQ(cef connectionContext)
        {
            // The inputs are checked before any settings are built, so a bad value fails early.
            n(connectionContext.JQ());
            SlV oauthSettings = SlV.Up(connectionContext);
            connectionContext.aa("url", SnW.q(oauthSettings, connectionContext));
            connectionContext.FL();
        }

        private static void n(cOA inputs)
        {
            new SnA.PR("client_id").l(inputs);
            new SnA.PR("scope").l(inputs);
            new SnA.PR("response_type", "code", "CODE,TOKEN").l(inputs);
            new SnA.PR("access_type", "online", "ONLINE,OFFLINE").l(inputs);
            new SnA.PR("prompt", "SELECT_ACCOUNT", "NONE,CONSENT,SELECT_ACCOUNT").l(inputs);
        }

        /// <summary>
        /// One input rule: a name, an optional default and an optional comma-separated list of
        /// allowed values.
        /// </summary>
        private sealed class PR
        {
            private string name;
            private string defaultValue;
            private string allowedValues;

            public PR(string name)
            {
                this.name = name;
            }

            public PR(string name, string defaultValue, string allowedValues)
            {
                this.name = name;
                this.defaultValue = defaultValue;
                this.allowedValues = allowedValues;
            }

            /// <summary>
            /// A missing value fails only when there is no default, and the default is never
            /// written back; SnW.T applies its own fallbacks. A given value must match one entry of
            /// the list, so an access_type of weekly fails against ONLINE,OFFLINE. With no list,
            /// any value passes.
            /// </summary>
            public void l(cOA i)
            {
                string value = i.MH(name);
                if (pO.YF(value))
                {
                    if (pO.YF(defaultValue))
                    {
                        throw new Af("300", pO.rG("The attribute {0} is required by GetOAuthAuthorizationURL.", name));
                    }
                }
                else
                {
                    if (!pO.YF(allowedValues))
                    {
                        bool flag = false;

                        foreach (string str in pO.fg(allowedValues, true, ","))
                        {
                            if (pO.QN(value, str))
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (!flag)
                        {
                            throw new Af("300", pO.rr("The operation GetOAuthAuthorizationURL expects one of the following as a value for the attribute '{0}'. The eligible values are: {1}", new string[]
							{
								name,
								allowedValues
							}));
                        }
                    }
                }
            }
        }
        #endregion  fV interface
    }

    #region Errors
    

    /// <summary>
    /// Localizes the Google authentication errors into Japanese. L returns the mapped text for the
    /// pJ.E text type and the original text otherwise. K builds an exception through pJ.f with the
    /// shared instance N.
    /// </summary>
    class SnB : Y
    {
        #region Fields
        private clp<string, string> localizeDictionary = null;

        #endregion Fields

        #region Constructors
        protected internal SnB()
        {
            this.localizeDictionary = new clp<string, string>();
            this.localizeDictionary.HJ("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "OAuthを使用する場合、authtokenを指定する必要があります。クライアントログインを使用する場合、Emailとパスワードを指定する必要があります。");
            this.localizeDictionary.HJ("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
            this.localizeDictionary.HJ("Authentication failed: {0}", "認証に失敗しました：{0}");
            this.localizeDictionary.HJ("The Google service type must be specified for client login.", "クライアントログインにGoogleサービスのタイプを指定する必要があります。");
            this.localizeDictionary.HJ("Both the OAuth Client Id and Client Secret must be specified.", "OAuthClientIdおよびOAuthClientSecretの両方を指定する必要があります。");
            this.localizeDictionary.HJ("The token is expired. Tokens are valid for 3600 seconds.", "トークンの有効期限が切れています。有効期限は3600秒です。");
        }
        #endregion  Constructors

        #region  Methods
        public string L(string sType, string sDef)
        {
            string sVal = sDef;
            if (sType.Equals(pJ.E))
            {
                string sTemp = this.localizeDictionary.m(sDef);
                if (!pO.YF(sTemp))
                {
                    sVal = sTemp;
                }
            }
            return sVal;
        }

        public static Af K(string sCode, string message, params object[] vp)
        {
            return pJ.f(N, sCode, message, vp);
        }

        #endregion  Methods

        #region Fields

        public static SnB N = new SnB();

        #endregion Fields
    }
    #endregion Errors
}
