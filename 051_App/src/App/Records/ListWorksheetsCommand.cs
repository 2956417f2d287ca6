using System;

namespace App.Records {
	internal class ListWorksheetsCommand  : SheetsCommandBase, ICommandHandler {
		public void Execute(ICommandContext context) {
			string worksheetsUrl, token, feedLink, id, name, response;
			FeedReader reader;
			string entryPath;
			int entryIndex, nodeIndex;
			string title;
			
			if(StringUtil.B()) {
				StringUtil.EQ(context, (ICommandHandler)null);
			}
			
			((CommandBase)this).f = context;
			
			token = GetAuthToken(context, I);
			feedLink = context.mg("feedlink");
			id = context.mg("id");
			name = context.mg("name");
			if(StringUtil.SM(feedLink) == false) {
				worksheetsUrl = feedLink;
			}
			else if(StringUtil.SM(id) == false) {
				worksheetsUrl = v + "worksheets/" + TextHelper.K(id, id.LastIndexOf("/") + 1) + "/private/full";
			}
			else if(StringUtil.SM(name) == false) {
				worksheetsUrl = R(context, token);
				if(StringUtil.SM(worksheetsUrl) == true) {
					throw DocsErrorFactory.l("ListWorksheetsException", "The specified spreadsheet or worksheet cannot be found.");
				}
			}
			else {
				throw DocsErrorFactory.l("ListWorksheetsException", "The feed link, Id, or name must be specified.");
			}

			response = SendWithVersion(GetMethod, null, token, worksheetsUrl, "3.0");
			reader = new FeedReader(context, response);
			
			entryPath = "/feed/entry";
			for(entryIndex = 0, nodeIndex = 1; nodeIndex <= reader.o(); nodeIndex++) {
				if(reader.Y(nodeIndex - 1).ToLower().Equals("entry")) {
					entryIndex += 1;
					title = reader.X(entryPath + "[" + entryIndex + "]/title", null);
					id = reader.X(entryPath + "[" + entryIndex + "]/id", null);
					
					context.SS("id", id);
					context.SS("rss:guid", id);
					context.SS("sheetname", title);
					context.SS("listfeed", reader.X(entryPath + "[" + entryIndex + "]/content", "src"));
					context.SS("cellsfeed", reader.X(entryPath + "[" + entryIndex + "]/link[@rel='http://schemas.google.com/spreadsheets/2006#cellsfeed']", "href"));
					context.SS("updated", reader.X(entryPath + "[" + entryIndex + "]/updated", null));
					context.SS("rowcount", reader.X(entryPath + "[" + entryIndex + "]/gs:rowCount", null));
					context.SS("colcount", reader.X(entryPath + "[" + entryIndex + "]/gs:colCount", null));
					context.SS("visapilink", reader.X(entryPath + "[" + entryIndex + "]/link[@rel='http://schemas.google.com/visualization/2008#visualizationApi']", "href"));
					context.SS("editlink", reader.X(entryPath + "[" + entryIndex + "]/link[@rel='edit']", "href"));
					context.Su("Google worksheet #" + entryIndex, title);
				}
				reader.GG("//");
			}
		}


		public string GetDescription() {
			string description = "";
			
			return description;
		}

		public static string CommandName = "sheetlistworksheets";
	}
}
