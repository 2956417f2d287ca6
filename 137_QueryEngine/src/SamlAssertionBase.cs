/*
 * Authenticates from a source and a node, and exposes an access key id, secret key, session token
 * and expiration.
 */
namespace QueryEngine {
    internal interface SamlAssertionBase {
		void Authenticate(QueryEngine.IResultSource source, QueryEngine.IDocumentNode node);
		string GetAccessKeyId();
		string GetSecretAccessKey();
		string GetSessionToken();
		string GetExpiration();
	}
}
