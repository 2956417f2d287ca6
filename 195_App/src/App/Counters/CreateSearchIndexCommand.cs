/*
 * Sends a JSON search index definition to the search service endpoint for the given index name,
 * and emits a success row once the request completes. Failures are rewrapped with the service's
 * message, and the executor is finished in every case.
 */
using System;

namespace App.Counters {
	// Creates a full-text search index from its definition
	internal class CreateSearchIndexCommand : RestRequestBase, IProcedure {

		public string Help(){
			string rsainfo = null;

			return rsainfo;
		}

		public void Execute(ProcedureSession rc) {
			// Checks that the required inputs are present
			SetRequestContext(rc);
			RequireSetting("CreateSearchIndex", "SearchIndexName");
			RequireSetting("CreateSearchIndex", "SearchIndex");

			ResponseBodyCollector es = new ResponseBodyCollector(rc);
			es.SetCollectBody(true);
			string indexName = rc.YG("SearchIndexName");
			string indexDefinition = rc.YG("SearchIndex");

			HttpConnection connection = new HttpConnection(this.Context.TR(), EntityResolver.KA(this.Context));

			// Performs the query using the REST API
			connection.ht("application/json");
			// The URL is built from two default port numbers plus the SearchPort setting, with the
			// index name appended to the path as given.
			string url = BuildUrl("8094", "18094", "/api/index/" + indexName, "SearchPort");
			connection.WI(url);
			HttpExecutor executor = new HttpExecutor(connection);
			executor.C(es);
			executor.L(indexDefinition);
			try {
				executor.I();
			} catch(Exception ex) {
				throw new ComparisonException("Couchbase", "Error when creating search index: " + KeywordValidator.Mq(ex));
			} finally {
				// Runs after both success and failure.
				executor.F();
			}

			rc.ba("success", "true");
			rc.Te();
		}
	}
}
