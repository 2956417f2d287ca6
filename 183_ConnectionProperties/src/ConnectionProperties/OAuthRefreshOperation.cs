/*
 * Exchanges a refresh grant for new tokens: Execute sets the grant type to "refresh", calls the
 * BeforeAuthorize hook, authorizes, and pushes access token, refresh token and ExpiresIn as one
 * output row.
 */
namespace ConnectionProperties {
    internal class OAuthRefreshOperation : CallDefinition {
        public string GetTag() {
            // Returns null, not the empty string the authorize and redirect operations return.
            string ret = null;
            return ret;
        }

        protected internal IAuthContext OAuthContext;
        public void Execute(ContextHandle b) {
            this.OAuthContext = IAuthContext.FromContext(b);
            this.OAuthContext.SetGrantType("refresh");
            BeforeAuthorize(b, this.OAuthContext);
            try {
                OAuthFlow.Authorize(this.OAuthContext, b, true, 0);
                // SaveTokens is inside the try, so a QueueException it raises also reaches
                // ThrowError.
                SaveTokens(b, this.OAuthContext);
            }
            catch (QueueException ex) {
                this.ThrowError(ex);
            }
        }

        // Points of extension
        public virtual void BeforeAuthorize(ContextHandle b, IAuthContext e) {
        }

        public virtual void ThrowError(QueueException b) {
            throw b;
        }

        public virtual void SaveTokens(ContextHandle b, IAuthContext e) {
            b.SetOutputAttr("OAuthAccessToken", e.GetAccessToken());
            b.SetOutputAttr("OAuthRefreshToken", e.GetRefreshToken());
            b.SetOutputAttr("ExpiresIn", "" + e.GetExpiresIn());
            b.PushOutput();
        }
    }
}
