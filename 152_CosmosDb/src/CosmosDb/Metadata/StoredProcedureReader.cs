/*
 * Lists the stored procedures of every collection in one schema, or in all schemas when cI flags
 * the connection's "schema" setting. LoadProcedures gets the schema's collections through a nested
 * CollectionTableReader request, then sends one signed GET per collection to its "sprocs" feed,
 * passing this reader along. MapCollection tags each procedure with the current collection id,
 * name and schema, and keeps it in procedures. Execute then emits one row per collected procedure.
 */
using System;

namespace CosmosDb.Metadata {
 using System;

	internal class StoredProcedureReader: DocumentDbBase, IAuthStep, eR {
		/// <summary>
		/// These fields hold the collection currently being read so MapCollection can stamp them on
		/// each procedure; they change on every loop iteration in LoadProcedures.
		/// </summary>
		private string collectionName;
		private string procedureSchemaName;
		public void Execute(RequestContext context) {
			InitializeFromContext(context);
			string schemaName = Connection.dv ("schema");
			if (!ConnectionStringUtil.cI(schemaName)) {
				LoadProcedures(context, schemaName);
			} else {
				try {
					SchemaInfo[] schemas = Connection.dr ("");
					foreach(SchemaInfo schema in schemas) {
						schemaName = schema.g();
						LoadProcedures(context, schemaName);
					}
				} catch (Exception ex) {
					throw new ConnectorException("500", ex.Message);
				}
			}
			foreach(ConnectionProperties sp in procedures) {
				// The name joins collection and procedure id, so procedure "archive" in collection
				// "orders" becomes "orders_archive", and equal ids in different collections stay
				// distinct.
				context.XJ ("ProcedureName", sp.rw("collName") + "_" + sp.rw("id"));
				context.XJ("Description", sp.rw("body"));
				// Each row carries the schema its collection was read from.
				context.XJ("BaseSchemaName", sp.rw("schemaName"));
				context.XJ("BaseCatalogName", Connection.Gh());
				context.XJ("OTHER:SPRID", sp.rw("_rid"));
				context.XJ("OTHER:SPCOL", sp.rw("collid"));
				context.ey();
			}
		}
		private void LoadProcedures(RequestContext context, string schemaName) {
			ConnectionProperties request = context.et();
			request.UN("schemaname", schemaName);
			ConnectionProperties[] collections = context.Xw(new CollectionTableReader(), request);
			InitializeOperationSettings(context);
			string schemaRid = GetSchemaResourceId(schemaName);
			foreach(ConnectionProperties collection in collections) {
				InitializeOperationSettings(context);
				// The "Id" value that CollectionTableReader writes is the collection's _rid, so it
				// is used both to sign the request and in the URL.
				CollectionResourceId = collection.rw("id");
				collectionName = collection.rw("tablename");
				procedureSchemaName = schemaName;
				RequestHeaders.UN("token", CreateAuthToken("GET", CollectionResourceId.ToLower(), "sprocs"));
				RequestHeaders.UN("x-ms-date", RequestDate);
				RequestHeaders.UN("repeatelementxpath", "/json/StoredProcedures");
				RequestHeaders.UN("requesttype", "GET");
				RequestHeaders.UN("url", AccountEndpoint + "/dbs/" + schemaRid + "/colls/" + CollectionResourceId + "/sprocs");
				RequestContext.GQ (new QueryRequest(), RequestHeaders, this);
			}
		}
		public void MapCollection(ConnectionProperties procedure) {
			procedure.UN ("collid", CollectionResourceId);
			procedure.UN ("collName", collectionName);
			procedure.UN ("schemaName", procedureSchemaName);
			procedures.Add (procedure);
		}
		public string GetDefaultText() {
			return null;
		}
		private ValueList<ConnectionProperties> procedures = new ValueList<ConnectionProperties>();
 	}
}
