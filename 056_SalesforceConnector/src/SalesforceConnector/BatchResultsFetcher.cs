/*
 * Fetches the results of one Bulk API batch and turns them into output values. JobId and BatchId
 * are checked first, before any session or network work. A session is then ensured, the batch
 * result URL is built, and the request is sent with the session header. The body is read as CSV or
 * as XML depending on the contenttype input. A failure inside the request or parse step is written
 * out as Success false plus the exception message instead of propagating.
 */
using System;
using System.Collections;


namespace SalesforceConnector
{
	internal class BatchResultsFetcher : SalesforceSoapClient, IOperation
	{
		public string GetRequestName() {
			string rv = null;

			return rv;
		}

		/// <summary>
		/// Invoke the GetBatchResults operation of the Salesforce Bulk API. Retrieves the results of a batch by its ID within a given job, as either XML or as CSV.
		/// </summary>
		///
		/// <param name="wd">Information regarding the operation or procedure to
		/// execute along with access to input and output values.</param>
		public void uN(IExecutionContext wd)
		{
			m = wd;

			string jobId = m.AX("jobid");
			string batchId = m.AX("batchid");
			string contentType = m.AX("contenttype");

			if (SafeStringUtil.Pd(jobId)) {
				throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new object[] { "JobId", "GetBatchResults" });
			}

			if (SafeStringUtil.Pd(batchId)) {
				throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new object[] { "BatchId", "GetBatchResults" });
			}

			EnsureSession(wd);

			// Example: for job 750x and batch 751y, the text appended to the async job base is
			// 750x/batch/751y/result.
			string url = SalesforceSoapClient.BuildAsyncJobUrl(ServerUrl) + jobId + "/batch/" + batchId + "/result";

			HttpRequest reqHelper = new HttpRequest(wd.IY());

			reqHelper.XN(url);
			reqHelper.Ib("application/xml; charset=UTF-8");
			reqHelper.E("X-SFDC-Session", SessionId);

			HttpBodyWriter requester = new HttpBodyWriter(reqHelper);

			try {
				String serverResponse = new ISamlHttpClient().j(requester);

				// A CSV header named error is written as Errors_Message, so it shares the output
				// name used by the failure path below. Every other header keeps its own name.
				if (SafeStringUtil.yA(contentType,"csv")) {
					CsvParser csvReader = new CsvParser(serverResponse, ",", "\n", true);

					for (int i = csvReader.W(); i < csvReader.E().j(); i++) {
						ResultList row = (ResultList) csvReader.E().GG(i);
						IEnumerator columnsEnumerator = csvReader.L().GetEnumerator();

						while (columnsEnumerator.MoveNext()) {

							Object columnObj = columnsEnumerator.Current;

							string name = columnObj.ToString();
							int columnIndex = csvReader.j(name);

							if (SafeStringUtil.yA(name, "error"))
							{
							name = "Errors_Message";
							}
							wd.su(name, row.GG(columnIndex).ToString());
						}

						// IM runs once per CSV data row, after every column of that row has been
						// set.
						wd.IM();
					}
				} else {
					BatchPayload rd = new BatchPayload();

					rd.ni(serverResponse);

					// The XML is first read as a results/result tree. If that throws, the same
					// payload is read again as a flat result-list.
					try {
						ParseRecordTree(wd, rd, "/results", "/results/result", "", true, "GetBatchResults");
					} catch (Exception e) {
						ParseSuccessRecords(wd, rd, "/result-list", true, "GetBatchResults");
					}
				}
			} catch(Exception e) {
				wd.su("Success", "false");
				wd.su("Errors_Message", e.Message);
			} finally {
				// Runs after success and failure alike, so the requester is always released.
				requester.O();
			}
		}
	}
}
