/*
 * Called with OAuth settings and a client to authorize.
 */
namespace QueryEngine {
	internal interface IOAuthHandler {
		void OnAuthorize(QueryEngine.OAuthSettings settings, OAuthClient client);
	}

}
