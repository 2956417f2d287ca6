/*
 * Downloads the content of a file from the Files API by its FileId. Execute picks one of three
 * output modes: a local path when DownloadPath is given, the caller's FileStream when one is
 * supplied, or otherwise the FileData output value. It then builds an authorized request to the
 * file's Content path, sends it, and routes the collected body to the chosen target.
 */
using System.IO;

namespace ProviderSettings
{
	/// <summary>
	/// Quickly download a file.
	/// </summary>
	internal class DownloadFileProcedure : XeroOperationBase, IOperation
	{
		public string GetRequestSuffix()
		{
			string rv = "";
			return rv;
		}

		/// <summary>
		/// Performs a file download to the provided path.
		/// </summary>
		/// <param name="data"></param>
		public void Execute(OperationContext data)
		{
			LoadContext(data);
			if (schema != SchemaKind.AccountsDotCom_FilesAPI)
				throw new XeroException("Xero", "File downloading is only supported in the Files API");
			string fileId = NameEncoder.cQ(data.Na("FileId"), "");
			string downloadPath = NameEncoder.cQ(data.Na("DownloadPath"), "");
			FileContent fileStream = (FileContent)data.Nl("stream:FileStream");

			int downloadOperation;
			// DownloadPath takes priority over FileStream: when both are set, mode 0 is used and
			// the stream is never attached to the request.
			if (!NameEncoder.br(downloadPath))
			{
				downloadOperation = 0;
			}
			else if (fileStream != null)
			{
				downloadOperation = 1;
			}
			else
			{
				downloadOperation = 2;
			}

			// Only mode 0 calls conn.d with DownloadFile, and it does so before FileId is checked.
			if (downloadOperation == 0)
			{
				QueryContext conn = (QueryContext)data.Nl("connection");
				conn.d(ConnectionAction.S, "DownloadFile");
			}

			if (NameEncoder.br(fileId)) {
				throw new XeroException("Xero", "A file ID must be provided to download from");

			}

			// The id goes through NameEncoder.bj before it becomes a path segment.
			string postPath = "https://api.xero.com/files.xro/1.0/Files/" + NameEncoder.bj(fileId) + "/Content";

			QueryParameters outputProps = data.lF();
			outputProps.Ub(data.lc());
			SetUserAgentHeader(outputProps);


			XeroRequest webrequest = new XeroRequest(outputProps, XeroMetadata.hK(data));
			webrequest.rl(postPath);
			webrequest.cc(BuildAuthorizationHeader());
			// In mode 1 the stream is given to the request through gF; modes 0 and 2 read
			// memoryStream after the send instead.
			if (downloadOperation == 1) {
				webrequest.gF(fileStream);
			}
			ApplyTenantHeader(webrequest, "DownloadFile", true);

			XeroHttpClient webresponse = new XeroHttpClient(webrequest);
			ResponseCollector memoryStream = new ResponseCollector();
			webresponse.K(memoryStream);

			try
			{
				webresponse.Q();
				if (downloadOperation == 0) {
					FileContentFactory.P(data, memoryStream.Q(), downloadPath, 2);
				} else if (downloadOperation == 2) {
					data.ey("FileData", NameEncoder.FM(memoryStream.Q()));
				}
			} catch (XeroException ex)
			{
				// hasRetried is set to true here before the error is passed on, unlike in the
				// delete procedures.
				hasRetried = true;
				HandleErrorResponse(data, ex, memoryStream, webresponse.TO());
			}
			finally
			{
				RateLimitTracker.RecordRateLimits(data, webresponse.TO());
				webresponse.Tc();
			}
			data.ey("Success", "true");
			data.lx();
			return;
		}
	}
}
