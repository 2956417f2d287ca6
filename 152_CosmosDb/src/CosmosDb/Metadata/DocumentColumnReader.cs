/*
 * Infers a collection's columns by sampling its documents. Execute resolves the table through
 * ConnectionHelper.K and copies its partition path, database ids and collection ids into the base
 * state. It picks a schema name from the connection's "schema" setting, then the request, then the
 * table. With typeDetectionScheme "RawValue" it writes three fixed columns and contacts no
 * service. Otherwise it pages through the collection's "docs" feed, passes every document to
 * ProcessDocument, and writes the column metadata gathered by CopyRowValues.
 */
using System;

namespace CosmosDb.Metadata {
 using System;

	internal class DocumentColumnReader: DocumentDbBase, IAuthStep {
		/// <summary>
		/// scannedRows adds up the documents fetched across pages and stops the loop at
		/// RowScanDepth; maxColumnCount holds the key count of the widest document seen so far.
		/// </summary>
		private int scannedRows = 0, maxColumnCount = 0;
		public void Execute(RequestContext context) {
			InitializeFromContext(context);
			string tableName = context.rS ("tableName");
			string resolvedName = ResolveTableName(tableName);
			TableInfo baseTable = ConnectionHelper.K(Connection, null, context.rS ("schemaname"), resolvedName, false, false);
			PartitionKeyPath = baseTable.JM("OTHER:PARTITIONPATH");
			DatabaseResourceId = baseTable.JM("OTHER:DBRID");
			DatabaseId = baseTable.JM("OTHER:DBID");
			CollectionResourceId = baseTable.JM("Id");
			CollectionId = baseTable.JM("OTHER:COLLID");
			string baseTableName = baseTable.j();
			string schemaName = ConnectionStringUtil.cI(Connection.dv ("schema")) ? RequestContext.rS ("schemaname") : Connection.dv("schema");
			if (ConnectionStringUtil.cI(schemaName)) {
				schemaName = baseTable.T();
			}
			// The raw scheme exposes each document as "_rid", "id" and one "JsonData" string
			// column flagged "OTHER:IsRawJsonDoc", so no sampling request is made.
			if (ConnectionStringUtil.XC(RequestHeaders.rw("typeDetectionScheme"), "RawValue", true)) {
				WriteColumn(baseTableName, schemaName, "_rid", "string", false);
				WriteColumn(baseTableName, schemaName, "id", "string", false);
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				attributes.s("OTHER:IsRawJsonDoc", "true");
				WriteColumnDetails (baseTableName, schemaName, "JsonData", "string", false, attributes);
			} else {
				string collectionRid = CollectionResourceId.ToLower();
				string token = CreateAuthToken("GET", collectionRid, "docs");
				QueryRequest request = new QueryRequest();
				// From the second pass on, the body of the previous QueryRequest is sent as
				// "x-ms-continuation". With RowScanDepth 100, pages of 30 and then 80 documents
				// bring scannedRows to 30 and then 110, and the loop ends even if a continuation
				// remains.
				do {				  
					if (!ConnectionStringUtil.cI(request.GetBody())) {
						RequestHeaders.UN("x-ms-continuation", request.GetBody());
					}
					InitializeOperationSettings(context);
					RequestHeaders.UN("x-ms-max-item-count", ConnectionStringUtil.cB(RowScanDepth));
					RequestHeaders.UN("token", token);
					RequestHeaders.UN("x-ms-date", RequestDate);
					RequestHeaders.UN("repeatelementxpath", "/json/Documents");
					RequestHeaders.UN("requesttype", "GET");
					RequestHeaders.UN("PushRawJsonValues", "true");
					RequestHeaders.UN("UseLowercaseKeys", "false");
					RequestHeaders.UN("url", AccountEndpoint + "/dbs/" + DatabaseResourceId + "/colls/" + CollectionResourceId + "/docs");
					OperationSettings.n(sDu.SerialiseStringValues);
					ResultList<ConnectionProperties> results = ExecuteBatch(context, request = new QueryRequest(), RequestHeaders, Connection, OperationSettings);
					scannedRows = scannedRows + results.Ce();
					PathEnumerator<ConnectionProperties> enumerator = results.i();
					try {
						while (enumerator.MoveNext()) {
							ConnectionProperties document = enumerator.get_Current();
							ProcessDocument(document);
						}
					} finally {
						if (enumerator != null) {
							((System.IDisposable) enumerator).Dispose();
						}
					}
				} while (!ConnectionStringUtil.cI(request.GetBody()) && scannedRows < RowScanDepth);
				// Metadata is written under the resolved base table name when jA matches it with
				// the requested name, and under the requested name otherwise.
				WriteColumnMetadata(ConnectionStringUtil.jA(baseTableName, tableName) ? baseTableName : tableName, schemaName, false);
			}
		}
		/// <summary>
		/// Runs one request through a ConnectionSession built on a BatchRequestContext and returns
		/// the result rows. The first collected error is thrown. Any other exception that is not
		/// already a ConnectorException is wrapped as one with code 500.
		/// </summary>
		private ResultList<ConnectionProperties> ExecuteBatch(RequestContext context, IAuthStep step, ConnectionProperties headers, ConnectionHandle connection, HttpRequestContext settings) {
			try {
				IOAuthResponse batch = new BatchRequestContext(context, step, headers, settings);
				ConnectionSession session = new ConnectionSession(connection, batch);
				session.UI();
				ResultList<CancelException> errors = session.f();
				if (errors.Ce() > 0) {
					throw errors.UI(0);
				}
				ResultList<ConnectionProperties> results = session.UL();
				return results;
			} catch (Exception x) {
				if (x is ConnectorException) {
					throw ((ConnectorException) x);
				}
				throw new ConnectorException ("500", ConnectionStringUtil.PY(x));
			}
		}
		public void ProcessDocument(ConnectionProperties document) {
			// The key index of the document with the largest s() becomes SyncRoot, so later
			// CopyRowValues calls see the widest layout; for example, documents giving 3, 5 and 4
			// leave the 5 in place.
			if (SyncRoot == null || maxColumnCount < ((KeyIndex) document.op()).s()) {
				SyncRoot = (KeyIndex) document.op();
				maxColumnCount = SyncRoot.s();
			}
			CopyRowValues((RowBuffer) document.oN(), null, DetectTypes);
		}
		public string GetDefaultText() {
			return null;
		}
	}
}
