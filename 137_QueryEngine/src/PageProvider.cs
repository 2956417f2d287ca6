/*
 * Accepts a token string through SetToken.
 */
namespace QueryEngine {
	internal interface PageProvider {
		void SetToken(string token);
	}

}
