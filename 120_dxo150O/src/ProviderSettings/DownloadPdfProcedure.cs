/*
 * Fetches an accounting record as a PDF, addressed by the Table and ObjectId inputs. Like the
 * other download procedures, it picks one of three output modes: a local path, a caller-supplied
 * FileStream, or FileData. It sends one authorized request with application/pdf passed to u, and
 * routes the collected body to that mode. Rate limits are recorded and Tc is called whatever the
 * outcome.
 */
using System.IO;

namespace ProviderSettings
{
	/// <summary>
	/// Get PDF Report
	/// </summary>
	internal class DownloadPdfProcedure: XeroOperationBase, IOperation
	{
		#region Standard Process Methods
		public string GetRequestSuffix()
		{
			string rv = "";
			return rv;
		}

		public void Execute(OperationContext data)
		{
			LoadContext(data);
			if (schema != SchemaKind.AccountsDotCom_Accounting) {
				throw new XeroException("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API.");
			}
			string parentTable = "";
			string parentId = "";
			string downloadPath = "";

			parentTable = NameEncoder.cQ(data.Na("Table"), "");
			parentId = NameEncoder.cQ(data.Na("ObjectId"), "");
			downloadPath = NameEncoder.cQ(data.Na("DownloadPath"), "");
			FileContent fileStream = (FileContent)data.Nl("stream:FileStream");
			// Table and ObjectId are both required because they form the two path segments, e.g.
			// Invoices and an id x1 give Invoices/x1.
			if (NameEncoder.br(parentTable))
			{
				throw new XeroException("XeroOpsGetAttachment", "Table must be set.");
			}
			if (NameEncoder.br(parentId))
			{
				throw new XeroException("XeroOpsGetAttachment", "ObjectId must be set.");
			}
			int downloadOperation;
			// Mode 0 writes to DownloadPath, mode 1 hands the body to FileStream, and mode 2
			// stores it as FileData; a download path wins over a stream.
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
				conn.d(ConnectionAction.S, "DownloadPDF");
			}
			QueryParameters outputProps = data.lF();
			outputProps.Ub(data.lc());
			SetUserAgentHeader(outputProps);
			string postPath = "https://api.xero.com/api.xro/2.0/" + parentTable + "/" + parentId;


			XeroRequest webrequest = new XeroRequest(outputProps, XeroMetadata.hK(data));
			webrequest.rl(postPath);
			webrequest.cc(BuildAuthorizationHeader());
			webrequest.u("application/pdf");
			if (downloadOperation == 1) {
				webrequest.gF(fileStream);
			}
			XeroHttpClient webresponse = new XeroHttpClient(webrequest);
			ResponseCollector memoryStream = new ResponseCollector();
			webresponse.K(memoryStream);
			// The tenant header is applied to webrequest after the client wrapping it is created,
			// but before the send in the try block.
			ApplyTenantHeader(webrequest, "DownloadPDF", true);

			try
			{
				webresponse.Q();
				// Mode 1 needs no step here because its stream was given to the request through gF
				// before the send.
				if (downloadOperation == 0) {
					FileContentFactory.P(data, memoryStream.Q(), downloadPath, 2);
				} else if (downloadOperation == 2) {
					data.ey("FileData", NameEncoder.FM(memoryStream.Q()));
				}
			} catch (XeroException ex)
			{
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
		#endregion
	}
}
