/*
 * Lists the collections of one named database and emits one metadata row per collection. Execute
 * does anything only when ConnectionHelper.ig accepts the context for "TABLE", and it returns
 * early for the schema name "UserViews". It resolves the schema's RID and id through
 * ConnectionHelper.i and stores them on the base state. It then sends a signed GET to the
 * database's "colls" feed, passing this reader along. MapCollectionInfo turns one collection
 * document into a row and relies on schemaName, DatabaseResourceId and DatabaseId having been set
 * by Execute.
 */
using System;

namespace CosmosDb.Metadata {
 using System;

	internal class CollectionTableReader: DocumentDbBase, IAuthStep, eR {
		private string schemaName;
		public void Execute(RequestContext context) {
			if (ConnectionHelper.ig(context, "TABLE")) {
				InitializeFromContext(context);
				string schema = RequestContext.rS("schemaname");
				if (ConnectionStringUtil.jA(schema, "UserViews")) {
					return;
				}
				SchemaInfo schemaInfo = ConnectionHelper.i(context, Connection.Gh(), schema);
				string schemaRid = schemaInfo.JM("OTHER:SCHEMARID");
				// When cI flags the RID read from "OTHER:SCHEMARID", the schema is reported as
				// missing with a 500 error, and no request is sent.
				if (ConnectionStringUtil.cI(schemaRid)) {
					throw ErrorMessageFactory.CreateException("500", "Schema '{0}' does not exist.", schema);
				}
				schemaName = schema;
				DatabaseResourceId = schemaRid;
				DatabaseId = schemaInfo.JM("OTHER:SCHEMAID");
				InitializeOperationSettings(context);
				// The token is signed for the lower-cased RID, while the URL below keeps the RID
				// exactly as stored.
				RequestHeaders.UN("token", CreateAuthToken("GET", schemaRid.ToLower(), "colls"));
				RequestHeaders.UN("x-ms-date", RequestDate);
				RequestHeaders.UN("repeatelementxpath", "/json/DocumentCollections");
				RequestHeaders.UN("requesttype", "GET");
				RequestHeaders.UN("url", AccountEndpoint + "/dbs/" + schemaRid + "/colls");
				RequestContext.GQ(new QueryRequest(), RequestHeaders, this);
			}
		}
		public void MapCollectionInfo(ConnectionProperties collection) {
			string collectionRid = collection.rw("_rid");
			string collectionName = collection.rw("id");
			string partitionPaths = collection.rw("partitionKey.paths");
 			collection.re("*");
			RequestContext.XJ("BaseCatalogName", Connection.Gh());
			RequestContext.XJ("BaseSchemaName", schemaName);
			RequestContext.XJ("TableName", collectionName);
			RequestContext.XJ("TableType", "TABLE");
			RequestContext.XJ("Id", collectionRid);
			RequestContext.XJ("OTHER:COLLID", collectionName);
			RequestContext.XJ("OTHER:DBRID", DatabaseResourceId);
			RequestContext.XJ("OTHER:DBID", DatabaseId);
			RequestContext.XJ("OTHER:PARTITIONPATH", partitionPaths);
			RequestContext.ey();
		}
		public string GetDefaultText() {
			return null;
		}
	}
}
