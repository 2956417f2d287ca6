/*
 * Writes the rows as JSON, sends them in one upload request, and reads the job id and region from
 * the first result. With WaitForResults, the job outcome decides success; otherwise the job is
 * reported as created and every row counts as affected.
 */
namespace BigQueryConnector {
	internal sealed class UploadDataCommand : BulkJobBase {
		public UploadDataCommand(ConnectionContext context, ConfigRecord settings, BigQueryService service) : base(context, settings, service) {}

		public override void Execute(DataReader reader, int[] columnIndexes, ColumnRecord[] columns) {
			ClearReporter();

			// the rows to upload, written as JSON
			IndentBuilder data = new IndentBuilder();
			int rowCount = WriteJsonRows(reader, columnIndexes, columns, data);
			Settings.dV("UploadData", data.ToString());
			ConfigRecord[] results = Client.dP(new UploadDataOperation(), Settings);
			// we should only ever have one row for this request
			string jobId = results[0].qV("JobId");
			string region = results[0].qV("Region");
			bool succeeded;
			if (this.WaitForResults) {
				succeeded = WaitForJob(jobId, region, rowCount);
			} else {
				this.ReportCreated(jobId, region, rowCount);
				succeeded = true;
			}

			if (ReportEnabled) {
				Client.BZ("@affectedrows", succeeded ? string.Concat(rowCount) : "0");
				Client.YF();
			}
		}
	}
}
