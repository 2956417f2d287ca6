/*
 * Lists the batches of a Bulk API job with each batch's Id and State. JobBatchIdsQuery builds the
 * job's batch URL and stages it together with the session id and two XPaths. It then passes a
 * BatchResultSoapHandler, the staged values and itself to the context. The handler reads
 * session_id and both XPaths, sends the request and parses the reply. A parsed record carrying an
 * exceptioncode stops processing with a ConfigurationError. uZ writes Id and State from each bag
 * it receives.
 */
using System;


namespace SalesforceConnector
{
	class JobBatchIdsQuery : SalesforceSoapClient, IOperation, IQueryProgress
	{
		public string GetRequestName() {
			string rv = null;

			return rv;
		}

		/// <summary>
		/// Invoke the GetJobBatchIds operation of the Salesforce Bulk API.
		/// </summary>
		///
		/// <param name="wd">Information regarding the operation or procedure to
		/// execute along with access to input and output values.</param>
		public void uN(IExecutionContext wd)
		{
			m = wd;
			EnsureSession(wd);

			string jobId = m.AX("jobid");
			if (SafeStringUtil.Pd(jobId)) {
				throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new object[] { "JobId", "GetJobBatchIds" });
			}

			// Example: job 750x gives the async job base followed by 750x/batch/.
			string url = SalesforceSoapClient.BuildAsyncJobUrl(ServerUrl) + jobId + "/batch/";

			IOptionBag staging = wd.Ih();
			SafeStringUtil.yz(wd.IY(), staging, false );

			staging.Ts("url", url);
			staging.Ts("session_id", SessionId);
			// batchInfo elements are read for normal replies; the error element is read after a
			// failed request.
			staging.Ts("repeatElementXPath", "/batchInfoList/batchInfo");
			staging.Ts("errorElementXPath", "/error");

			wd.NM(new BatchResultSoapHandler(), staging, this);
		}

		public void uZ(IOptionBag staging) {
			m.IN().Ge("*");
			m.su("Id", staging.Gk("id"));
			m.su("State", staging.Gk("state"));
			m.IM();
		}
	}

	sealed class BatchResultSoapHandler : IBulkResultListener, IOperation
	{
		internal BatchResultSoapHandler()
		{
		}

		public void uN(IExecutionContext wd)
		    {
				Boolean error = false;
				string serverResponse = "";

				SoapResponseReader responseStreamer = new SoapResponseReader(wd);
			    responseStreamer.U("text/xml; charset=utf-8");
			    responseStreamer.v((IBulkResultListener)this);

				HttpRequest reqHelper = new HttpRequest(wd.IY());
				reqHelper.Ib("application/xml; charset=UTF-8");
				reqHelper.E("X-SFDC-Session", wd.AX("session_id"));

				HttpBodyWriter requester = new HttpBodyWriter(reqHelper);

				try {
					serverResponse = new ISamlHttpClient().j(requester);
				} catch (Exception exp) {
					// A failed request is not rethrown; it only switches parsing to
					// errorElementXPath.
					error = true;
				} finally {
					requester.O();
				}

				if (error) {
					responseStreamer.i(serverResponse, wd.AX("errorElementXPath"));
				} else {
					responseStreamer.i(serverResponse, wd.AX("repeatElementXPath"));
				}
		 }

		 public void OnResultsReceived(ItemList<IOptionBag> keyedRows) {}

		public void HandleResponseRecord(IExecutionContext wd)
		{
			IOptionBag row = wd.IN();

			// A record with an exceptioncode ends processing with its code and message. Other
			// records pass through to IM.
			if(SafeStringUtil.Pd(row.Gk("exceptioncode")) == false) { //if exceptioncode is not empty
				throw new ConfigurationError(row.Gk("exceptioncode") ?? "", wd.IN().Gk("exceptionmessage"));
			}
			wd.IM();
		}

		public string GetRequestName() {
			String rv = "";
			return rv;
		}
	}
}
