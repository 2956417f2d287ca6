/*
 * Sends a JSON query request to the query endpoint of a named search index, and emits a success
 * row once the request returns without error. Failures are rewrapped with their message, and the
 * executor is finished on both paths.
 */
using System;

namespace App.Counters {
	// Runs a query against a full-text search index
	internal class ExecuteSearchIndexCommand : RestRequestBase, IProcedure {

		public string Help(){
			string rsainfo = null;


			return rsainfo;
		}

		public void Execute(ProcedureSession rc) {
			// Checks that the required inputs are present
			SetRequestContext(rc);
			RequireSetting("ExecuteSearchIndex", "SearchIndexName");
			RequireSetting("ExecuteSearchIndex", "QueryRequest");

			ResponseBodyCollector es = new ResponseBodyCollector(rc);
			es.SetCollectBody(true);
			string indexName = rc.YG("SearchIndexName");
			string queryRequest = rc.YG("QueryRequest");

			HttpConnection connection = new HttpConnection(this.Context.TR(), EntityResolver.KA(this.Context));

			// Performs the query using the REST API
			connection.ht("application/json");
			// Built the same way as for index creation: two default ports, the SearchPort setting,
			// and the index name appended as given before the query path.
			string url = BuildUrl("8094", "18094", "/api/index/" + indexName + "/query", "SearchPort");
			connection.WI(url);
			HttpExecutor executor = new HttpExecutor(connection);
			executor.C(es);
			executor.L(queryRequest);
			try {
				executor.S();
			} catch(Exception ex) {
				throw new ComparisonException("Couchbase", "Error when creating search index: " + KeywordValidator.Mq(ex));
			} finally {
				// Runs whether or not the request failed.
				executor.F();
			}

			rc.ba("success", "true");
			rc.Te();
		}
	}
}
