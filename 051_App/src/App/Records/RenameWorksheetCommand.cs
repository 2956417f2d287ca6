using System;

namespace App.Records {
	internal class RenameWorksheetCommand : SheetsCommandBase, ICommandHandler {
		public string GetDescription() {
			string description = "";
			
			return description;
		}

		public void Execute(ICommandContext context) {
            string token, worksheetsUrl, feedLink, id, name;

            HttpRequest listParams;
            string key, editLink, rowCount, colCount, oldName;
            HttpRequest[] worksheets;
            string newName, body;
            RowData headers;
            string response;
            FeedReader reader;

            if (StringUtil.B()) {
                StringUtil.EQ(context, (ICommandHandler)null);
            }

            ((CommandBase)this).f = context;

            token = GetAuthToken(context, I);
            worksheetsUrl = "";
            feedLink = context.mg("feedlink");
            id = context.mg("id");
            name = context.mg("name");
            if (StringUtil.SM(feedLink) == false) {
                worksheetsUrl = feedLink;
            } else if (StringUtil.SM(id) == false) {
                worksheetsUrl = v + "worksheets/" + TextHelper.K(id, (id.LastIndexOf("/") + 1)) + "/private/full";
            } else if (StringUtil.SM(name) == false) {
                worksheetsUrl = R(context, token);
                if (StringUtil.SM(worksheetsUrl) == true) {
                    throw DocsErrorFactory.l("RenameWorksheetException", "The specified spreadsheet or worksheet cannot be found.");
                }
            } else {
                throw DocsErrorFactory.l("RenameWorksheetException", "The feed link, Id, or name must be specified.");
            }

            listParams = context.vg();
            string[] keys = context.vr().vk();
            for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++) {
                key = keys[keyIndex];
                listParams.uQ(key, context.mg(key));
            }
            listParams.uQ("feedlink", worksheetsUrl);

            editLink = "";
            rowCount = "";
            colCount = "";

            oldName = context.mg("oldName");
            if (StringUtil.SM(oldName) == true) {
                throw new DocsCommandException("OldName parameter must be specified");
            }

            worksheets = ((IWorksheetRunner)context).Sk(new ListWorksheetsCommand(), listParams);

            foreach (HttpRequest worksheet in worksheets) {
                if (worksheet.mx("ggl:sheetname").Equals(oldName) == true) {
                    editLink = worksheet.mx("ggl:editlink");
                    rowCount = worksheet.mx("ggl:rowcount");
                    colCount = worksheet.mx("ggl:colcount");

                    break;
                }
            }

            if (StringUtil.SM(editLink) == true) {
                throw DocsErrorFactory.l("RenameWorksheetException", "Sheet cannot be renamed: No sheet with name {0} can be found.", oldName);
            }

            listParams.uQ("sheetname", oldName);

            newName = context.mg("newName");
            if (StringUtil.SM(newName) == true) {
                throw new DocsCommandException("NewName parameter must be specified");
            }

            body = Y(newName, rowCount, colCount);

            headers = new RowData();
            headers.M("If-Match", "*");

            response = SendWithHeadersVersion(UpdateMethod, body, token, editLink, headers, "3.0");
            if (response.StartsWith("<?xml") == true) {
                reader = new FeedReader(context, response);
                context.SS("success", "true");
                context.Su("Worksheet renamed.", null);
            }
            else {
                throw new DocsCommandException(response);
            }
        }

        public static string CommandName = "sheetrenameworksheet";
	}
}
