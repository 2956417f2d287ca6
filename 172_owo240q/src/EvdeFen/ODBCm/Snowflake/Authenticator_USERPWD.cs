/*
 * Logs in with a user name and password through an identity provider. It first asks the
 * authenticator-request endpoint for the provider's single sign-on URL, then obtains a SAML
 * response from it with OktaSamlRequester. The SAML response is stored in this.options, and the
 * login is finished by running an Authenticator_FederatedSAML through settings.ConnectWith, with
 * this instance passed along. The ssoUrl field carries the URL from requestSsoUrl to the
 * requester.
 */
using System;
using System.Text;

namespace EvdeFen.ODBCm.Snowflake {
    /// <summary>
    /// This is an Authenticator for user names and passwords at an Okta identity provider.
    /// </summary>
    internal class Authenticator_USERPWD : Authenticator, IDelegate, IResponseListener {
        private string ssoUrl;

        /// <summary>
        /// The constructor.
        /// </summary>
        public Authenticator_USERPWD() : base() {}

        #region Interface implement
        public string GetString() { return null; }
        #endregion

        /// <summary>
        /// Obtains a SAML response from the identity provider and logs in with it.
        /// </summary>
        /// <param name="connProperties">Connection properties for logging in.</param>
        /// <exception cref="CoreException">If the parameter of connection properties is invalid.</exception>
        public void Connect(OSettings connProperties) {
            // url, user and account must be present, together with either a password or a SAML
            // response.
            this.validate_settings(connProperties);

            if (Utilities.isblank(connProperties.value("url")))
                throw new CoreException("CoreException", Utilities.format("The parameter '{0}' is missing from the connection properties.", "url"));
            if (Utilities.isblank(connProperties.value("user")))
                throw new CoreException("CoreException", Utilities.format("The parameter '{0}' is missing from the connection properties.", "user"));
            if (Utilities.isblank(connProperties.value("account")))
                throw new CoreException("CoreException", Utilities.format("The parameter '{0}' is missing from the connection properties.", "account"));
            if (Utilities.isblank(connProperties.value("password")) && Utilities.isblank(connProperties.value("samlresponse")))
                throw new CoreException("CoreException", Utilities.format("The parameter '{0}' is missing from the connection properties.", "password"));

            requestSsoUrl();
            // The object stored under "connection" must be a DriverConnection, because it is cast
            // to that type before being used as the log source.
            var samlResult = new OktaSamlRequester(ssoUrl, (ILogSource)(DriverConnection)connProperties.getObject("connection")).getSamlResponse(connProperties);
            // samlresponse is the key that Authenticator_FederatedSAML checks first when it
            // chooses credentials, so the federated login sends the SAML response instead of a
            // password.
            this.options.set("samlresponse", samlResult);
            var federated = new Authenticator_FederatedSAML();
            this.settings.ConnectWith(federated, this.options, this);
        }

        /// <summary>
        /// Posts the account, with the provider domain as AUTHENTICATOR, and reads data/ssoUrl from
        /// the reply when success is true. The domain comes from "domain" or, if that is blank,
        /// from "ssoidpdomain". With both blank, a CoreException is thrown before any request is
        /// sent.
        /// </summary>
        private void requestSsoUrl() {
            StringBuilder loginUrl = new StringBuilder();
            string url = this.settings.value("url");
            if (url[url.Length - 1] != '/')
                url += "/";
            loginUrl.Append(url).Append("session/authenticator-request");

            PairList data = new PairList();
            data.Add("ACCOUNT_NAME");
            data.Add(this.settings.value("account"));
            data.Add("AUTHENTICATOR");
            string domain = Utilities.firstNonBlank(this.settings.value("domain"), this.settings.value("ssoidpdomain"));
            if (Utilities.isblank(domain))
                throw new CoreException("CoreException", "The OKTA Domain was missed from the connection string.");
            data.Add(domain);

            PairList body = new PairList();
            body.Add("inFlightCtx");
            body.Add(new JsonObject());
            body.Add("data");
            body.Add(data);

            JsonParser parser = new JsonParser();
            string code = null;
            string message = null;
            try {
                string response = send(loginUrl.ToString(), toJson(body));
                parser.load(response);
                parser.setBuildDom(true);
                parser.parse();
                // A reply without /json/success counts as a failure.
                bool success = false;
                if (parser.hasXPath("/json/success")) {
                    parser.setXPath("/json/success");
                    success = Utilities.parseBool(parser.getValue(), false);
                }
                if (success) {
                    parser.setXPath("/json/data/ssoUrl");
                    ssoUrl = Utilities.unescape(parser.getValue(), true);
                    parser.setXPath("/json/data/tokenUrl");
                } else {
                    if (parser.hasXPath("/json/code")) {
                        parser.setXPath("/json/code");
                        code = parser.getValue();
                    }
                    if (parser.hasXPath("/json/message")) {
                        parser.setXPath("/json/message");
                        message = parser.getValue();
                    }
                    // The error reads "[code] message"; for example, code E1 and message Denied
                    // give "Error: [E1] Denied". With neither present, nothing is thrown and
                    // ssoUrl keeps its earlier value.
                    StringBuilder error = new StringBuilder();
                    if (!Utilities.isblank(code))
                        error.Append("[").Append(code).Append("] ");
                    if (!Utilities.isblank(message))
                        error.Append(message);
                    if (error.Length > 0)
                        throw new CoreException("CoreExceptio", "Error: " + error.ToString());
                }
            } catch (DriverException) {
                throw;
            } catch (Exception ex) {
                throw new CoreException("CoreException", Utilities.getExceptionMessage(ex), ex);
            }
        }

        /// <summary>
        /// The response itself is not examined; only swap is run on the settings.
        /// </summary>
        public void OnResponse(OMap response) {
            this.settings.swap();
        }
    }
}
