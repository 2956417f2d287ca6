/*
 * Logs in to the service's session login-request endpoint with one of several kinds of credential
 * and hands the reply to a response parser. Connect checks the required properties and builds the
 * URL with optional warehouse, database, schema and role query parameters. It then posts a JSON
 * body whose data section comes from get_sso_attributes, which embeds the session parameters that
 * getAttributes builds. The requested database and schema are kept in fields so that
 * WhenRequestSend can compare them with the names the reply reports. Failures other than
 * DriverException are rewrapped as CoreException.
 */
using System;

namespace EvdeFen.ODBCm.Snowflake {
    /// <summary>
    /// This is an Authenticator for the login request
    /// </summary>
    internal class Authenticator_FederatedSAML : Authenticator, IDelegate, IRequestSendListener {
        /// <summary>
        /// Parser created afresh for each login reply; this instance is attached to it before the
        /// reply is loaded.
        /// </summary>
        private IResponseParser responseParser;
        /// <summary>
        /// Database requested in the URL. It stays null when none was given, which turns off the
        /// database-name comparison in WhenRequestSend.
        /// </summary>
        string req_database = null;
        /// <summary>
        /// Schema requested in the URL. It stays null when none was given, which turns off the
        /// schema-name comparison in WhenRequestSend.
        /// </summary>
        string req_schema = null;
        public string GetString() { return null; }
        #region Interface implement
        /// <summary>
        /// Requires url and account. The user may be blank only for the OAuth, PKCE, AzureMSI and
        /// OAuthClient types. At least one of password, samlresponse, jwt_token, externaltoken or
        /// oauth_token must be present, and the error for that case names password.
        /// </summary>
        public void Connect(OSettings connProperties) {
            this.validate_settings(connProperties);
            string loginUrl = connProperties.value("url");
            if (Utilities.isblank(loginUrl)) {
                throw new CoreException("CoreException", Utilities.format("The parameter '{0}' is missing from the connection properties.", "url"));
            }
            if (Utilities.isblank(connProperties.value("user")) && !Utilities.isequal(connProperties.getType(), "OAuth") && !Utilities.isequal(connProperties.getType(), "PKCE") && !Utilities.isequal(connProperties.getType(), "AzureMSI") && !Utilities.isequal(connProperties.getType(), "OAuthClient")) {
                throw new CoreException("CoreException", Utilities.format("The parameter '{0}' is missing from the connection properties.", "user"));
            }
            if (Utilities.isblank(connProperties.value("account"))) {
                throw new CoreException("CoreException", Utilities.format("The parameter '{0}' is missing from the connection properties.", "account"));
            }
            if (Utilities.isblank(connProperties.value("password")) && Utilities.isblank(connProperties.value("samlresponse")) && Utilities.isblank(connProperties.value("jwt_token")) && Utilities.isblank(connProperties.value("externaltoken")) && Utilities.isblank(connProperties.value("oauth_token"))) {
                throw new CoreException("CoreException", Utilities.format("The parameter '{0}' is missing from the connection properties.", "password"));
            }
            // The blank check on url above guarantees at least one character, so indexing the last
            // one is in range; a slash is added only when it is missing.
            loginUrl += (loginUrl[loginUrl.Length - 1] == '/') ? "" : "/";
            loginUrl += "session/v1/login-request" + "?";
            // Each optional parameter is appended as name=value followed by '&', and requestId is
            // always added last, so the query never ends in a dangling '&'. For example, with only
            // a warehouse WH and a schema S, the query after "login-request?" becomes
            // warehouse=WH&schemaName=S&requestId=... .
            string wh = connProperties.value("warehouse");
            if (!Utilities.isblank(wh)) {
                loginUrl = loginUrl + "warehouse=" + Utilities.URLEncode(connProperties.value("warehouse")) + '&';
            }
            string db = connProperties.value("database");
            if (!Utilities.isblank(db)) {
                req_database = connProperties.value("database");
                loginUrl = loginUrl + "databaseName=" + Utilities.URLEncode(req_database) + '&';
            }
            string sc = connProperties.value("schema");
            if (!Utilities.isblank(sc)) {
                req_schema = connProperties.value("schema");
                loginUrl = loginUrl + "schemaName=" + Utilities.URLEncode(req_schema) + '&';
            }
            string rolename = connProperties.value("rolename");
            if (!Utilities.isblank(rolename)) {
                loginUrl = loginUrl + "roleName=" + Utilities.URLEncode(connProperties.value("rolename")) + '&';
            }

            loginUrl += "requestId=" + ((!Utilities.isblank(this.options.value("ssourl")) || !Utilities.isblank(this.options.value("tokenurl"))) ? "guid" : Utilities.getUUID());

            // The body holds an empty inFlightCtx object and the data section; entries are added
            // as alternating names and values.
            PairList body = new PairList();
            body.Add("inFlightCtx");
            body.Add(new JsonObject());
            body.Add("data");
            body.Add(get_sso_attributes(connProperties));

            try {
                string req = toJson(body);
                string response = send(loginUrl, req);
                // The reply is handled by a fresh Authenticator_SAML built from the current
                // settings. This authenticator is attached to it before the reply is loaded and
                // connect is run.
                responseParser = new Authenticator_SAML(this.settings);
                responseParser.attach(this);
                responseParser.init(",");
                responseParser.loadFromBegin(response, "$.");
                responseParser.connect(true);
            } catch (DriverException) {
                throw;
            } catch (Exception ex) {
                throw new CoreException("CoreException", Utilities.getExceptionMessage(ex), ex);
            }
        }
        /// <summary>
        /// Builds the data section: client environment, account, session parameters, client
        /// details, Duo method, then exactly one set of credentials. The credential branch is
        /// chosen by first match: samlresponse from the given properties, then jwt_token,
        /// externaltoken and oauth_token from this.settings, and the password otherwise. For
        /// example, with both a JWT and a password set, only the JWT and the login name are sent.
        /// </summary>
        PairList get_sso_attributes(OSettings connProperties) {
            PairList data = new PairList();
            data.Add("CRL_ENABLED");
            data.Add(false);
            data.Add("APPLICATION");
            data.Add(connProperties.value("applicationname"));

            PairList request_data = new PairList();
            request_data.Add("ACCOUNT_NAME");
            request_data.Add(connProperties.value("account"));
            request_data.Add("SESSION_PARAMETERS");
            request_data.Add(getAttributes(connProperties));
            request_data.Add("CLIENT_APP_VERSION");
            request_data.Add(connProperties.value("snowflakeversion"));
            request_data.Add("CLIENT_APP_ID");
            request_data.Add("JDBC");
            // The value sent is "passcode", followed by a PASSCODE entry, when an MFA passcode is
            // given, and "push" otherwise.
            request_data.Add("EXT_AUTHN_DUO_METHOD");
            if (!Utilities.isblank(connProperties.value("mfapasscode"))) {
                request_data.Add("passcode");
                request_data.Add("PASSCODE");
                request_data.Add(connProperties.value("mfapasscode"));
            } else {
                request_data.Add("push");
            }
            request_data.Add("CLIENT_ENVIRONMENT");
            request_data.Add(data);
            string sr = connProperties.value("samlresponse");
            if (!Utilities.isblank(sr)) {
                request_data.Add("LOGIN_NAME");
                request_data.Add(connProperties.value("user"));
                request_data.Add("SAML_RESPONSE");
                request_data.Add(sr);
            } else if (!Utilities.isblank(this.settings.value("jwt_token"))) {
                request_data.Add("AUTHENTICATOR");
                request_data.Add("SNOWFLAKE_JWT");
                request_data.Add("TOKEN");
                request_data.Add(Utilities.quota(this.settings.value("jwt_token"), false));
                request_data.Add("LOGIN_NAME");
                request_data.Add(Utilities.quota(connProperties.value("user"), false));
            } else if (!Utilities.isblank(this.settings.value("externaltoken"))) {
                request_data.Add("PROOF_KEY");
                request_data.Add(Utilities.quota(this.settings.value("proofkey"), false));
                request_data.Add("AUTHENTICATOR");
                request_data.Add("EXTERNALBROWSER");
                request_data.Add("TOKEN");
                request_data.Add(Utilities.quota(this.settings.value("externaltoken"), false));
                request_data.Add("LOGIN_NAME");
                request_data.Add(Utilities.quota(connProperties.value("user"), false));
            } else if (!Utilities.isblank(this.settings.value("oauth_token"))) {
                request_data.Add("AUTHENTICATOR");
                request_data.Add("OAUTH");
                request_data.Add("TOKEN");
                request_data.Add(Utilities.quota(this.settings.value("oauth_token"), false));
            } else {
                request_data.Add("PASSWORD");
                request_data.Add(Utilities.quota(connProperties.value("password"), false));
                request_data.Add("LOGIN_NAME");
                request_data.Add(Utilities.quota(connProperties.value("user"), false));
            }
            return request_data;
        }
        /// <summary>
        /// Turns the semicolon-separated sessionparameters text into name/value entries and may add
        /// QUOTED_IDENTIFIERS_IGNORE_CASE from the ignorecase property. Items that do not split
        /// into exactly two parts, or that have a blank name or value, are skipped. For example,
        /// "TIMEZONE=UTC;BAD" yields only the TIMEZONE entry.
        /// </summary>
        PairList getAttributes(OSettings connProperties) {
            PairList attributes = new PairList();
            string sessionparameters = connProperties.value("sessionparameters");
            // Set when the session parameters already name QUOTED_IDENTIFIERS_IGNORE_CASE. The
            // ignorecase property is then not added, so the name is never sent twice.
            bool case_sensitive = false;
            if (!Utilities.isblank(sessionparameters)) {
                String[] options = Utilities.split(sessionparameters, true, ";");
                for (int i = 0; i < options.Length; i++) {
                    String[] pair = Utilities.split(options[i], true, "=");
                    if (pair.Length != 2) {
                        continue;
                    }
                    if (Utilities.isequal(pair[0], "QUOTED_IDENTIFIERS_IGNORE_CASE")) {
                        case_sensitive = true;
                    }
                    if (!(Utilities.isblank(pair[0]) || Utilities.isblank(pair[1]))) {
                        attributes.Add(Utilities.quota(pair[0], false));
                        attributes.Add(Utilities.quota(pair[1], false));
                    }
                }
            }
            // ignorecase is added only when it is non-blank and the session parameters did not
            // already set the same name. A value that does not parse as a boolean falls back to
            // false.
            if (!(case_sensitive || Utilities.isblank(connProperties.value("ignorecase")))) {
                bool ignoreCase = Utilities.parseBool(connProperties.value("ignorecase"), false);
                attributes.Add("QUOTED_IDENTIFIERS_IGNORE_CASE");
                attributes.Add(ignoreCase);
            }
            return attributes;
        }
        /// <summary>
        /// When the reply's database name and the requested one are both present and compare equal
        /// under Utilities.isequal, the reply's value is overwritten with the requested text; the
        /// schema name is handled the same way. If either side is blank, the reply is left
        /// untouched. swap runs afterwards in every case.
        /// </summary>
        public void WhenRequestSend(OSettings connProperties) {
            OMap resp = connProperties.getResponse();
            if (!(Utilities.isblank(resp.value("data.sessioninfo.databasename")) || Utilities.isblank(this.req_database))) {
                if (Utilities.isequal(this.req_database, resp.value("data.sessioninfo.databasename"))) {
                    resp.set("data.sessioninfo.databasename", this.req_database);
                }
            }
            if (!(Utilities.isblank(resp.value("data.sessioninfo.schemaname")) || Utilities.isblank(this.req_schema))) {
                if (Utilities.isequal(this.req_schema, resp.value("data.sessioninfo.schemaname"))) {
                    resp.set("data.sessioninfo.schemaname", this.req_schema);
                }
            }
            connProperties.swap();
        }
        #endregion
    }
}
