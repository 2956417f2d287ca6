/*
 * Downloads one record set of a bulk ingest job as CSV and writes one output row per record.
 * JobId, columnDelimiter and recordState come from the query's metadata. recordState selects both
 * the URL segment and one of three flags that WriteRow reads later. ParseResults splits the reply
 * on the job's delimiter and rebuilds each record's data columns as a comma-joined string.
 * WriteRow adds the result columns that fit the chosen state. A 404 reply is rethrown as
 * OrderItemException; other request errors pass through.
 */
using System;


namespace SalesforceConnector
{
	internal class IngestResultsReader : SalesforceSoapClient, IOperation
	{
		/// <summary>
		/// uN sets one of these three flags. They choose which result columns WriteRow emits.
		/// </summary>
		private bool isSuccessful = false;
		private bool isFailed = false;
		private bool isUnprocessed = false;
		private string jobId;
		private string columnDelimiter;

		public string GetRequestName() {
			string rv = null;

			return rv;
		}

		/// <summary>
		/// Read the records of a bulk ingest job in the requested record state.
		/// </summary>
		///
		/// <param name="wd">Information regarding the operation or procedure to
		/// execute along with access to input and output values.</param>
		public void uN(IExecutionContext wd)
		{
			m = wd;

			// The three settings are read from the query's metadata rather than from named inputs.
			IQueryTable ph = ((ExecutionResult)m.Ar("query")).i().Ph();
			jobId = MetadataHelper.XR(ph, "JobId");
			columnDelimiter = MetadataHelper.XR(ph, "columnDelimiter");
			string recordState = MetadataHelper.XR(ph, "recordState");

			if (SafeStringUtil.Pd(jobId))
			{
				throw new QueryError("500", new string[] { "JobId" });
			}

			if (SafeStringUtil.Pd(columnDelimiter))
			{
				throw new QueryError("500", new string[] { "ColumnDelimiter" });
			}

			if (SafeStringUtil.Pd(recordState))
			{
				throw new QueryError("500", new string[] { "RecordState" });
			}
			else if (SafeStringUtil.yA(recordState, "successful"))
			{
				recordState = "successfulResults";
				isSuccessful = true;
			}
			else if (SafeStringUtil.yA(recordState, "failed"))
			{
				recordState = "failedResults";
				isFailed = true;
			}
			else if (SafeStringUtil.yA(recordState, "unprocessed"))
			{
				recordState = "unprocessedRecords";
				isUnprocessed = true;
			}
			else
			{
				// Any recordState other than the three accepted values stops the call before the
				// session or request.
				throw ErrorMessages.CreateException("", "The record type {0} is invalid. Set RecordState value to one of SUCCESSFUL, FAILED or UNPROCESSED.", new object[] { recordState });
			}

			EnsureSession(wd);

			string url = ColumnPathHelper.d(ServerUrl, 0, ServerUrl.IndexOf("/Soap/")) + "/data/v43.0/jobs/ingest/" + jobId + "/" + recordState;

			HttpRequest reqHelper = new HttpRequest(wd.IY());

			reqHelper.XN(url);
			reqHelper.Ib("application/json; charset=UTF-8");
			reqHelper.m("text/csv");
			reqHelper.II("Bearer " + SessionId);

			HttpBodyWriter requester = new HttpBodyWriter(reqHelper);

			try {
				string serverResponse = new ISamlHttpClient().j(requester);
				ParseResults(serverResponse);
			} catch (ConfigurationError e) {
				HandleRequestError(requester, e);
			} finally {
				requester.O();
			}
		}


		private void HandleRequestError(HttpBodyWriter requester, ConfigurationError e) {

			// Only a 404 status is converted. Every other error is rethrown to the caller.
			var statusCode = requester.i();

			if (statusCode == 404) {
				throw new OrderItemException(e.a());
			}

			throw e;
		}

		private void ParseResults(string response)
		{
			string delimiter = ",";

			// Known delimiter names map to their characters. Any other value leaves the comma
			// default.
			if (SafeStringUtil.yA(columnDelimiter, "BACKQUOTE"))
			{
				delimiter = "`";
			}
			else if (SafeStringUtil.yA(columnDelimiter, "CARET"))
			{
				delimiter = "^";
			}
			else if (SafeStringUtil.yA(columnDelimiter, "PIPE"))
			{
				delimiter = "|";
			}
			else if (SafeStringUtil.yA(columnDelimiter, "SEMICOLON"))
			{
				delimiter = ";";
			}
			else if (SafeStringUtil.yA(columnDelimiter, "TAB"))
			{
				delimiter = "\t";
			}

			CsvParser csvReader = new CsvParser(response, delimiter, "\n", true);
			var csvArray = csvReader.n(0, - 1);
			var columns = csvReader.L();

			if (csvArray != null && csvArray.j() >= csvReader.W())
			{
				// Index 0 is never written; output starts at index 1.
				for (int i = 1; i < csvArray.j(); i++) {

					m.IN().Ge("*");

					QueryTextBuilder outputValue = new QueryTextBuilder();

					// Successful and failed results begin with two result columns, which WriteRow
					// reads at 0 and 1. These are left out of the rebuilt row; unprocessed records
					// keep every column.
					int columnStartIndex = isUnprocessed ? 0 : 2;

					for (int colIndex = columnStartIndex; colIndex < columns.j(); colIndex++) {

						ResultList row = (ResultList) csvArray.GG(i);
						outputValue.GD(row.GG(colIndex));

						// Values are joined with a comma whatever the response's delimiter.
						// Example: four columns starting at 2 give value2,value3.
						if (colIndex < (columns.j() - 1)) {
							outputValue.GD(",");
						}
					}

					this.WriteRow(csvArray, i, outputValue);
				}
			}
		}

		private void WriteRow(ResultList csvArray, int index, QueryTextBuilder originalCSV)
		{
			// A failed record reads Error from column 0 and Id from column 1, the reverse of the
			// Id and Created order used for successful records.
			if (isSuccessful) {
				m.su("Id", (string)((ResultList)csvArray.GG(index)).GG(0));
				m.su("Created", (string) ((ResultList)csvArray.GG(index)).GG(1));
				m.su("RowFromOriginalCSV", originalCSV.ToString());
			} else if (isFailed) {
				m.su("Error", (string)((ResultList)csvArray.GG(index)).GG(0));
				m.su("Id", (string) ((ResultList)csvArray.GG(index)).GG(1));
				m.su("Created", "false");
				m.su("RowFromOriginalCSV", originalCSV.ToString());
			} else if (isUnprocessed) {
				m.su("Created", "false");
				m.su("RowFromOriginalCSV", originalCSV.ToString());
			}
			m.su("JobId", jobId);
			// Echoes the state in the capitalised form of whichever flag uN set.
			m.su("RecordState", isSuccessful ? "Successful" : isFailed ? "Failed" : isUnprocessed ? "Unprocessed" : "");
			m.su("ColumnDelimiter", columnDelimiter);
			m.IM();
		}
	}
}
