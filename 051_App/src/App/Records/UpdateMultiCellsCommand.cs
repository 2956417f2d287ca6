using System;

namespace App.Records {
	internal class UpdateMultiCellsCommand  : SheetsCommandBase, ICommandHandler {
		public void Execute(ICommandContext context) {
            int colCount, rowCount, valueCount;

            ObjectList cells;
            int maxRow;

            RowData cell;

            string token, cellsUrl, id, name, sheetName, cellsFeed, feedLink, body;
            RowData headers;
            string resizeResponse, batchBody, response;
            FeedReader reader;

            int entryIndex;

            string title, reason;
            if (StringUtil.B()) {
                StringUtil.EQ(context, (ICommandHandler)null);
            }

            ((CommandBase)this).f = context;

            colCount = context.mQ("col");
            rowCount = context.mQ("row");
            valueCount = context.mQ("value");
            if ((((colCount == 0) || (rowCount == 0)) || (valueCount == 0))) {
                throw new DocsCommandException("The \'col\', \'row\' and \'value\' must be specified.");
            }

            if ((colCount != rowCount)) {
                throw new DocsCommandException("The \'col\' count doesn\'t equal to \'row\' count.");
            }

            cells = new ObjectList();
            for (int index = 0; (index < colCount); index = (index + 1)) {
                cell = new RowData();
                cell.M("col", context.SH("col", index));
                cell.M("row", context.SH("row", index));
                cell.M("value", StringUtil.mC(context.SH("value", index), ""));
                cells.Add(cell);
            }

            maxRow = 0;
            for (int index = 0; (index < colCount); index = (index + 1)) {
                if ((maxRow < StringUtil.mF(context.SH("row", index), 0))) {
                    maxRow = StringUtil.mF(context.SH("row", index), 0);
                }
            }

            token = GetAuthToken(context, I);
            cellsUrl = "";
            id = context.mg("id");
            name = context.mg("name");
            sheetName = StringUtil.mC(context.mg("sheetname"), "sheet1");
            cellsFeed = context.mg("cellsfeed");
            feedLink = context.mg("feedlink");
            if ((StringUtil.SM(cellsFeed) == false)) {
                cellsUrl = cellsFeed;
            }
            else if ((StringUtil.SM(id) == false)) {
                cellsUrl = (id.Replace("/worksheets/", "/cells/") + "/private/full");
            }
            else if (((StringUtil.SM(sheetName) == false) && (((StringUtil.SM(name) == false) || (StringUtil.SM(feedLink) == false))))) {
                cellsUrl = Y(context, token);
                if ((StringUtil.SM(cellsUrl) == true)) {
                	throw new DocsCommandException("Specified spreadsheet or worksheet was not found. Please check the spreadsheet name and worksheet name, then try this again.");
                }
            }
            else {
                throw DocsErrorFactory.l("UpdateMultiCellsException", "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");
            }

            if ((((r != null) 
                          && ((m != null)
                              && ((a != null)
                                  && (maxRow > StringUtil.mF(r, 0)))))))
            {
                try {
                    body = Y(sheetName, StringUtil.SC(maxRow), this.m);
                    headers = new RowData();
                    headers.M("If-Match", "*");
                    resizeResponse = SendWithHeadersVersion(UpdateMethod, body, token, a, headers, "3.0");
                }
                catch(Exception) {
                    throw new CommandException("SheetUpdateMultiCells", "Unable to resize the worksheet to insert new rows.");
                }
            }

            batchBody = N(cellsUrl, cells);
            cellsUrl = (cellsUrl + "/batch");

            response = "";
            try {
                headers = new RowData();
                headers.M("If-Match", "*");
                response = SendWithHeaders(InsertMethod, batchBody, token, cellsUrl, headers);
            }
            catch(CommandException ex) {
                if(StringUtil.SM(response) == false) {
                    throw new DocsCommandException(response);
                }
                throw new DocsCommandException(ex);
            }

            if ((response.StartsWith("<?xml") == true)) {
                reader = new FeedReader(context, response);
                entryIndex = 0;
                for (int index = 0; (index < reader.o()); index = (index + 1)) {
                    if (reader.Y(index).ToLower().Equals("entry")) {
                        entryIndex++;

                        context.SS("id", reader.X(("/feed/entry[" + (entryIndex + "]/id")), null));
                        context.SS("updated", reader.X(("/feed/entry[" + (entryIndex + "]/updated")), null));

                        title = reader.X(("/feed/entry[" + (entryIndex + "]/title")), null);
                        context.SS("title", title);

                        context.SS("content", reader.X(("/feed/entry[" + (entryIndex + "]/content")), null));

                        context.SS("batchid", reader.X(("/feed/entry[" + (entryIndex + "]/batch:id")), null));

                        reason = reader.X(("/feed/entry[" + (entryIndex + "]/batch:status")), "reason");
                        context.SS("batchreason", reason);

                        context.SS("batchtype", reader.X(("/feed/entry[" + (entryIndex + "]/batch:operation")), "type"));

                        context.SS("batchinterrupted", reader.X(("/feed/entry[" + (entryIndex + "]/batch:interrupted")), "reason"));

                        context.SS("row", reader.T(("/feed/entry[" + (entryIndex + "]/gs:cell")), "row", null));

                        context.SS("col", reader.T(("/feed/entry[" + (entryIndex + "]/gs:cell")), "col", null));

                        context.Su(("Update " + reader.X(("/feed/entry[" + (entryIndex + "]/batch:id")), null)), null);

                        if (TextHelper.d(title, "error")) {
                            throw new CommandException("googlesheetsupdate", ("Unable to update one of the cells in the row. Error: " + reason));
                        }
                    }

                    reader.GG("//");
                }
            }
            else {
                throw new DocsCommandException(response);
            }
        }

        public string GetDescription() 
		{
			string description = "";
			
			return description;
		}

		internal static string CommandName = "sheetupdatemulticells";
	}
}
