/*
 * Loads rows in three stages: it writes them as JSON, uploads that content to a Cloud Storage
 * bucket, then starts a BigQuery load job from the uploaded object into TableId and waits for it.
 * The executor is used twice: once to upload and once, in a finally, to delete the staged object.
 * Each use gets a fresh CompletionWaiter so the first one's finished state does not carry over.
 * Errors go to the reporter as error rows when one is set and are thrown otherwise, and the
 * executor is shut down on every path.
 */
using System;

namespace BigQueryConnector {
	internal sealed class GcsStagedLoadCommand : BulkJobBase {
		public GcsStagedLoadCommand(ConnectionContext context, ConfigRecord settings, BigQueryService service) : base(context, settings, service) {}

		public override void Execute(DataReader reader, int[] columnIndexes, ColumnRecord[] columns) {
			ClearReporter();
			
			// the rows to upload, written as JSON
			IndentBuilder data = new IndentBuilder();
			int rowCount = WriteJsonRows(reader, columnIndexes, columns, data);

			// the rows encoded as UTF-8
			BinaryValue content = new BinaryValue(StringUtils.so(data.ToString()));

			// Set up and upload the JSON data stream to GCS as a JSON object
			string folder = StringUtils.BP(Settings.qV("GCSBucketFolder"), "");
			// A folder of a single slash counts as no folder, so the object is placed directly
			// under the bucket.
			if(folder.Equals("/"))
                folder = "";

			string fileName = Settings.qV("FixedGCSFileName");
			// Without a fixed name, the object name is built from a fixed prefix, the result of
			// StringUtils.D() and the .json extension.
			if (StringUtils.bJ(fileName))
				fileName = "evdefen_stage_" + StringUtils.D() + ".json";
			mgD target = new mgD();
			target.w = Settings.qV("OAuthAccessToken");
			target.R = Settings.qV("GCSBucket");
			target.O = folder;
			target.E = fileName;
			if (StringUtils.bJ(target.R))
				throw new BigQueryException("GoogleBigQuery", "A GCSBucket must be provided in GCSStaging mode");

			CloudRequestExecutor executor = CloudRequestExecutor.r(target, (BigQueryConnection)Client.qM("connection"));

			try {
				CompletionWaiter waiter = new CompletionWaiter();
				executor.SetListener(waiter);
				try {
					executor.Submit(content);
					// Uploads the rows to GCS
					executor.DispatchPending();
				} catch (BigQueryException) {
					throw;
				} catch (System.Exception ex) {
					throw new BigQueryException("GoogleBigQuery", StringUtils.sA(ex), ex);
				}
				waiter.WaitForCompletion();

				// Deal with any upload errors from the above callbacks
				string uploadError = waiter.FailureMessage;
				if (!StringUtils.bJ(uploadError)) {
					if (Reporter != null) {
						RowValues error = BigQueryCommand.CreateErrorRow("Unable to upload rows into GCS", uploadError);
						error.Add("");
						error.Add("");
						try {
							Reporter.E(BigQueryService.d, error);
						} catch (System.Exception ex) {
							throw new BigQueryException("BigQuery", StringUtils.sA(ex), ex);
						}
					} else {
						throw new BigQueryException("GoogleBigQuery", "Could not upload rows into GCS: " + uploadError);
					}
					// Returning here skips both the load job and the delete step; the outer
					// finally still shuts the executor down.
					return;
				}

				// Have BigQuery load the staged GCS data into its destination table
				IndentBuilder sourceUri = new IndentBuilder();
				// After the leading text come the bucket, then the folder with a slash added at
				// either end where missing, then the file name. For bucket b, folder data and file
				// f.json the URI ends in b/data/f.json; with no folder it ends in b/f.json.
				sourceUri.YH("").YH(target.R);
				if (!StringUtils.bJ(folder)) {
					if (!folder.StartsWith("/"))
						sourceUri.YH("/");
					sourceUri.YH(folder);
					if (!folder.EndsWith("/"))
						sourceUri.YH("/");
				}
				else {
					sourceUri.YH("/");
				}
				sourceUri.YH(fileName);

				Settings.dV("SourceURIs", sourceUri.ToString());
				Settings.dV("DestinationTable", Settings.qV("TableId"));
				Settings.dV("SourceFormat", "NEWLINE_DELIMITED_JSON");
				// Try to load the staged data into the table
				Settings.dV("CreateDisposition", "CREATE_NEVER");
				Settings.dV("WriteDisposition", "WRITE_APPEND");
				BigQueryException loadError = null;
				string jobId = "";
				string region = "";
				bool succeeded;

				try {
					ConfigRecord[] results = Client.dP(new BigQueryLoadJob(), Settings);
					jobId = results[0].qV("JobId");
					region = results[0].qV("Region");

					// A BigQueryException from starting or waiting on the job is caught, so the
					// staged object is still deleted before the error is reported.
					succeeded = WaitForJob(jobId, region, rowCount);
				} catch (BigQueryException ex) {
					succeeded = false;
					loadError = ex;
				} finally {
					// Delete the staged GCS data once BigQuery has finished trying to load it
					waiter = new CompletionWaiter();
					executor.SetListener(waiter);
					executor.DispatchSingle();
					waiter.WaitForCompletion();

					if (loadError != null) {
						if (Reporter != null) {
							RowValues error = BigQueryCommand.CreateErrorRow("Unable to load rows from GCS to BigQuery", StringUtils.sA(loadError));
							error.Add(jobId);
							error.Add(region);
							try {
								Reporter.E(BigQueryService.d, error);
							} catch (BigQueryException) {
								throw;
							} catch (System.Exception ex) {
								throw new BigQueryException("GoogleBigQuery", StringUtils.sA(ex), ex);
							}
						} else {
							throw loadError;
						}
					} else if (!StringUtils.bJ(waiter.FailureMessage)) {
						throw new BigQueryException("GoogleBigQuery", "Could not delete staged rows from GCS: " + waiter.FailureMessage);
					}
				}

				if (ReportEnabled) {
					Client.BZ("@affectedrows", succeeded ? string.Concat(rowCount) : "0");
					Client.YF();
				}
			} finally {
				executor.Shutdown();
			}
		}
	}
}
