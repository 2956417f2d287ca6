using System;

namespace SalesforceConnector
{
	class BatchResultWriter : SalesforceSoapClient, IOperation
	{
		public void Execute(IExecutionContext context)
		{
			/**
			<input name="BatchId" required="true" category="Behavior">The identifier of the batch for which you want to retrieve results.</input>
			<input name="JobId" required="true" category="Behavior">The identifier of the job.</input>
			<input name="ResultId" required="true" category="Behavior">The identifier of the result that you want to retrieve. You can retrieve this list by calling Batches_Results.</input>
			**/

			this.m = context;
			this.EnsureSession(context);

			string jobId = this.m.AX("jobid");
			string batchId = this.m.AX("batchid");
			string resultId = this.m.AX("resultid");

			var request = new HttpRequest(context.IY());
			request.XN(SalesforceSoapClient.BuildAsyncJobUrl(this.ServerUrl) + jobId + "/batch/" + batchId + "/result/" + resultId);
			request.Ib("application/xml; charset=UTF-8");

			request.E("X-SFDC-Session", this.SessionId);
			var writer = new HttpBodyWriter(request);

			try
			{
				this.WriteCsvRows(new ISamlHttpClient().j(writer));
			}
			finally
			{
				writer.O();
			}
		}

		private void WriteCsvRows(string csv)
		{
			if (!SafeStringUtil.j(csv, "", true))
			{
				CsvParser csvtext = new CsvParser(csv, ",", "\n", true);
				var rows = csvtext.n(0, -1);
				var headers = csvtext.L();

				this.m.IN().GN(true);
				if (rows != null && rows.j() >= csvtext.W())
				{
					for (var n = 1; n < rows.j(); n++)
					{
						for (var i = 0; i < headers.j(); i++)
						{
							ResultList row = (ResultList)rows.GG(n);

							this.m.su((string)headers.GG(i), (string)row.GG(i));
						}

						if (n == rows.j() - 1)
						{
							string nextPage = this.m.AX("nextpage");

							if (!SafeStringUtil.Pd(nextPage) && (nextPage.Contains("Results") || nextPage.Contains("Batches")))
							{
								this.m.su("rows@next", nextPage);
							}
						}

						this.m.IM();
					}
				}
			}
			else
			{
				throw ErrorMessages.CreateException("500", "Only batches created with content type CSV can be queried from this stored procedure.");
			}
		}

		public string GetErrorText()
		{
			string error = null;

			return error;
		}
	}

}
