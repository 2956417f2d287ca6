using System;

namespace App.Records {
	internal class UpdateRowCommand  : SheetsCommandBase, ICommandHandler {
		public void Execute(ICommandContext context) {
            string token, row, rowLink, name, sheetName, id, rowUrl, response;

            CommandException error;
            FeedReader reader;
            string body;
            RowData values;
            string[] mapKeys;
            int keyIndex;
            string columnName, columnValue;

            int nodeIndex;
            string nodeName, fieldName;
            RowData headers;

            if (StringUtil.B()) {
                StringUtil.EQ(context, (ICommandHandler)null);
            }

            ((CommandBase)this).f = context;

            token = GetAuthToken(context, I);
            row = context.mg("row");
            rowLink = context.mg("rowlink");
            name = context.mg("name");
            sheetName = StringUtil.mC(context.mg("sheetname"), "sheet1");
            id = context.mg("id");
            rowUrl = "";
            if (StringUtil.SM(rowLink) == false) {
                rowUrl = rowLink;
            } else if (StringUtil.SM(row) == false && (StringUtil.SM(id) == false || (StringUtil.SM(name) == false && StringUtil.SM(sheetName) == false))) {
                rowUrl = i(context, token);
                if (StringUtil.SM(rowUrl) == true) {
                    throw new DocsCommandException("Specified spreadsheet, worksheet or row was not found.");
                }
            } else {
                throw new DocsCommandException("You must specify either rowlink or specify row and either both name, sheetname or id.");
            }

            response = null;

            try {
                response = SendWithVersion(GetMethod, null, token, rowUrl, "3.0");
            } catch(CommandException ex) {
                error = ex;
                if(StringUtil.SM(response) == false) {
                    throw new DocsCommandException(response);
                }
                throw new DocsCommandException(error);
            }

            reader = new FeedReader(context, response);
            body = null;

            if (reader.i().ToLower().Equals("entry") == false) {
                values = new RowData();

                mapKeys = context.vr().mI("map:*");
                if (mapKeys == null) {
                    throw new DocsCommandException("Map parameters must be specified");
                }

                for(keyIndex = 0; keyIndex < mapKeys.Length; keyIndex++) {
                    columnName = context.mg(mapKeys[keyIndex]).ToLower();
                    columnValue = context.mg(mapKeys[keyIndex].Substring(4));
                    values.M(columnName, columnValue);
                }

                body = l(values);
            } else {
                values = new RowData();
                mapKeys = context.vr().mI("map:*");
                if (mapKeys == null) {
                    throw new DocsCommandException("Map parameters must be specified");
                }

                reader.GG("/entry");

                for(keyIndex = 0; keyIndex < mapKeys.Length; keyIndex++) {
                    columnName = context.mg(mapKeys[keyIndex]).ToLower();
                    if(columnName.Equals("_id") == true) {
                        columnName = "id";
                    }
                    columnValue = context.mg(mapKeys[keyIndex].Substring(4));

                    for(nodeIndex = 1; nodeIndex <= reader.o(); nodeIndex++) {
                        nodeName = reader.Y((nodeIndex - 1));

                        if(nodeName.IndexOf(":") == -1) {
                            continue;
                        }

                        fieldName = reader.o(reader.Y((nodeIndex - 1)));
                        if(fieldName.Equals(columnName) == true) {
                            values.M(fieldName, columnValue);
                        } else if(values.ContainsKey((fieldName)) == false) {
                            values.M(fieldName, reader.Go((nodeIndex - 1)));
                        }
                    }
                }

                body = l(values);
            }

            response = "";
            try {
                headers = new RowData();
                if(StringUtil.SM(context.mg("etag")) == true) {
                    headers.M("If-Match", "*");
                }
                else {
                    headers.M("If-Match", context.mg("etag"));
                }

                response = SendWithHeaders(UpdateMethod, body, token, rowUrl, headers);
            }
            catch(CommandException ex) {
                error = ex;
                if(StringUtil.SM(response) == false) {
                    throw new DocsCommandException(response);
                }
                throw new DocsCommandException(error);
            }

            if (response.StartsWith("<?xml") == true) {
                reader = new FeedReader(context, response);
                context.SS("rowlink", reader.X("/entry/link[@rel=" + ((char) 39) + "edit" + ((char) 39) + "]", "href"));
                context.SS("success", "true");
                context.Su("Row updated.", null);
            }
            else {
                throw new DocsCommandException(response);
            }
        }

        public string GetDescription() {
			string description = "";
			
			return description;
		}

		public static string CommandName = "sheetupdaterow";
	}
}
