/*
 * Sets a bulk job's state through the REST jobs endpoint: it resolves the job type if needed,
 * sends a JSON body with the new state and the session id as bearer token, and replaces the output
 * with a single Closed row.
 */
namespace SalesforceConnector
{
	/// <summary>
	/// Updates the state of a bulk job.
	/// </summary>
	internal class UpdateJobStateOperation : SoapRequestBase, IOperation
	{
		public void Execute(IStatementContext request)
		{
			Context= request;
			string id = Context.GetValue("JobId");
			string state = Context.GetValue("State");
			string sfType = Context.GetValue("JobType");
			// A JobType of UNKNOWN, in any case, is resolved by running UpdateJobAction; exactly
			// one returned row is required, and its operation picks query or ingest.
			if (DataUtils.EqualsIgnoreCase(sfType, "UNKNOWN")) { 
				IResultRow[] aJob = request.ExecuteOperation(new UpdateJobAction(), request.GetInputs());
				if (aJob.Length == 1)
				{
					sfType = (DataUtils.EqualsIgnoreCase(aJob[0].GetValue("operation"), "query")) ? "query" : "ingest";
				}
				else
				{
					throw new SoapFaultException("500","Job couldn't be found");
				}
			}
			JsonBuilder on= new JsonBuilder();
			on.SetValue("/json/state", state, JsonFormat<JsonToken>.Text);
			string requestBody = on.ToString();
			on.Release();
			string endpoint = SoapRequestBase.GetServerUrl(request);
			// The URL keeps the server URL up to /Soap/, then adds /data/v, the suffix, /jobs/,
			// the lowercased type and the id.
			string cs = StringHelper.SubstringBetween(endpoint,0,endpoint.IndexOf("/Soap/")) + "/data/v" + ConnectionConfigurator.GetSoapUrlSuffix(request) + "/jobs/" + sfType.ToLower() + "/" + id;
			HttpRequestBuilder apiConnectorRequest= new HttpRequestBuilder(request.GetInputs(), QueryMetadata.GetRequestOptions(request));
			apiConnectorRequest.SetUrl(cs);
			apiConnectorRequest.SetAccept("application/json");
			apiConnectorRequest.SetContentType("application/json; charset=UTF-8");
			apiConnectorRequest.SetAuthorization("Bearer " + SoapRequestBase.GetSessionId(request));
			apiConnectorRequest.SetLogger((ILogger)request.GetObject("logger"));
			HttpCall apiConnectorResponse= new HttpCall(apiConnectorRequest);
			try
			{
				apiConnectorResponse.SetBody(requestBody);
				apiConnectorResponse.Execute();
			}
			finally {
				// Close runs in finally, so the call is released even when Execute throws.
				apiConnectorResponse.Close();
			}
			// All output columns are removed first, so the pushed row holds only Closed.
			Context.GetOutput().Remove("*");
			Context.GetOutput().SetValue("Closed","true");
			Context.PushOutput();
		}
		public string GetPath()
		{
			string target = null;
			return target;
		}
	}
}
