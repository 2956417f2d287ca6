/*
 * Runs an insert statement as a BigQuery DML job. The statement is rewritten into Standard SQL
 * using the referenced table schemas, with the configured project and dataset as defaults. The
 * query and destination are then placed in Settings and the job is run through the client. When a
 * reporter exists, the outcome becomes one success or error row carrying the job id and location;
 * without one, a failure throws instead. The affected-row count is published last when reporting
 * is enabled.
 */
using System;

namespace BigQueryConnector {
	internal sealed class DmlInsertCommand : BulkJobBase {
		private CommandSource statement;
		// schemas of the tables referenced by the statement
		private NameMap<string, TableSchema> tableSchemas;

		public DmlInsertCommand(ConnectionContext context, ConfigRecord settings, BigQueryService service, CommandSource statement, NameMap<string, TableSchema> tableSchemas) : base(context, settings, service) {
			this.statement = statement;
			this.tableSchemas = tableSchemas;
		}

		public override void Execute(DataReader reader, int[] columnIndexes, ColumnRecord[] columns) {
			ClearReporter();

			// the DML needs to be converted to Standard SQL in BigQuery
			string query;
			BigQuerySqlGenerator generator;

			// Any exception other than a BigQueryException is wrapped, so callers only ever see
			// BigQueryException from generator setup and preparation.
			try {
				generator = new BigQuerySqlGenerator(SqlDialect.G("MySQL"));
			} catch (BigQueryException) {
				throw;
			} catch (System.Exception ex) {
				throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
			}
			generator.SetOptions(reader);
			generator.SetSchemas(this.tableSchemas);
			generator.SetDefaultCatalog(Settings.qV("DataProjectId"));
			generator.SetDefaultSchema(Settings.qV("DatasetId"));
			try {
				generator.Prepare(this.statement);
				query = generator.A();
			} catch (BigQueryException) {
				throw;
			} catch (System.Exception ex) {
				throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
			}
			generator.ThrowPendingError();

			string destination = this.statement.iu().v();
			Settings.dV("DestinationTable", destination);
			Settings.dV("Query", query);

			// Enable Standard SQL
			Settings.dV("useLegacySql", "false");

			// Execute the request
			Settings.dV("priority", "INTERACTIVE");
			string jobId = null;
			string location = null;
			// Stays 0 when the job returns fewer than two result records, so a missing count
			// reports zero affected rows.
			string affectedRows = "0";
			string error = null;
			try {
				ConfigRecord[] results = Client.dP(new BigQueryDmlActivity(), Settings);
				if (results.Length > 0) {
					jobId = results[0].qV("jobReference_jobId");
					location = results[0].qV("jobReference_location");
				}
				if (results.Length > 1) {
					affectedRows = results[1].qV("affectedrows");
				}
			} catch (System.Exception ex) {
				error = StringUtils.sA(ex);
			}

			bool succeeded = error == null;
			if (Reporter != null) {
				RowValues result = succeeded ? BigQueryCommand.CreateSuccessRow("CREATED", affectedRows) : BigQueryCommand.CreateErrorRow("Failed to insert rows using DML", error);
				result.Add(jobId);
				result.Add(location);
				try {
					Reporter.E(BigQueryService.d, result);
				} catch (System.Exception ex) {
					throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
				}
			} else {
				if (!succeeded)
					throw new BigQueryException("GoogleBigQuery", "Could not process bulk insert request: " + error);
			}

			if (ReportEnabled) {
				Client.BZ("@affectedrows", affectedRows);
				Client.YF();
			}
		}
	}
}
