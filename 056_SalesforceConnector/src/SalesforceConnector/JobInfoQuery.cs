using System;


namespace SalesforceConnector
{
	internal class JobInfoQuery : SalesforceSoapClient, IOperation
	{
		public string GetRequestName() {
			string rv = null;

			return rv;
		}

		/// <summary>
		/// Invoke the GetJob operation of the Salesforce Bulk API. Retrieves the detail information of a job by its ID.
		/// </summary>
		///
		/// <param name="wd">Information regarding the operation or procedure to
		/// execute along with access to input and output values.</param>
		public void uN(IExecutionContext wd)
		{
			m = wd;
			EnsureSession(wd);

			string strId = m.AX("id");
			string url = SalesforceSoapClient.BuildAsyncJobUrl(ServerUrl) + strId;

			if (SafeStringUtil.Pd(strId))
			{
				throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new object[] { "Id", "GetJob" });
			}

			HttpRequest reqHelper = new HttpRequest(wd.IY());

			reqHelper.XN(url);
			reqHelper.Ib("application/xml; charset=UTF-8");
			reqHelper.E("X-SFDC-Session", SessionId);

			HttpBodyWriter requester = new HttpBodyWriter(reqHelper);
			EnsureSession(wd);
			try {
				String serverResponse = new ISamlHttpClient().j(requester);
				BatchPayload rd = new BatchPayload();

				rd.ni(serverResponse);
			
				ParseSuccessRecords(wd, rd, "/jobInfo", true, "GetJob");

			} finally {
				requester.O();
			}
		}
	}
}
