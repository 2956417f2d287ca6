/*
 * Aborts a Salesforce bulk job by posting a jobInfo document with state Aborted to the job's async
 * URL, then flattens the returned jobInfo into output columns and pushes one row.
 */
namespace SalesforceConnector
{
	/// <summary>
	/// Abort a batch job.
	/// </summary>
	internal class AbortJobOperation : SoapRequestBase, IOperation
	{
		public string GetPath()
		{
			string target = null;
			return target;
		}
		public void Execute(IStatementContext request)
		{
			Context = request;
			string jobId = Context.GetValue("id");
            string requestJson;
            string jobUrl;

            MergeResponseParser onj;

            // A null or empty id stops the call with error 300 before any request is sent.
            if ((DataUtils.IsNullOrEmpty(jobId)))
			{
				throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.","Id","AbortJob");
			}
			requestJson = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Aborted</state></jobInfo>";
			// GetAsyncUrl keeps the server URL up to /Soap/ and reuses the segment after /c/, so
			// .../services/Soap/c/V becomes .../services/async/V/job/, and the job id is appended
			// to that.
			jobUrl = SoapRequestBase.GetAsyncUrl(SoapRequestBase.GetServerUrl(Context)) + jobId;
			ServiceQueryRunner connector = new ApiRequestBuilder(Context).SendQuery(jobUrl);
			connector.SetRequestId(requestJson);
			onj = new MergeResponseParser();
			onj.Load(connector.RunQuery("post"));
			this.WriteEntities(request, onj, "/jobInfo",true, "AbortJob");
		}
	}
}
