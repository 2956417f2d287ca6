using System;
using System.Xml.XPath;

namespace CalendarEvents
{
	/// <summary>
	/// Renames a worksheet by finding it by its old name in the worksheet list and updating its
	/// entry with the new title.
	/// </summary>
	class RenameWorksheetCommand : SheetOperationBase, ICommand
	{
		public static String CommandName = "sheetrenameworksheet";
		public string GetDescription()
		{
			XmlBuilder desc = new XmlBuilder();

			desc.XG("<rsb:info desc='Rename an exisitng Google worksheet.'>");
			desc.XG(GoogleServiceBase.NamespaceDeclaration); // Standard Google input options

			// Expected Google connection parameters:
			desc.XG(GoogleServiceBase.AuthTokenInputDesc);
			desc.XG(GoogleServiceBase.EmailInputDesc);
			desc.XG(GoogleServiceBase.PasswordInputDesc);
			desc.XG(GoogleServiceBase.CommonInputsDesc);

			desc.XG("<input  name=name     desc='The spreadsheet name. If left blank the feedlink or id is required.' />");
			desc.XG("<input  name=feedlink desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />");
			desc.XG("<input  name=id       desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>");
			desc.XG("<input  name=oldName  desc='The old name of the worksheet.' required=true/>");
			desc.XG("<input  name=newName  desc='The new name for the worksheet.' required=true/>");

			desc.XG(GoogleServiceBase.ShareAuthTokenInputDesc);

			// Output capabilties
			desc.XG("<output name=success    desc='Whether the operation was successful or not.' />");
			desc.XG("</rsb:info>");
			String s = desc.ToString();
			return s;
		}
		public void Execute(ContactWriter request)
		{
			if(StringUtil2.V())
			{
				StringUtil2.xx(request, null);
			}
			Context = request;

			// 1. Get the spreadsheet name and URL from the input
			String authToken = GetAuthToken(request, SheetOperationBase.S);
			String worksheetUrl = "";

			// Gsheet: Get the sheets feed (via the spreadsheet list feeds)
			String feedlink = request.kJ("feedlink");
			String id = request.kJ("id");
			String name = request.kJ("name");
			if(!StringUtil2.LC(feedlink))
			{ // The Feed Link is specified
				worksheetUrl = feedlink;
			}
			else if(!StringUtil2.LC(id))
			{ // The ID is specified
				// Only the last segment of the id is kept, so a full URL or a bare key both
				// produce the same worksheets feed URL.
				worksheetUrl = SheetOperationBase.f + "worksheets/" + OptionMatcher.L(id, id.LastIndexOf("/") + 1) + "/private/full";
			}
			else if(!StringUtil2.LC(name))
			{ // By name is specified
				worksheetUrl = V(request, authToken);
				if(StringUtil2.LC(worksheetUrl))
				{
					throw ErrorFactory2.A("RenameWorksheetException", "The specified spreadsheet or worksheet cannot be found.");
				}
			}
			else
			{ // Invalid params
				throw ErrorFactory2.A("RenameWorksheetException", "The feed link, Id, or name must be specified.");
			} // Got the worksheetUrl

			// Populate the output helper in order to flow through the available columns
			AttributeItemBase o = request.kS();

			// Append all input columns to Google worksheet list output
			String[] inputCols = request.kh().ListAttrs();
			// All inputs are copied onto the item passed to the worksheet listing so it resolves
			// the same spreadsheet and credentials.
			for(int i = 0; i < inputCols.Length; i ++)
			{
				string name2 = inputCols[i];
				o.SetAttr(name2, request.kJ(name2));
			}

			// Set Feed link
			o.SetAttr("feedlink", worksheetUrl);

			/* SpreadSheet meta */
            // Get the worksheet fields that may not have been overwritten by the filter
			String worksheetEditUrl = "";
			String worksheetRowCount = "";
			String worksheetColumnCount = "";
			String worksheetName = request.kJ("oldName");
			// The current row and column counts are read so the update sends them back unchanged;
			// only the title should differ.
			AttributeItemBase[] rtn = request.tl(new ListWorksheetsOperation(), o);
			foreach(AttributeItemBase work in rtn)
			{
				// The name match is exact and case-sensitive, and the first matching worksheet is
				// the one renamed.
				if(work.GetAttr("ggl:sheetname").Equals(worksheetName))
				{ // Got a match
					// Get the previous data for re-use in the Google call (Row count and Edit Link)
					worksheetEditUrl = work.GetAttr("ggl:editlink");
					worksheetRowCount = work.GetAttr("ggl:rowcount");
					worksheetColumnCount = work.GetAttr("ggl:colcount");
					break;
				}
			}
			// No worksheet with the specified name exists
			if(StringUtil2.LC(worksheetEditUrl))
			{
				// No edit link means no worksheet matched, so nothing can be updated.
				throw ErrorFactory2.A("RenameWorksheetException", "Sheet cannot be renamed: No sheet with name {0} can be found.", worksheetName);
			}
			
			// Overwrite the Worksheet name in the output
			o.SetAttr("sheetname", worksheetName);

			String newName = request.kJ("newName");

			// Send the request to the Google Sheets server
			// Build the POST XML
			String updateRequest = u(newName, worksheetRowCount, worksheetColumnCount);

            // IfMatch
            ConnectionStringReader parameters = new ConnectionStringReader();
			// "If-Match: *" updates whatever version the server holds, without matching an etag.
			parameters.B("If-Match", "*");

			// Send the POST request
			String result = SendRequestWithHeadersVersion(GoogleServiceBase.UpdateMethod, updateRequest, authToken, worksheetEditUrl, parameters, "3.0");

			// Retrieve a answer which is either an XML result or an error
			if(result.StartsWith("<?xml"))
			{
				XmlFeedReader reader = new XmlFeedReader(request, result);

				request.tD("success", "true");
				request.tY("Worksheet renamed.", null);
			}else
			{
				throw new ConnectorException(result);
			}
		}
		// Constructor
		public RenameWorksheetCommand()
		{
		}
	}


}
