/*
 * Declares a single method that takes a document editor and returns a response string.
 */
namespace QueryEngine {
	internal interface AuthenticatorBase {
		string GetSamlResponse(QueryEngine.IDocumentEditor document);
	}

}
