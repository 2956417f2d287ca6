/*
 * Lists the spreadsheets of the account behind the request. ExecuteQuery requests the spreadsheets
 * feed under FeedsBaseUrl with version "3.0" and parses the reply with AtomFeedReader. For each
 * entry element, it sets the spreadsheet's link, author, id, content link, title and update time
 * on the context, then makes one vI call. GetDescription returns the matching info block, whose
 * output names follow the keys set in ExecuteQuery.
 */
using System;

namespace App.Messaging
{
	internal class ListSpreadsheetsOperation: SheetsOperationBase, IOperation
	{
		public static string OperationName = "sheetlistspreadsheets";
		
		public void ExecuteQuery(OperationContext m)
		{
			if (FormatHelpers.Y())
			{
				FormatHelpers.li(m, null);
			}
			
			cfh = m;
			
			string url = ((ConnectorBase)this).i(m, SheetsOperationBase.ServiceName);
			
			string feed_url = SheetsOperationBase.FeedsBaseUrl + "spreadsheets/private/full";
			string c = n(ConnectorBase.o, null, url, feed_url, "3.0");
			
			AtomFeedReader xml = new AtomFeedReader(m, c);
			
			// Counts only the elements named entry, so the bracketed position stays aligned with
			// the nth entry even when other elements are walked. It is raised before use because
			// the bracket positions start at 1.
			int entryIndex = 0;
			
			string path = "/feed/entry";
			int start = 1;
			
			for (int ix = start; ix <= xml.i(); ix++)
			{
				if (xml.wY(ix - 1).ToLower().Equals("entry"))
				{
					entryIndex++;
					string name = xml.F(path + "[" + entryIndex + "]/title", null);
					string id = xml.F(path + "[" + entryIndex + "]/link[@rel='alternate']", "href");
					string entryId = xml.F(path + "[" + entryIndex + "]/id", null);
					
					// The alternate link is written under three keys, so weblink, rss:link and
					// rss:guid hold the same value.
					m.vL("rss:link", id);
					m.vL("rss:guid", id);
					m.vL("weblink", id);
					
					m.vL("author_name", xml.F(path + "[" + entryIndex + "]/author/name", null));
					m.vL("author_email", xml.F(path + "[" + entryIndex + "]/author/email", null));
					m.vL("id", entryId);
					m.vL("feedlink", xml.F(path + "[" + entryIndex + "]/content", "src"));
					m.vL("name", name);
					m.vL("updated", xml.F(path + "[" + entryIndex + "]/updated", null));
					// The title goes into the label given to vI, after all vL values for this
					// entry are set.
					m.vI("Google spreadsheet " + name, null);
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
			
			//info to be returned
			_builder.wN("<rsb:info desc='List the spreadsheets in a Google Spreadsheets account.'>");
			_builder.wN(ConnectorBase.P);
			_builder.wN(ConnectorBase.cfk);
			_builder.wN(ConnectorBase.F);
			_builder.wN(ConnectorBase.cfl);
			_builder.wN(ConnectorBase.L);
			
			//attributes
			_builder.wN(ConnectorBase.X);
			
			//columns
			_builder.wN("<output name=author_email  desc='The email of the author of this spreadsheet.'/>");
			_builder.wN("<output name=author_name   desc='The name of the author of this spreadsheet.'/>");
			_builder.wN("<output name=id            desc='The assigned ID of the spreadsheet.'/>");
			_builder.wN("<output name=feedlink      desc='The feed link to work for worksheets of the spreadsheet.'/>");
			_builder.wN("<output name=name          desc='The name of this spreadsheet.'/>");
			_builder.wN("<output name=updated       desc='The last updated date and time of this spreadsheet.'/>");
			_builder.wN("<output name=weblink       desc='Link to the spreadsheet.'/>");
			
			_builder.wN("</rsb:info>");
			string _s = _builder.ToString();
			return _s;
		}
	}
}
