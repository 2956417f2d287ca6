/*
 * Holds a bulk job's id and creation time, and prepares a request to batchUrl plus the job id that
 * Release later uses to mark the job Closed; the static helpers build the pipe-joined key that
 * sorts rows into jobs.
 */
namespace SalesforceConnector
{
	internal class BulkJobInfo : BatchInfoBase
	{
		readonly public string JobId;
		readonly public long CreatedAt;
		readonly public bool WaitForResults;
		readonly private ServiceQueryRunner closeRequest;

		public BulkJobInfo(IStatementContext state, string batchUrl, string jobState, long time)
		{
			JobId = jobState;
			CreatedAt = time;
			// waitForBulkResults defaults to false, and only when it is true does Release send
			// anything.
			WaitForResults = DataUtils.ToBoolean(state.GetValue("waitForBulkResults"), false);
			closeRequest = new ApiRequestBuilder(state).SendQuery(batchUrl + jobState);
		}
		public void Release()
		{
			if (WaitForResults == false)
			{
				return;
			}
			string requestJson = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Closed</state></jobInfo>";
			// A SOAP fault while closing is swallowed, so Release never throws SoapFaultException.
			try
			{
				closeRequest.SetRequestId(requestJson);
				closeRequest.RunQuery("post");
			}
			catch(SoapFaultException)
			{
			}
		}
        public static string GetJobKey(IResultRow state)
		{
			// The action is lowercased and a null external id column becomes empty, so an insert
			// of Account with no external id, mode Parallel and type CSV gives
			// insert|Account||Parallel|CSV.
			string key = BuildJobKey(state.GetValue("action").ToLower(), state.GetValue("objectname"), DataUtils.IfNull(state.GetValue("externalidcolumn"), ""), state.GetValue("concurrencymode"), state.GetValue("contenttype"));
			return key;
		}

		public static string BuildJobKey(
			string action,
			string sfType,
			string extIdCol,
			string concurrencyMode,
			string contentType
			)
		{
			string bjobKey = action + "|" + sfType + "|" + extIdCol + "|" + concurrencyMode + "|" + contentType;
			return bjobKey;
		}
	}
}
