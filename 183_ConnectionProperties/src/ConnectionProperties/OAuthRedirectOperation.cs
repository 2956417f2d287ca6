/*
 * Builds an OAuth authorization URL from the current context and pushes it as the "url" attribute
 * of one output row, with no token exchange. A non-empty scope property is copied into the auth
 * parameters before the BeforeAuthorize hook runs.
 */
namespace ConnectionProperties {
    internal class OAuthRedirectOperation : CallDefinition {
        public string GetTag() {
            var ret = string.Empty;
            return ret;
        }

        public void Execute(ContextHandle a) {
            var outBoundAuthInfo = IAuthContext.FromContext(a);
            if (!PropertyNameValidator.IsNullOrEmpty(a.GetProperty("scope"))) {
                outBoundAuthInfo.GetParameters().Put("scope", a.GetProperty("scope"));
            }

            BeforeAuthorize(a, outBoundAuthInfo);
            string url;
            try {
                url = OAuthFlow.GetAuthorizationUrl(outBoundAuthInfo, a, true);
                RedirectToUrl(a, url);
            }
            catch (QueueException ex) {
                // A QueueException from building or emitting the URL goes to ThrowError, which
                // rethrows unless overridden.
                ThrowError(ex);
            }
        }

        // Points of extension
        public virtual void BeforeAuthorize(ContextHandle a, IAuthContext b) {
        }

        public virtual void ThrowError(QueueException a) {
            throw a;
        }

        public virtual void RedirectToUrl(ContextHandle a, string b) {
            a.SetOutputAttr("url", b);
            a.PushOutput();
        }
    }
}
