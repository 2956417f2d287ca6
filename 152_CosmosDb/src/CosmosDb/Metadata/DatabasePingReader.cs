/*
 * Sends one signed GET to the account's database feed with "x-ms-max-item-count" set to 1, so the
 * response holds at most one database. Unlike the list reader, it passes no callback object to
 * RequestContext.Xa.
 */
namespace CosmosDb.Metadata {
	internal class DatabasePingReader: DocumentDbBase, IAuthStep {
		public void Execute(RequestContext context) {
			InitializeFromContext(context);
			string token = CreateAuthToken("GET", "", "dbs");
			RequestHeaders.UN("token", token);
			RequestHeaders.UN("x-ms-date", RequestDate);
			RequestHeaders.UN("x-ms-max-item-count", "1");
			RequestHeaders.UN("repeatelementxpath", "/json");
			RequestHeaders.UN("requesttype", "GET");
			RequestHeaders.UN("url", AccountEndpoint + "/dbs");
			RequestContext.Xa(new QueryRequest(), RequestHeaders);
		}
		public string GetDefaultText() {
			return null;
		}
	}
}
