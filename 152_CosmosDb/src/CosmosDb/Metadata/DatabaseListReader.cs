/*
 * Enumerates the account's databases. Execute sends a signed GET to the account "/dbs" feed with
 * the repeating element "/json/Databases" and passes itself along. MapDatabase turns one database
 * document into a schema row. It stores the id and RID under "OTHER:SCHEMAID" and
 * "OTHER:SCHEMARID", which CollectionTableReader reads back.
 */
namespace CosmosDb.Metadata {
	internal class DatabaseListReader: DocumentDbBase, IAuthStep, eR {
		public void Execute(RequestContext context) {
			InitializeFromContext(context);
			string token = CreateAuthToken("GET", "", "dbs");
			RequestHeaders.UN("token", token);
			RequestHeaders.UN("x-ms-date", RequestDate);
			RequestHeaders.UN("repeatelementxpath", "/json/Databases");
			RequestHeaders.UN("requesttype", "GET");
			RequestHeaders.UN("url", AccountEndpoint + "/dbs");
			RequestContext.GQ(new QueryRequest(), RequestHeaders, this);
		}
		public void MapDatabase(ConnectionProperties database) {
			RequestContext.XJ("BaseCatalogName", Connection.Gh());
			RequestContext.XJ("BaseSchemaName", database.rw("id"));
			RequestContext.XJ("OTHER:SCHEMARID", database.rw("_rid"));
			RequestContext.XJ("OTHER:SCHEMAID", database.rw("id"));
			RequestContext.ey();
		}
		public string GetDefaultText() {
			return null;
		}
	}
}
