/*
 * Adds a worksheet to a workbook by sending a POST to the workbook's worksheets/add endpoint, with
 * a JSON body that carries the new sheet name, and then reports success from the returned id.
 * Execute keeps the context in jobHandler and passes this object to query.Ks as the response
 * handler. HandleResult receives the response row and writes the Success value into the output row
 * of that same stored context.
 */
using ExcelOnline.Settings;

namespace ExcelOnline.Settings
{
	internal class AddWorksheetCommand : IExecutor, IResponseHandler
	{
		private ConnectorContext jobHandler;

		/// <summary>
		/// Executes the provided Query to the work.
		/// </summary>
		public virtual void Execute(ConnectorContext query)
		{
			jobHandler = query;

			RowData ie = query.aY();
			ie.lQ(query.Ue());

			SheetsRequestBuilder.ConfigureRequest(query, ie);

			string WorkbookID = query.lY("workbookid");
			if (ValueHelper.kV(WorkbookID))
			{
				throw new ConnectorException("500", "[{0}] parameter is required to perform this operation.", "WorkbookId");
			}

			string SheetName = query.lY("title");
			if (ValueHelper.kV(SheetName))
			{
				throw new ConnectorException("500", "[{0}] parameter is required to perform this operation.", "title");
			}

			JwtClaims body = new JwtClaims();
			body.j("/json/name", SheetName, ClaimKind<gqg>.M);

			ODataRequestHandler cl = new ODataRequestHandler();

			DataProvider2 ct = (DataProvider2) query.lv("connection");
			// The {0} placeholder in this path receives WorkbookID in the next step, so the item
			// segment names the workbook being changed.
			string sURL = WorkbookReader.BuildDrivePath(null, ct, null) + "/items/{0}/workbook/worksheets/add";
			string sURL2 = ValueHelper.mW(sURL, WorkbookID);
			ie.FT("url", sURL2);
			ie.FT("usevectoritem", "true");
			ie.FT("requesttype" , "POST");
			ie.FT("postdata", body.ToString());
			query.Ks((IExecutor) cl, ie, (IResponseHandler) this);
		}

		/// <summary>
		/// Not needed for this procedure type.
		/// </summary>
		public virtual string GetEmptyValue()
		{
			return null;
		}

		/// <summary>
		/// Handler for the completed add-worksheet request.
		/// </summary>
		public virtual void HandleResult(RowData ie)
		{
			RowData response = jobHandler.UZ();
			// Success is "false" when the response id passes the ValueHelper.kV check and "true"
			// otherwise.
			response.FT("Success", ValueHelper.kV(ie.lB("id")) ? "false" : "true");
			jobHandler.ag();

		}
	}
}
