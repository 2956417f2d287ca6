/*
 * Uploads CSV text over HTTP to a URL built from the session's server address, then writes one
 * result record. The text comes from the file named by the CSVFilePath input when given, otherwise
 * from the 'stream:content' reader. EnsureSession runs before the request so that ServerUrl and
 * SessionId are set.
 */
namespace SalesforceConnector
{
	internal class CsvUploadOperation : SalesforceSoapClient, IOperation
	{
		public void Execute(IExecutionContext executionContext)
		{
			this.requestContext = executionContext;
			ConfigProvider config = (ConfigProvider)executionContext.GetObject("connection");
			string content;
			string text = executionContext.GetInput("CSVFilePath");
			string uRI = executionContext.GetInput("ContentUrl");
			IFileReader reader = (IFileReader)executionContext.GetObject("stream:content");
			bool flag = SafeStringUtil.IsNullOrEmpty(text);
			if (!flag)
			{
				// Only the file path case switches the connection's Operation setting.
				config.Set(ConfigKeys.Operation, "UploadJobDataV2");
				content = FileBytes.ReadContent(executionContext, text, 2);
			}
			else
			{
				content = SafeStringUtil.ToText(SafeStringUtil.ReadAll(reader));
			}
			this.EnsureSession(executionContext);
			HttpRequest request = new HttpRequest(executionContext.GetHttpOptions());
			// Keeps the server URL up to, not including, '/services/' and appends the ContentUrl
			// input, so 'X/services/Y' with ContentUrl 'Z' becomes 'X/Z'.
			string text2 = ColumnPathHelper.Substring(this.ServerUrl, 0, this.ServerUrl.IndexOf("/services/")) + "/" + uRI;
			request.SetUrl(text2);
			request.SetContentType("text/csv");
			request.SetAccept("application/json");
			request.SetAuthorization("Bearer " + this.SessionId);
			HttpBodyWriter writer = new HttpBodyWriter(request);
			try
			{
				writer.Write(content);
				writer.Send();
			}
			finally
			{
				writer.Close();
			}
			// Clears every record field before setting Uploaded to true.
			this.requestContext.GetRecord().Remove("*");
			this.requestContext.GetRecord().Set("Uploaded", "true");
			this.requestContext.CommitRecord();
		}
		public string GetOperationName()
		{
			string h = null;
			return h;
		}
	}
}
