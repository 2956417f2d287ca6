/*
 * Runs an OAuth1 authorization step through OAuthFlow.p. It stores the returned url on the
 * request, along with the config's U and J values as AuthToken and AuthKey, and then calls Tb.
 */
namespace JiraConnector {
    internal class OAuth1Authorizer : ExecutableOperation {
        public string GetDefaultValue() {
            string text = "";
            return text;
        }

        public void Authorize(OperationRequest a) {
            var config = OAuth1Helper.BuildOAuthConfig(a);
            var url = "";
            try {
                url = OAuthFlow.p(config, a, true);
            } catch (System.Exception ex) {
                // HTTP status 201 becomes a 401 credentials error. A BatchException is rethrown as
                // it is, and any other exception becomes a 500 error carrying its text.
                if (ex is HttpStatusException && ((HttpStatusException)ex).D() == 201)
                    throw CloudIdErrors.CreateCloudIdError("401", "Authorization process failed. Please check for missing or invalid credentials.");

                if (ex is BatchException)
                    throw(BatchException) ex;

                throw CloudIdErrors.CreateCloudIdError("500", ConnectionStringParser.rW(ex));
            }

            a.IO("url", url);
            a.IO("AuthToken", config.U());
            a.IO("AuthKey", config.J());
            a.Tb();
        }
    }
}
