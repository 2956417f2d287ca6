/*
 * Runs an OAuth authorization from the current context and pushes the resulting tokens as one
 * output row. Execute builds the auth context, copies a non-empty scope property into its
 * parameters, calls the BeforeAuthorize hook, then authorizes. A QueueException goes to
 * HandleAuthError, which ends in a throw on every path here, so SaveTokens runs only after
 * success. Subclasses can override the three virtual hooks.
 */
namespace ConnectionProperties {
    internal class OAuthAuthorizeOperation : CallDefinition {
        protected internal string AuthMode;
        protected internal IAuthContext OAuthContext;
        public void Execute(ContextHandle a) {
            OAuthContext = IAuthContext.FromContext(a);
            if (!PropertyNameValidator.IsNullOrEmpty(a.GetProperty("scope"))) {
                OAuthContext.GetParameters().Put("scope", a.GetProperty("scope"));
            }

            this.AuthMode = a.GetProperty("AuthMode");
            BeforeAuthorize(a, OAuthContext);
            try {
                // Any AuthMode other than "WEB" by EqualsIgnoreCase, including an empty one,
                // passes 1 as the last argument; "WEB" passes 0.
                if (PropertyNameValidator.IsNullOrEmpty(this.AuthMode) || !PropertyNameValidator.EqualsIgnoreCase(this.AuthMode, "WEB")) {
                    OAuthFlow.Authorize(OAuthContext, a, true, 1);
                }
                else {
                    OAuthFlow.Authorize(OAuthContext, a, true, 0);
                }
            }
            catch (QueueException ex) {
                HandleAuthError(ex);
            }

            SaveTokens(a, OAuthContext);
        }

        // Points of extension
        public virtual void BeforeAuthorize(ContextHandle a, IAuthContext b) {
        }

        public virtual void SaveTokens(ContextHandle a, IAuthContext b) {
            a.SetOutputAttr("OAuthAccessToken", b.GetAccessToken());
            a.SetOutputAttr("OAuthRefreshToken", b.GetRefreshToken());
            // ExpiresIn is stored as its decimal string.
            a.SetOutputAttr("ExpiresIn", "" + b.GetExpiresIn());
            // All three values go out in a single pushed row.
            a.PushOutput();
        }

        /// <summary>
        /// A provider "error" is reported only when no auth code came back. The description
        /// parameter name defaults to "error_description", and URL decoding is applied only for that one server
        /// URL.
        /// </summary>
        public virtual void HandleAuthError(QueueException a) {
            var paramsMap = OAuthContext.GetResponseParameters();
            var errorDescriptionParameterName = PropertyNameValidator.Coalesce(OAuthContext.GetContext().GetProperty("errorDescriptionParameterName"), "error_description");
            // True only for one fixed server URL; only then are the provider values URL-decoded.
            var scheme = PropertyNameValidator.EqualsIgnoreCase(OAuthContext.GetServerUrl(), "https://oauth.vendor.example/oauth/");
            // The provider's "error" parameter becomes the start of the message.
            var errorDescription = (string)paramsMap.Get("error");
            // Example: error "access_denied" with description "User%20cancelled" and no auth code,
            // at the matching server, gives "access_denied : User cancelled"; at any other server
            // the description stays encoded.
            if (!PropertyNameValidator.IsNullOrEmpty(errorDescription) && PropertyNameValidator.IsNullOrEmpty(OAuthContext.GetAuthCode())) {
                if (scheme) {
                    errorDescription = PropertyNameValidator.UrlDecode(errorDescription);
                }

                // The description is appended only when present.
                var error = (string)paramsMap.Get(errorDescriptionParameterName);
                if (!PropertyNameValidator.IsNullOrEmpty(error)) {
                    if (scheme) {
                        errorDescription = errorDescription + " : " + PropertyNameValidator.UrlDecode(error);
                    }
                    else {
                        errorDescription = errorDescription + " : " + error;
                    }
                }

                throw ErrorFactory.CreateError("500", errorDescription);
            }

            // One fixed timeout text is replaced by a longer explanation; any other failure,
            // including a provider error when an auth code exists, rethrows the original
            // exception.
            if (a.GetText().Equals("Timeout. Please try again."))
                throw ErrorFactory.CreateError("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
            throw a;
        }

        public string GetTag() {
            var ret = string.Empty;
            return ret;
        }
    }
}
