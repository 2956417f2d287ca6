/*
 * Asks the session authenticator-request endpoint to start an external browser login, then stores
 * the returned single sign-on URL, token URL and proof key in the connection properties. Connect
 * reads user, account, URL, version and port from this.settings and derives the account from the
 * URL host when none is set. It posts the request and streams the reply through the nested WS
 * handler without building a document tree. WS records the values of the labels it recognizes as
 * the parser reports them. Connect then either saves those values and calls swap, or throws a
 * CoreException built from the reply's message and code.
 */
using System;
using System.Text;

namespace EvdeFen.ODBCm.Snowflake {
    /// <summary>
    /// This is an Authenticator for the external browser login.
    /// </summary>
    internal class Authenticator_OKTA : Authenticator, IDelegate {
        /// <summary>
        /// The constructor.
        /// </summary>
        public Authenticator_OKTA() : base() {}

        #region Interface implement
        public string GetString() { return null; }
        #endregion

        /// <summary>
        /// Requests the single sign-on URL, the token URL and the proof key for the external browser login.
        /// </summary>
        /// <param name="connProperties">Connection properties for logging in.</param>
        /// <exception cref="CoreException">If the parameter of connection properties is invalid or the request fails.</exception>
        public void Connect(OSettings connProperties) {
            this.validate_settings(connProperties);
            var version = this.settings.value("snowflakeversion");
            var url = this.settings.value("url");
            var user = this.settings.value("user");
            var account = this.settings.value("account");
            if (Utilities.isblank(user))
                throw new CoreException("CoreException", Utilities.format("The parameter '{0}' is missing from the connection properties.", "user"));
            // With no account set, the account is taken from the URL text between "://" and the
            // first '.'. The nameEnd > nameStart check skips URLs that lack either marker or whose
            // first dot comes before the scheme separator.
            if (Utilities.isblank(account) && !Utilities.isblank(url)) {
                var nameStart = url.IndexOf("://");
                var nameEnd = url.IndexOf(".");
                if (nameStart > 0 && nameEnd > nameStart)
                    account = StringHelper.mid(url, nameStart + 3, nameEnd);
            }

            // A blank or unparsable port falls back to 80; it is sent as
            // BROWSER_MODE_REDIRECT_PORT.
            var port = Utilities.parseInt(this.settings.value("port"), 80);

            StringBuilder loginUrl = new StringBuilder();
            // A blank or null url makes the last-character access fail; that failure is caught
            // here and rethrown as a CoreException with an empty code.
            try {
                loginUrl.Append(url);
                if (url[url.Length - 1] != '/')
                    loginUrl.Append("/");
                loginUrl.Append("session/authenticator-request");
            } catch (Exception e) {
                throw new CoreException("", Utilities.getExceptionMessage(e), e);
            }

            PairList data = new PairList();
            data.Add("ACCOUNT_NAME");
            data.Add(account);
            data.Add("AUTHENTICATOR");
            data.Add("externalbrowser");
            data.Add("BROWSER_MODE_REDIRECT_PORT");
            data.Add(port);
            data.Add("CLIENT_APP_VERSION");
            data.Add(version);
            data.Add("CLIENT_APP_ID");
            data.Add("JDBC");
            data.Add("LOGIN_NAME");
            data.Add(user);

            PairList body = new PairList();
            body.Add("inFlightCtx");
            body.Add(new JsonObject());
            body.Add("data");
            body.Add(data);

            var getter = new WS();
            using (JsonParser parser = new JsonParser(getter)) {
                try {
                    string response = send(loginUrl.ToString(), toJson(body));
                    parser.load(response);
                    // No document tree is built; values reach WS through its callbacks as they are
                    // parsed.
                    parser.setBuildDom(false);
                    parser.config("StringProcessingOptions=1");
                    parser.config("CacheContent=False");
                    parser.parse();
                } catch (DriverException) {
                    throw;
                } catch (Exception ex) {
                    throw new CoreException("CoreException", Utilities.getExceptionMessage(ex), ex);
                }
            }

            // ssourl, tokenurl and proofkey are the key names that Authenticator_FederatedSAML
            // later reads when it builds its login request.
            if (getter.success == true) {
                connProperties.set("ssourl", getter.ssoUrl);
                connProperties.set("tokenurl", getter.tokenUrl);
                connProperties.set("proofkey", getter.proofkey);
                connProperties.swap();
            } else {
                // The error text is the message followed by the code in parentheses. For example,
                // message "Denied" and code "E1" give "Denied(E1)"; with neither present, the
                // message is empty.
                StringBuilder errorString = new StringBuilder();
                if (!Utilities.isblank(getter.message))
                    errorString.Append(getter.message);
                if (!Utilities.isblank(getter.code))
                    errorString.Append("(").Append(getter.code).Append(")");
                throw new CoreException("CoreException", errorString.ToString());
            }
        }

        /// <summary>
        /// Streaming handler that remembers the latest label in currentTag and assigns the next
        /// property value to the matching field. Labels are matched by name alone, at any nesting
        /// depth, and onEnd clears the tag so values after a closed element are not assigned to the
        /// wrong field.
        /// </summary>
        internal sealed class WS : IJsonHandler {
            public bool success;
            public string ssoUrl;
            public string tokenUrl;
            public string proofkey;
            public string code;
            public string message;
            string currentTag;
            public WS() {
                success = false;
            }
            public void onProperty(string value) {
                if (Utilities.isequal("tokenUrl", currentTag))
                    this.tokenUrl = stringValue(value);
                else if (Utilities.isequal("ssoUrl", currentTag))
                    this.ssoUrl = stringValue(value);
                else if (Utilities.isequal("proofkey", currentTag))
                    this.proofkey = stringValue(value);
                else if (Utilities.isequal("success", currentTag)) {
                    // An unparsable success value is ignored, which leaves success false so
                    // Connect takes the error path.
                    try {
                        success = Utilities.parseBool(value, false);
                    } catch (Exception) {}
                }
                else if (Utilities.isequal("code", currentTag))
                    this.code = stringValue(value);
                else if (Utilities.isequal("message", currentTag))
                    message = stringValue(value);
            }
            public void begin() { }
            public void onEnd(string label) {
                currentTag = null;
            }
            public void onError(int line, string reason) {}
            public void onBegin(string label) {}
            public void onComment(string text) {}
            public void end() { }
            public void onLabel(string label) {
                currentTag = label;
            }
            /// <summary>
            /// The literal text "null" is treated as a missing value.
            /// </summary>
            private string stringValue(string value) {
                if (value == null || value.Equals("null"))
                    return null;
                return value;
            }
        }
    }
}
