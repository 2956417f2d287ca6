using System;
using System.Xml.XPath;

namespace CalendarEvents
{
	/// <summary>
	/// Sets one cell through the cells feed, addressed by row and column.
	/// </summary>
	class UpdateCellCommand : SheetOperationBase, ICommand
	{
		// Constructor
		public UpdateCellCommand()
		{
		}
		internal static String CommandName = "sheetupdatecell";
		// Operation entry point
		public void Execute(ContactWriter request)
		{
			if(StringUtil2.V())
			{
				StringUtil2.xx(request, null);
			}
			Context = request;

			// 1. Send the request to the Google Sheets server
			// Get the spreadsheet and worksheet URL from the input
			String cellsUrl = "";
			String columnIndex = request.kJ("col");
			String rowIndex = request.kJ("row");
			String value = request.kJ("value");
			
			// An empty value is rejected before any request is made, so this operation cannot
			// clear a cell.
			if(StringUtil2.LC(value))
			{
				throw ErrorFactory2.A("UpdateCellException", "No value specified for row {0} and column {1}", rowIndex, columnIndex);
			}

			String authToken = GetAuthToken(request, SheetOperationBase.S);
			String id = request.kJ("id");
			String name = request.kJ("name");
			String sheetname = request.kJ("sheetname");
			String cellsfeed = request.kJ("cellsfeed");
			String feedlink = request.kJ("feedlink");

			// Gsheet: Get the sheets feed (via the spreadsheet list feeds)
			if(!StringUtil2.LC(cellsfeed))
			{ // Cell feed is specified
				cellsUrl = cellsfeed;
			}
			else if(!StringUtil2.LC(id))
			{ // ID is known
				// Get the specific worksheet ID
				cellsUrl = id.Replace("/worksheets/", "/cells/") + "/private/full";
			}
			else
			{
				if(StringUtil2.LC(sheetname) || (StringUtil2.LC(name) && StringUtil2.LC(feedlink)))
				{
					throw ErrorFactory2.A("UpdateCellException", "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");
				}	
				
				// Get a list of worksheets
				cellsUrl = E(request, authToken);
				if(StringUtil2.LC(cellsUrl))
				{
					throw ErrorFactory2.A("UpdateCellException", "The specified spreadsheet or worksheet cannot be found.");
				}
			}	// Got the Google cell URL
			
			// Now get the CELL
			String cellToRead = cellsUrl  + "/R" + rowIndex + "C" + columnIndex;
			
			// Setup the POST message
			String updateRequest = O(cellToRead, columnIndex, rowIndex, value);
            String response = null;
            try
            {

                // Send the request with an If-Match header (as it is a PUT)
                ConnectionStringReader parms = new ConnectionStringReader();
                parms.B("If-Match", "*");

                // Send the POST request
                response = SendRequestWithHeadersVersion(GoogleServiceBase.UpdateMethod, updateRequest, authToken, cellToRead, parms, "3.0");
            }catch(ServiceException e)
            {
                // response is only assigned when the call returns, so here it is always null and
                // the caught exception is wrapped.
                if (!StringUtil2.LC(response))
                {
                    throw new ConnectorException(response);
                }

                throw new ConnectorException(e);
            }

			// Retrieve a answer which is either an XML result or an error
			if(response.StartsWith("<?xml"))
			{
				request.tD("success", "true");
				request.tY("Cell value at row " + rowIndex + ", column " + columnIndex + " changed to: " + value, null);
			}else
			{
				throw new ConnectorException(response);
			}
		}
		public string GetDescription()
		{
			XmlBuilder desc = new XmlBuilder();

			desc.XG("<rsb:info desc='Update a particular cell value in a Google worksheet.'>");
			desc.XG(GoogleServiceBase.NamespaceDeclaration); // Standard Google input options

			// Expected Google connection parameters:
			desc.XG(GoogleServiceBase.AuthTokenInputDesc);
			desc.XG(GoogleServiceBase.EmailInputDesc);
			desc.XG(GoogleServiceBase.PasswordInputDesc);
			desc.XG(GoogleServiceBase.CommonInputsDesc);

			desc.XG("<input name=name       desc='The spreadsheet name.' />");
			desc.XG("<input name=sheetname  desc='The worksheet name.' default='sheet1' />");
			desc.XG("<input name=id         desc='The ID for this worksheet. If you know the ID, enter it to avoid extra trips to the server. This can be obtained from the googleSheetListWorksheets operation. If left empty, the spreadsheet and worksheet names are required.'/>");
			desc.XG("<input name=cellsfeed  desc='The cells feed of the worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the cellsfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>");
			desc.XG("<input name=row        desc='The row to edit(i.e. &apos;2&apos; to edit a cell in the second row).' required=true />");
			desc.XG("<input name=col        desc='The column to edit(i.e. &apos;1&apos; to edit a cell in the first column).'. required=true />");
			desc.XG("<input name=value      desc='The value to set in the cell specified by row and column.' required=true />");

			desc.XG(GoogleServiceBase.ShareAuthTokenInputDesc);

			// Output capabilties
			desc.XG("<output name=success   desc='Indicates the success of the operation.' />");
			desc.XG("</rsb:info>");

			String s = desc.ToString();
			return s;
		}
	}

	/// <summary>
	/// Updates many cells in one batch request; inputs col#, row# and value# are parallel lists
	/// matched by position.
	/// </summary>
	class UpdateMultiCellsCommand : SheetOperationBase, ICommand
	{
		// Constructor
		public UpdateMultiCellsCommand()
		{
		}
		internal static String CommandName = "sheetupdatemulticells";
		public void Execute(ContactWriter request)
		{
			if(StringUtil2.V())
			{
				StringUtil2.xx(request, null);
			}
			Context = request;

			// The values and coordinates are stored in an array of Hash tables.
			// Check to make sure the 'col', 'row', and 'value' aren't blank.
			int colItemCount = request.kf("col");
			int rowItemCount = request.kf("row");
			
			if(colItemCount == 0 || rowItemCount == 0)
			{
				throw new ConnectorException("The 'col' and 'row' must be specified.");
			}
			// Counts must match because the i-th col is paired with the i-th row.
			if(colItemCount != rowItemCount)
			{
				throw new ConnectorException("The 'col' count doesn't equal to 'row' count.");
			}
			// Start to process the data to update
			ItemList2 cells = new ItemList2();
			int maxRow = 0;// the greatest row index of the data to update
			for(int i = 0; i < colItemCount; i ++)
			{
				ConnectionStringReader cell = new ConnectionStringReader();

				// Build cell
				cell.B("col", request.lz("col", i));
				cell.B("row", request.lz("row", i));
				// A missing value becomes an empty string, so unlike the single-cell update an
				// entry can clear its cell.
				cell.B("value", StringUtil2.Nl(request.lz("value", i), ""));
				cells.Add(cell);

				// Record the greatest row index. This is used for resizing the worksheet feed when needed.
				if(maxRow < StringUtil2.Nv(request.lz("row", i), 0))
					maxRow = StringUtil2.Nv(request.lz("row", i), 0);
			}

			String authToken = GetAuthToken(request, SheetOperationBase.S);

			// Get the spreadsheet and worksheet URL from the input
			String cellsUrl = "";
			String id = request.kJ("id");
			String name = request.kJ("name");
			String sheetname = request.kJ("sheetname");
			String cellsfeed = request.kJ("cellsfeed");
			String feedlink = request.kJ("feedlink");
			// Gsheet: Get the sheets feed (via the spreadsheet list feeds)
			if(!StringUtil2.LC(cellsfeed))
			{ // Has feed link
				cellsUrl = cellsfeed;
			}
			else if(!StringUtil2.LC(id))
			{ // Has ID
				// Get the specific worksheet ID
				cellsUrl = id.Replace("/worksheets/", "/cells/") + "/private/full";
			}
			else
			{
				if (StringUtil2.LC(sheetname) || (StringUtil2.LC(name) && StringUtil2.LC(feedlink)))
				{
					throw ErrorFactory2.A("UpdateMultiCellsException", "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");
				}
				// Get a list of worksheets
				cellsUrl = E(request, authToken);
				if(StringUtil2.LC(cellsUrl))
				{
					throw new ConnectorException("Specified spreadsheet or worksheet was not found. Please check the spreadsheet name and worksheet name, then try this again.");
				}
				// Got the feed URL
			}
			// Before update the worksheet, resize the worksheet to new size if neccessary
			if(!(t == null || K == null || B == null) && maxRow > StringUtil2.Nv(t, 0))
			{	// Rsize the worksheet to new size
				try
				{
					// Resizing keeps the current column count and sets rows to maxRow.
					String updateRequest = u(sheetname, StringUtil2.Lt(maxRow), K);
	
					// Send the request with an If-Match header (as it is a PUT)
					ConnectionStringReader parms = new ConnectionStringReader();
					parms.B("If-Match", "*");
					// Send the PUT(resize) request
					String r = SendRequestWithHeadersVersion(GoogleServiceBase.UpdateMethod, updateRequest, authToken, B, parms, "3.0");
				}catch(Exception)
				{
					throw new ServiceException("SheetUpdateMultiCells", "Unable to resize the worksheet to insert new rows.");
				}
			}

			// Setup the POST message
			String updateRequestOfBatch = W(cellsUrl, cells);
			
			// Add batch process to the base URL
			cellsUrl += "/batch";
			String response = "";

            try
            {
                // Send the request with an If-Match header
                ConnectionStringReader parms = new ConnectionStringReader();
                parms.B("If-Match", "*");

                // Send the POST request
                response = SendRequestWithHeaders(GoogleServiceBase.InsertMethod, updateRequestOfBatch, authToken, cellsUrl, parms);
            }catch(ServiceException e)
            {
                if (!StringUtil2.LC(response))
                {
                    throw new ConnectorException(response);
                }
                throw new ConnectorException(e);
            }
			// Retrieve a answer which is either an XML result or an error
			if(response.StartsWith("<?xml"))
			{
				XmlFeedReader reader = new XmlFeedReader(request, response);

				int rowCount = 0;
				for(int i = 0; i < reader.s(); i ++)
				{
					// Each "entry" element is one cell result; rowCount is its 1-based position,
					// used in the paths below.
					if(reader.W(i).ToLower().Equals("entry"))
					{
						rowCount ++;
						
						request.tD("id",          reader.L("/feed/entry[" + rowCount + "]/id", null));
						request.tD("updated",     reader.L("/feed/entry[" + rowCount + "]/updated", null));
						request.tD("title",       reader.L("/feed/entry[" + rowCount + "]/title", null));
						request.tD("content",     reader.L("/feed/entry[" + rowCount + "]/content", null));
						request.tD("batchid",     reader.L("/feed/entry[" + rowCount + "]/batch:id", null));
						request.tD("batchreason", reader.L("/feed/entry[" + rowCount + "]/batch:status", "reason"));
						request.tD("batchtype",   reader.L("/feed/entry[" + rowCount + "]/batch:operation", "type"));
						request.tD("batchinterrupted", reader.L("/feed/entry[" + rowCount + "]/batch:interrupted", "reason"));
						request.tD("row",         reader.he("/feed/entry[" + rowCount + "]/gs:cell", "row", null));
						request.tD("col",         reader.he("/feed/entry[" + rowCount + "]/gs:cell", "col", null));

						request.tY("Update " + reader.L("/feed/entry[" + rowCount + "]/batch:id", null), null);
					}
					// Resets the reader to the root before the next element is examined.
					reader.c("//");
				}
			}else
			{
				throw new ConnectorException(response);
			}
		}
		public string GetDescription()
		{
			XmlBuilder desc = new XmlBuilder();

			desc.XG("<rsb:info desc='Update a multiple cells value in a Google worksheet.'>");
			desc.XG(GoogleServiceBase.NamespaceDeclaration); // Standard Google input options

			// Expected Google connection parameters:
			desc.XG(GoogleServiceBase.AuthTokenInputDesc);
			desc.XG(GoogleServiceBase.EmailInputDesc);
			desc.XG(GoogleServiceBase.PasswordInputDesc);
			desc.XG(GoogleServiceBase.CommonInputsDesc);

			desc.XG("<input name=name       desc='The spreadsheet name.' />");
			desc.XG("<input name=sheetname  desc='The worksheet name.' default='sheet1' />");
			desc.XG("<input name=id         desc='The ID for this worksheet. If you know the ID, enter it to avoid extra trips to the server. This can be obtained from the googleSheetListWorksheets operation. If left empty, the spreadsheet and worksheet names are required.'/>");
			desc.XG("<input name=cellsfeed  desc='The cells feed of the worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the cellsfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>");
			desc.XG("<input name=row#       desc='The row to edit(i.e. &apos;2&apos; to edit a cell in the second row).' required=true />");
			desc.XG("<input name=col#       desc='The column to edit(i.e. &apos;1&apos; to edit a cell in the first column).'. required=true />");
			desc.XG("<input name=value#     desc='The value to set in the cell specified by row and column.' required=true />");

			desc.XG(GoogleServiceBase.ShareAuthTokenInputDesc);

			// Output capabilties
			desc.XG("<output name=id                desc='The id of updated cell.' />");
			desc.XG("<output name=updated           desc='The updated time.' />");
			desc.XG("<output name=title             desc='The title of the operation.' />");
			desc.XG("<output name=content           desc='The content of the operation.' />");
			desc.XG("<output name=batchid           desc='The batch id of the operation.' />");
			desc.XG("<output name=batchreason       desc='The batch reason of the operation.' />");
			desc.XG("<output name=batchtype         desc='The batch type of the operation.' />");
			desc.XG("<output name=batchinterrupted  desc='The batch interrupted message of the operation.' />");
			desc.XG("<output name=row               desc='The row of the updated batch.' />");
			desc.XG("<output name=col               desc='The column of the updated batch.' />");
			desc.XG("</rsb:info>");

			String s = desc.ToString();
			return s;
		}
	}
}
