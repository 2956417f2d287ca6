using System;

namespace App.Records {
	internal class UpdateCellCommand  : SheetsCommandBase, ICommandHandler {
		public void Execute(ICommandContext context) {
            string cellUrl, col, row, value, token, id, name, sheetName, cellsFeed, feedLink, body, response;

            RowData headers;

            if (StringUtil.B()) {
                StringUtil.EQ(context, (ICommandHandler)null);
            }

            ((CommandBase)this).f = context;

            cellUrl = "";
            col = context.mg("col");
            row = context.mg("row");
            value = context.mg("value");
            if (StringUtil.SM(col) == true || StringUtil.SM(row) == true) {
                throw new DocsCommandException("Col and Row parameters must be specified");
            }

            if (StringUtil.SM(value) == true) {
                throw DocsErrorFactory.l("UpdateCellException", "No value specified for row {0} and column {1}", row, col);
            }

            token = GetAuthToken(context, I);
            id = context.mg("id");
            name = context.mg("name");
            sheetName = StringUtil.mC(context.mg("sheetname"), "sheet1");
            cellsFeed = context.mg("cellsfeed");
            feedLink = context.mg("feedlink");

            if (StringUtil.SM(cellsFeed) == false) {
                cellUrl = cellsFeed;
            } else if (StringUtil.SM(id) == false) {
                cellUrl = id.Replace("/worksheets/", "/cells/") + "/private/full";
            } else if (StringUtil.SM(sheetName) == false && (StringUtil.SM(name) == false || StringUtil.SM(feedLink) == false)) {
                cellUrl = Y(context, token);
                if (StringUtil.SM(cellUrl) == true) {
                    throw DocsErrorFactory.l("UpdateCellException", "The specified spreadsheet or worksheet cannot be found.");
                }
            } else {
                throw DocsErrorFactory.l("UpdateCellException", "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");
            }

            cellUrl += "/R" + row + "C" + col;

            body = i(cellUrl, col, row, value);

            response = null;

            try {
                headers = new RowData();
                headers.M("If-Match", "*");

                response = SendWithHeadersVersion(UpdateMethod, body, token, cellUrl, headers, "3.0");
            }
            catch(CommandException ex) {
                if(StringUtil.SM(response) == false) {
                    throw new DocsCommandException(response);
                }
                throw new DocsCommandException(ex);
            }

            if (response.StartsWith("<?xml") == true) {
                context.SS("success", "true");
                context.Su((((("Cell value at row " + row) + ", column ") + col) + " changed to: ") + value, null);
            }
            else {
                throw new DocsCommandException(response);
            }
        }



		public string GetDescription() {
			string description = "";
			
			return description;
		}

		internal static string CommandName = "sheetupdatecell";
	}
}
