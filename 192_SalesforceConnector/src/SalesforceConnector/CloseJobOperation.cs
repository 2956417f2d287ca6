/*
 * Closes a bulk job by id through PostJobState, which posts a Closed jobInfo to the async job URL,
 * and writes the parsed jobInfo response as one output row.
 */
namespace SalesforceConnector
{
	/// <summary>
	/// Closes a batch job.
	/// </summary>
	internal class CloseJobOperation : SoapRequestBase, IOperation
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

            MergeResponseParser onj;
            // An empty id fails with error 300 before any request.
            if((DataUtils.IsNullOrEmpty(jobId))) { 
				throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.","Id","CloseJob");
			}
			requestJson = PostJobState(jobId);
			onj = new MergeResponseParser();
			onj.Load(requestJson);
			this.WriteEntities(request, onj, "/jobInfo", true, "CloseJob");
		}
	}
}
