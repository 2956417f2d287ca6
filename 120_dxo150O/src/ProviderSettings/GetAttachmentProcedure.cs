/*
 * Downloads one named attachment of an accounting record. Execute requires Table, ObjectId and
 * Filename, then picks an output mode from DownloadPath and FileStream. It builds the path
 * Table/ObjectId/Attachments/name and sends one authorized request. The body goes to a local file,
 * to the caller's stream, or into FileData. Rate-limit data is recorded and Tc is called in all
 * cases.
 */
using System.IO;

namespace ProviderSettings
{
	/// <summary>
	/// A quick way to download an attachement to an object.
	/// </summary>
	internal class GetAttachmentProcedure : XeroOperationBase, IOperation
	{
		public string GetRequestSuffix()
		{
			string rv = "";
			return rv;
		}

		/// <summary>
		/// Performs an attachment download to the provided path.
		/// </summary>
		/// <param name="data"></param>
		public void Execute(OperationContext data)
		{
			LoadContext(data);
			if (schema != SchemaKind.AccountsDotCom_Accounting)
				throw new XeroException("XeroOpsGetAttachment", "Attachments are only supported in the Accounting API.");
			string parentTable = "";
			string parentId = "";
			string fileName = "";
			string downloadPath = "";


			parentTable = NameEncoder.cQ(data.Na("Table"), "");
			parentId = NameEncoder.cQ(data.Na("ObjectId"), "");
			fileName = NameEncoder.cQ(data.Na("Filename"), "");
			downloadPath = NameEncoder.cQ(data.Na("DownloadPath"), "");
			FileContent fileStream = (FileContent)data.Nl("stream:FileStream");
			// All three inputs are checked before the output mode is chosen, so a missing value
			// fails before conn.d is reached.
			if (NameEncoder.br(parentTable))
			{
				throw new XeroException("XeroOpsGetAttachment", "Table must be set.");
			}
			if (NameEncoder.br(parentId))
			{
				throw new XeroException("XeroOpsGetAttachment", "ObjectId must be set.");
			}
			if (NameEncoder.br(fileName))
			{
				throw new XeroException("XeroOpsGetAttachment", "FileName must be specified.");
			}

			int downloadOperation;
			// A download path takes priority over a caller stream; with neither set, the body ends
			// up in the FileData output.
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

			if (downloadOperation == 0)
			{
				QueryContext conn = (QueryContext)data.Nl("connection");
				conn.d(ConnectionAction.S, "DownloadAttachment");
			}

			QueryParameters outputProps = data.lF();
			outputProps.Ub(data.lc());
			SetUserAgentHeader(outputProps);

			// Only the file name goes through EncodeUriComponent; Table and ObjectId are placed in
			// the path as given.
			string postPath = "https://api.xero.com/api.xro/2.0/" + parentTable + "/" + parentId + "/Attachments/" + EncodeUriComponent(fileName);


			XeroRequest webrequest = new XeroRequest(outputProps, XeroMetadata.hK(data));
			webrequest.rl(postPath);
			webrequest.cc(BuildAuthorizationHeader());
			if (downloadOperation == 1) {
				webrequest.gF(fileStream);
			}
			XeroHttpClient webresponse = new XeroHttpClient(webrequest);
			ResponseCollector memoryStream = new ResponseCollector();
			webresponse.K(memoryStream);
			ApplyTenantHeader(webrequest, "DownloadAttachment", true);

			try
			{
				webresponse.Q();
				// Mode 1 needs no step here because the stream was given to the request through gF
				// before the send.
				if (downloadOperation == 0) {
					FileContentFactory.P(data, memoryStream.Q(), downloadPath, 2);
				} else if (downloadOperation == 2) {
					data.ey("FileData", NameEncoder.FM(memoryStream.Q()));
				}
			} catch (XeroException ex)
			{
				// hasRetried is set to true before HandleErrorResponse, as in the other download
				// procedures.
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
