/*
 * Copies settings from the connection object in the context's "connection" attribute onto an
 * IInfoRow and decides which OAuth client credentials and access-token pair the row will carry.
 * ConfigureConnection first copies the optional settings. It then picks credentials from three
 * sources: explicitly configured values, values persisted on the connection by an earlier call,
 * and a built-in client pair decrypted at run time. When that choice calls for it, it runs
 * OAuthAuthenticator to get a fresh token, then writes the chosen token, secret and client id back
 * to the connection's "_persist_" properties. GetAccessToken and GetAccessTokenSecret read those
 * same persisted properties as their fallback, so a later call can reuse what an earlier call
 * obtained.
 */
using System;

namespace TwitterConnector
{
    internal class ConnectionConfigurator
    {
        /// <summary>
        /// The "connection" attribute must be a ConnectionSettings, or the cast throws. Every value
        /// this method sets lands on the row, except the persisted token data, which goes back to
        /// conn.
        /// </summary>
        public static void ConfigureConnection(OperationContext context, IInfoRow row)
        {
            ConnectionSettings conn = (ConnectionSettings)context.getAttribute("connection");
            ConnectionHelper2.addHttpImpCon(row, conn);
            // Each optional setting is copied only when it is non-empty, so an empty value leaves
            // the row untouched. Several keys are renamed on the way, for example
            // OAuthLaunchBrowserCmd becomes launch_browser_cmd and _userconnection becomes
            // connectionid.
            string text = conn.GetStringProperty("MaxRateLimitDelay");
            if (!StringUtil.isEmpty(text))
            {
                row.setProperty("maxratelimitdelay", conn.GetStringProperty("MaxRateLimitDelay"));
            }
            text = conn.GetStringProperty("RecordToFile");
            if (!StringUtil.isEmpty(text))
            {
                row.setProperty("recordtofile", conn.GetStringProperty("RecordToFile"));
            }
            text = conn.GetStringProperty("OAuthLaunchBrowserCmd");
            if (!StringUtil.isEmpty(text))
            {
                row.setProperty("launch_browser_cmd", conn.GetStringProperty("OAuthLaunchBrowserCmd"));
            }
            text = conn.GetStringProperty("CallbackUrl");
            if (!StringUtil.isEmpty(text))
            {
                row.setProperty("callbackurl", conn.GetStringProperty("CallbackUrl"));
            }
            text = conn.GetStringProperty("_userconnection");
            if (!StringUtil.isEmpty(text))
            {
                row.setProperty("connectionid", conn.GetStringProperty("_userconnection"));
            }
            text = conn.GetStringProperty("streampagesize");
            if (!StringUtil.isEmpty(text))
            {
                row.setProperty("streampagesize", conn.GetStringProperty("streampagesize"));
            }
            text = conn.GetStringProperty("streamtimeout");
            if (!StringUtil.isEmpty(text))
            {
                row.setProperty("streamtimeout", conn.GetStringProperty("streamtimeout"));
            }
            // text2 and text3 are the access token and secret, and text4 and text5 the client id
            // and secret, that end up on the row. They start as the configured values and the
            // branches below overwrite them.
            string text2 = conn.GetStringProperty("oauthaccesstoken");
            string text3 = conn.GetStringProperty("oauthaccesstokensecret");
            string text4 = conn.GetStringProperty("oauthclientid");
            string text5 = conn.GetStringProperty("oauthclientsecret");
            // flag asks for a "Web" authentication with the configured client. flag2 asks for an
            // "App" authentication with the built-in client. Each is set only when both user and
            // password are present.
            bool flag = false;
            bool flag2 = false;
            // text6 and text7 receive the built-in client id and secret, decrypted below from the
            // two constants.
            string text6 = null;
            string text7 = null;
            string str = "ENCRYPTED_CLIENT_ID_PLACEHOLDER";
            string str2 = "ENCRYPTED_CLIENT_SECRET_PLACEHOLDER";
            byte[] bytes = new byte[]
            {
                0,
                0,
                0,
                0,
                0,
                0,
                0
            };
            // Any decryption failure is rethrown as a ConnectionException carrying the stack
            // trace. That stops configuration, and it matters because text6 is dereferenced
            // unconditionally further down.
            try
            {
                text6 = StringUtil.getStringFromBytes(CryptoHelper.decrypt(StringUtil.getStringFromBytes(bytes), str));
                text7 = StringUtil.getStringFromBytes(CryptoHelper.decrypt(StringUtil.getStringFromBytes(bytes), str2));
            }
            catch (Exception en)
            {
                throw new ConnectionException("", StringUtil.getStackTrace(en));
            }
            // Case A is that a complete configured token pair exists. If the configured client id
            // and secret are also both present, all four configured values are used. Otherwise the
            // configured token is paired with the built-in client and the row is marked
            // IsEvdeFenOAuth.
            bool flag3 = StringUtil.isEmpty(conn.GetStringProperty("oauthaccesstoken")) || StringUtil.isEmpty(conn.GetStringProperty("oauthaccesstokensecret"));
            if (!flag3)
            {
                flag3 = StringUtil.isEmpty(conn.GetStringProperty("oauthclientid")) || StringUtil.isEmpty(conn.GetStringProperty("oauthclientsecret"));
                if (!flag3)
                {
                    text2 = conn.GetStringProperty("oauthaccesstoken");
                    text3 = conn.GetStringProperty("oauthaccesstokensecret");
                    text4 = conn.GetStringProperty("oauthclientid");
                    text5 = conn.GetStringProperty("oauthclientsecret");
                }
                else
                {
                    text4 = text6;
                    text5 = text7;
                    row.setProperty("IsEvdeFenOAuth", "true");
                }
            }
            else
            {
                // Case B is that there is no complete configured token pair, but a persisted
                // token, secret and client id all exist. The persisted token is reused only when
                // it was stored under the same client id that will be used now. If it wasn't, user
                // and password are needed to request a new token.
                flag3 = (StringUtil.isEmpty(conn.GetStringProperty("_persist_oauthaccesstoken")) || StringUtil.isEmpty(conn.GetStringProperty("_persist_oauthaccesstokensecret")) || StringUtil.isEmpty(conn.GetStringProperty("_persist_oauthclientid")));
                if (!flag3)
                {
                    flag3 = (StringUtil.isEmpty(conn.GetStringProperty("oauthclientid")) || StringUtil.isEmpty(conn.GetStringProperty("oauthclientsecret")));
                    if (!flag3)
                    {
                        text4 = conn.GetStringProperty("oauthclientid");
                        text5 = conn.GetStringProperty("oauthclientsecret");
                        // For example, if the configured client id is "abc" and the persisted one
                        // is "abc", the persisted token and secret are reused. If the persisted
                        // one is "xyz", the token stays as configured, and with user and password
                        // present flag requests a Web authentication.
                        bool flag4 = text4.Equals(conn.GetStringProperty("_persist_oauthclientid"));
                        if (flag4)
                        {
                            text2 = conn.GetStringProperty("_persist_oauthaccesstoken");
                            text3 = conn.GetStringProperty("_persist_oauthaccesstokensecret");
                        }
                        else
                        {
                            flag3 = (StringUtil.isEmpty(conn.GetStringProperty("user")) || StringUtil.isEmpty(conn.GetStringProperty("password")));
                            if (!flag3)
                            {
                                flag = true;
                            }
                        }
                    }
                    else
                    {
                        // This is the same check for the built-in client: persisted tokens are
                        // reused only if they were persisted under the decrypted client id.
                        bool flag4 = text6.Equals(conn.GetStringProperty("_persist_oauthclientid"));
                        if (flag4)
                        {
                            text2 = conn.GetStringProperty("_persist_oauthaccesstoken");
                            text3 = conn.GetStringProperty("_persist_oauthaccesstokensecret");
                            text4 = text6;
                            text5 = text7;
                            row.setProperty("IsEvdeFenOAuth", "true");
                        }
                        else
                        {
                            text4 = text6;
                            text5 = text7;
                            flag3 = (StringUtil.isEmpty(conn.GetStringProperty("user")) || StringUtil.isEmpty(conn.GetStringProperty("password")));
                            if (!flag3)
                            {
                                flag2 = true;
                            }
                        }
                    }
                }
                else
                {
                    // Case C is that nothing usable was persisted. A complete configured client
                    // pair leads to the Web flow and a missing one to the built-in client and the
                    // App flow, each only when user and password are both set.
                    flag3 = (StringUtil.isEmpty(conn.GetStringProperty("oauthclientid")) || StringUtil.isEmpty(conn.GetStringProperty("oauthclientsecret")));
                    if (!flag3)
                    {
                        text4 = conn.GetStringProperty("oauthclientid");
                        text5 = conn.GetStringProperty("oauthclientsecret");
                        flag3 = (StringUtil.isEmpty(conn.GetStringProperty("user")) || StringUtil.isEmpty(conn.GetStringProperty("password")));
                        if (!flag3)
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        text4 = text6;
                        text5 = text7;
                        flag3 = (StringUtil.isEmpty(conn.GetStringProperty("user")) || StringUtil.isEmpty(conn.GetStringProperty("password")));
                        if (!flag3)
                        {
                            flag2 = true;
                        }
                    }
                }
            }
            // The useapponlyauthentication setting is honoured only when the chosen client is not
            // the built-in one and no Web authentication is pending. Otherwise it is forced to
            // "false". A missing setting becomes "false" through the default passed to toBoolean.
            bool flag5 = text6.Equals(text4) || flag;
            if (!flag5)
            {
                row.setProperty("use_app_only_authentication", "" + StringUtil.toBoolean(conn.GetStringProperty("useapponlyauthentication"), false));
            }
            else
            {
                row.setProperty("use_app_only_authentication", "false");
            }
            // The client credentials go on the row before Authenticate runs, because the
            // authenticator receives the row. authmode is cleared afterwards, and the token it
            // returns replaces text2 and text3.
            if (flag)
            {
                row.setProperty("oauth_client_id", text4);
                row.setProperty("oauth_client_secret", text5);
                OAuthAuthenticator oAuthur = new OAuthAuthenticator();
                oAuthur.Authenticate(context, row, "Web");
                row.setProperty("authmode", "");
                text2 = oAuthur.AccessToken;
                text3 = oAuthur.AccessTokenSecret;
            }
            else
            {
                // App flow: the built-in client and the IsEvdeFenOAuth marker are placed on the
                // row before authenticating with "App". The returned token then replaces text2 and
                // text3.
                if (flag2)
                {
                    text4 = text6;
                    text5 = text7;
                    flag5 = (StringUtil.isEmpty(conn.GetStringProperty("user")) || StringUtil.isEmpty(conn.GetStringProperty("password")));
                    if (!flag5)
                    {
                        row.setProperty("oauth_client_id", text4);
                        row.setProperty("oauth_client_secret", text5);
                        row.setProperty("IsEvdeFenOAuth", "true");
                        OAuthAuthenticator oAuthur = new OAuthAuthenticator();
                        oAuthur.Authenticate(context, row, "App");
                        row.setProperty("authmode", "");
                        text2 = oAuthur.AccessToken;
                        text3 = oAuthur.AccessTokenSecret;
                    }
                }
            }
            // The non-empty token, secret and client id are persisted so that a later call can
            // take case B. Failures to persist are swallowed and do not stop configuration. The
            // client secret is never persisted.
            flag5 = StringUtil.isEmpty(text2);
            if (!flag5)
            {
                try
                {
                    conn.TrySetProperty("_persist_oauthaccesstoken", text2);
                }
                catch (Exception)
                {
                }
            }
            flag5 = StringUtil.isEmpty(text3);
            if (!flag5)
            {
                try
                {
                    conn.TrySetProperty("_persist_oauthaccesstokensecret", text3);
                }
                catch (Exception)
                {
                }
            }
            flag5 = StringUtil.isEmpty(text4);
            if (!flag5)
            {
                try
                {
                    conn.TrySetProperty("_persist_oauthclientid", text4);
                }
                catch (Exception)
                {
                }
            }
            // These four properties are always written, even when the value is empty or null, so
            // they overwrite anything the row already held.
            row.setProperty("oauth_client_id", text4);
            row.setProperty("oauth_client_secret", text5);
            row.setProperty("token", text2);
            row.setProperty("secret_key", text3);
            flag5 = !StringUtil.isEmpty(conn.GetStringProperty("searchterms"));
            if (flag5)
            {
                row.setProperty("searchterms", conn.GetStringProperty("searchterms"));
            }
            // accountid is copied only when the row does not already have one. It is read under
            // "accountid" and written under "AccountId".
            flag5 = (StringUtil.isEmpty(row.getProperty("accountid")) && !StringUtil.isEmpty(conn.GetStringProperty("accountid")));
            if (flag5)
            {
                row.setProperty("AccountId", conn.GetStringProperty("accountid"));
            }
        }

        /// <summary>
        /// Copies each filter field named in ConnectorOperation.FilterFieldNames from the context
        /// arguments to the row under the same name. Arguments that StringUtil.isEmpty reports as
        /// empty are skipped, so they leave existing row values alone.
        /// </summary>
        public static void CopyInputs(IInfoRow row, OperationContext context)
        {
            for (int i = 0; i < ConnectorOperation.FilterFieldNames.Length; i++)
            {
                string text = ConnectorOperation.FilterFieldNames[i];
                bool flag = StringUtil.isEmpty(context.getArgument(text));
                if (!flag)
                {
                    row.setProperty(text, context.getArgument(text));
                }
            }
        }

        /// <summary>
        /// Returns the configured search terms. When StringUtil.isEmpty reports them as empty, it
        /// returns "" instead, so callers get a string rather than whatever the connection held.
        /// </summary>
        public static string GetSearchTerms(ConnectionBase conf)
        {
            string result = "";
            bool flag = StringUtil.isEmpty(conf.GetStringProperty("searchterms"));
            if (!flag)
            {
                result = conf.GetStringProperty("searchterms");
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// An explicitly configured access token wins. The value persisted by ConfigureConnection
        /// is the fallback, and "" is returned when neither is set.
        /// </summary>
        public static string GetAccessToken(ConnectionBase conf)
        {
            string text = "";
            bool flag = StringUtil.isEmpty(conf.GetStringProperty("oauthaccesstoken"));
            if (!flag)
            {
                text = conf.GetStringProperty("oauthaccesstoken");
            }
            flag = (StringUtil.isEmpty(text) && !StringUtil.isEmpty(conf.GetStringProperty("_persist_oauthaccesstoken")));
            if (flag)
            {
                text = conf.GetStringProperty("_persist_oauthaccesstoken");
            }
            return text;
        }

        /// <summary>
        /// This uses the same precedence as GetAccessToken but decides independently. If only one
        /// configured property is set, the token and the secret can come from different sources.
        /// </summary>
        public static string GetAccessTokenSecret(ConnectionBase conf)
        {
            string text = "";
            bool flag = StringUtil.isEmpty(conf.GetStringProperty("oauthaccesstokensecret"));
            if (!flag)
            {
                text = conf.GetStringProperty("oauthaccesstokensecret");
            }
            flag = (StringUtil.isEmpty(text) && !StringUtil.isEmpty(conf.GetStringProperty("_persist_oauthaccesstokensecret")));
            if (flag)
            {
                text = conf.GetStringProperty("_persist_oauthaccesstokensecret");
            }
            return text;
        }
    }
}
