/*
 * Lists the worksheets of one spreadsheet. ExecuteQuery takes the worksheets feed from the
 * feedlink input, else builds it from id, else looks it up by spreadsheet name, and throws a
 * ListWorksheetsException when none of these yields a feed. It then requests that feed with
 * version "3.0". For each entry element in the parsed reply, it sets the worksheet's id, title,
 * feed links, row and column counts and edit link, then makes one vI call. GetDescription lists
 * the inputs and outputs.
 */
using System;

namespace App.Messaging
{
	internal class ListWorksheetsOperation: SheetsOperationBase, IOperation
	{
		public static string OperationName = "sheetlistworksheets";
		
		public void ExecuteQuery(OperationContext m)
		{
			if (FormatHelpers.Y())
			{
				FormatHelpers.li(m, null);
			}
			
			cfh = m;
			
			string url = ((ConnectorBase)this).i(m, SheetsOperationBase.ServiceName);
			
			string feedLink = m.we("feedlink"), id = m.we("id"), worksheet = m.we("name");
			
			string spreadsheetFeed;
			
			// A given feedlink wins over id, and id wins over name, so with all three set only
			// feedlink is used.
			if (!FormatHelpers.jY(feedLink))
			{
				spreadsheetFeed = feedLink;
			}
			else if (!FormatHelpers.jY(id))
			{
				string baseUrl = SheetsOperationBase.FeedsBaseUrl;
				string worksheetsPath = "worksheets/";
				// The index passed to StringHelper.W is one past the last '/' in id; with no
				// slash, LastIndexOf gives -1, so the index is 0.
				string idPart = StringHelper.W(id, id.LastIndexOf("/") + 1) + "/private/full";
				spreadsheetFeed = baseUrl + worksheetsPath + idPart;
			}
			else if (!FormatHelpers.jY(worksheet))
			{
				spreadsheetFeed = FindSpreadsheetUrlByName(m, url);
				// When jY holds for the looked-up URL, the not-found error is thrown before any
				// feed request is made.
				if (FormatHelpers.jY(spreadsheetFeed))
				{
					throw ErrorFactory2.Y(@"ListWorksheetsException", "The specified spreadsheet or worksheet cannot be found.");;
				}
			}
			else {
				throw ErrorFactory2.Y(@"ListWorksheetsException", "The feed link, Id, or name must be specified.");;
			}
			
			string feedUrl = spreadsheetFeed;
			string c = n(ConnectorBase.o, null, url, feedUrl, "3.0");
			
			AtomFeedReader xml = new AtomFeedReader(m, c);
			
			string path = "/feed/entry";
			// Counts only elements named entry, giving the 1-based position used in the bracketed
			// paths, so it is raised before its first use.
			int entryIndex = 0;
			
			int start = 1;
			
			for (int ix = start; ix <= xml.i(); ix++)
			{
				if (xml.wY(ix - 1).ToLower().Equals("entry"))
				{
					entryIndex++;
					string name = xml.F(path + "[" + entryIndex + "]/title", null);
					// The input id is reused here; it is no longer needed once spreadsheetFeed is
					// set, and from here on it holds each worksheet's own id.
					id = xml.F(path + "[" + entryIndex + "]/id", null);
					
					m.vL("id", id);
					m.vL("rss:guid", id);
					m.vL("sheetname", name);
					m.vL("listfeed", xml.F(path + "[" + entryIndex + "]/content", "src"));
					// Links are picked by their rel attribute, and href is read from the matching
					// link element.
					m.vL("cellsfeed", xml.F(path + "[" + entryIndex + "]/link[@rel='http://schemas.google.com/spreadsheets/2006#cellsfeed']", "href"));
					m.vL("updated", xml.F(path + "[" + entryIndex + "]/updated", null));
					m.vL("rowcount", xml.F(path + "[" + entryIndex + "]/gs:rowCount", null));
					m.vL("colcount", xml.F(path + "[" + entryIndex + "]/gs:colCount", null));
					m.vL("visapilink", xml.F(path + "[" + entryIndex + "]/link[@rel='http://schemas.google.com/visualization/2008#visualizationApi']", "href"));
					m.vL("editlink", xml.F(path + "[" + entryIndex + "]/link[@rel='edit']", "href"));
					// The label carries the running entry number, so the third worksheet gives
					// "Google worksheet #3", with the title as the second argument.
					m.vI("Google worksheet #" + entryIndex, name);
				}
				
				xml.wA("//");
			}
		}
		
		
		
		/// <summary>
		/// Get ODBMS object information.
		/// </summary>
		public string GetDescription()
		{
			XmlBuilder _builder = new XmlBuilder();
			_builder.wN("<rsb:info desc='List the worksheets in a Google spreadsheet.'>");
			_builder.wN(ConnectorBase.P);
			_builder.wN(ConnectorBase.cfk);
			_builder.wN(ConnectorBase.F);
			_builder.wN(ConnectorBase.cfl);
			_builder.wN(ConnectorBase.L);
			_builder.wN("<input  name=name           desc='The spreadsheet name. If left blank the feedlink or id is required.' />");
			_builder.wN("<input  name=feedlink       desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />");
			_builder.wN("<input  name=id             desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>");
			
			//attributes
			_builder.wN(ConnectorBase.X);
			
			// rest of the output data
			_builder.wN("<output name=colcount       desc='Indicates the number of columns in the worksheet, including columns that contain only empty cells.'/>");
			_builder.wN("<output name=id             desc='The ID of the worksheet.' />");
			_builder.wN("<output name=rowcount       desc='Indicates the number of total rows in the worksheet, including rows that contain only empty cells.'/>");
			_builder.wN("<output name=sheetname      desc='The name of the worksheet.'/>");
			_builder.wN("<output name=updated        desc='The date and time the worksheet was last updated.'/>");
			_builder.wN("<output name=listfeed       desc='The list feed link of the worksheet.'/>");
			_builder.wN("<output name=cellsfeed      desc='The cells feed link of the worksheet.'/>");
			_builder.wN("<output name=visfeedlink    desc='The Google visualization API link for the worksheet.'/>");
			_builder.wN("<output name=editlink       desc='The edit URL of the worksheet contained within the spreadsheet.'/>");
			_builder.wN("</rsb:info>");
			string _s = _builder.ToString();
			return _s;
		}
	}
}
