/*
 * Turns a parsed SQL query into a BigQuery request. Metadata requests go to a
 * BigQueryInsertCommand with Action set to Get. Other queries are regenerated by
 * BigQuerySqlGenerator and sent to a BigQueryDmlActivity. Project and dataset are resolved into
 * the settings first, because the generator's default catalog and schema are read back from them.
 */
using System;

namespace BigQueryConnector {
	internal class RunQueryOperation : IBigQueryActivity, ICommandHost {
		public string GetOperationName() {
			string ret = "";

			return ret;
		}

		public void Execute(ConnectionContext query) {
			ConfigRecord settings = BigQueryCommand.CreateArguments(query, false);

			SqlParser parser = (SqlParser)query.qM("query");
			bool metadata = DbTypeMapper.c(query);
			// When DbTypeMapper.c is true, the method returns right after dispatching, before the
			// parser's query is used.
			if (metadata) {
				settings.dV("Action", "Get");

				query.dj(new BigQueryInsertCommand(), settings);
				return;
			}

			ConnectionCore conn = (ConnectionCore)query.qM("connection");
			// Selectors don't have "projects" and such, we have to parse all that out
			QueryDefinition selector = parser.uo();

			// When the selector has a dataset reference, its G and D values feed
			// ResolveProjectAndDataset. Otherwise TableId is taken from selector.k and both values
			// are passed as null.
			if (selector.iu() != null) {
				DatasetReference x = selector.iu();
				BigQueryCommand.ResolveProjectAndDataset(settings, x.G(), x.D(), false);
			} else {
				// One of the executors expect these things to be existant...
				settings.dV("TableId", selector.k());
				BigQueryCommand.ResolveProjectAndDataset(settings, null, null, false);
			}

			BigQuerySqlGenerator sel = null;

			// BigQueryException passes through unchanged, while any other exception is wrapped
			// with its StringUtils.sA text and kept as the inner exception; the same rule applies
			// to Prepare below.
			try {
				sel = new BigQuerySqlGenerator(SqlDialect.E(new BigQueryDialect()));
			} catch (BigQueryException) {
				throw;
			} catch (System.Exception e) {
				throw new BigQueryException("BigQuery", StringUtils.sA(e), e);
			}

			sel.SetDefaultCatalog(settings.qV("DataProjectId"));
			sel.SetDefaultSchema(settings.qV("DatasetId"));
			sel.SetSchemaReader(new ConnectionAdapter(conn));

            string q;
			try {
				sel.Prepare(selector);
				q = sel.A();
			} catch (BigQueryException) {
				throw;
			} catch (System.Exception e) {
				throw new BigQueryException("BigQuery", StringUtils.sA(e), e);
			}

			// Errors the generator held back are thrown here, before the settings are changed.
			sel.ThrowPendingError();

			// The generated text is always sent with useLegacySql false and priority INTERACTIVE.
			settings.dV("Query", q);
			settings.dV("useLegacySql", "false");
			settings.dV("priority", "INTERACTIVE");

			query.dj(new BigQueryDmlActivity(), settings);
		}

		public void HandleResult(ConfigRecord data) {

		}
	}
}
