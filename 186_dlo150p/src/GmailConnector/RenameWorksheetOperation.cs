/*
 * Renames a worksheet in a Google spreadsheet. Execute resolves a spreadsheet feed URL from
 * feedlink, id or name. It then lists that spreadsheet's worksheets through
 * ListWorksheetsOperation and picks the one whose sheet name matches oldName. Finally it sends an
 * update to that sheet's edit link, carrying the new name together with the sheet's current row
 * and column counts. GetDescription declares the inputs and outputs that Execute uses.
 */
using System;
using System.Data.Odbc;

namespace GmailConnector
{
    internal class RenameWorksheetOperation : GoogleSheetOperationBase, IOperation
    {
        /// <summary>
        /// Joins the shared DocsConstants fragments with this operation's own input and output tags
        /// into one rsb:info block.
        /// </summary>
        public string GetDescription() {
            var builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Rename an exisitng Google worksheet.'>");
            builder.Dt(DocsConstants.g);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.y);
            builder.Dt("<input  name=name     desc='The spreadsheet name. If left blank the feedlink or id is required.' />"
                );
            builder.Dt(
                "<input  name=feedlink desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />"
                );
            builder.Dt("<input  name=id       desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>"
                );
            builder.Dt("<input  name=oldName  desc='The old name of the worksheet.' required=true/>");
            builder.Dt(
                "<input  name=newName  desc='The new name for the worksheet.' required=true/>");
            builder.Dt(DocsConstants.csz);
            builder.Dt("<output name=success    desc='Whether the operation was successful or not.' />"
                );
            builder.Dt("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        public void Execute(IRequestContext context)
        {
            if (OperationHelper.S())
                OperationHelper.KT(context, null);
            this.w = context;
            string authToken = c(context, cul), feedUrl = "";
            string feedLink = context.tE("feedlink"), id = context.tE("id"), name = context.tE("name");
            // Precedence is feedlink, then id, then name, and only the name branch needs an extra
            // lookup that can fail with not found. For id, the offset passed is one past its last
            // '/', so "a/b/xyz" gives 4 and an id with no '/' gives 0.
            if (!OperationHelper.Bh(feedLink))
                feedUrl = feedLink;
            else if (!OperationHelper.Bh(id))
                feedUrl = cuk + "worksheets/"
                    + StringHelper.c(id, id.LastIndexOf("/") + 1) + "/private/full";
            else if (!OperationHelper.Bh(name)) {
                feedUrl = S(context, authToken);
                if (OperationHelper.Bh(feedUrl))
                    throw ErrorFactory.r("RenameWorksheetException",
                                "The specified spreadsheet or worksheet cannot be found.");
            }
            else
                throw ErrorFactory.r("RenameWorksheetException",
                    "The feed link, Id, or name must be specified.");
            // The listing runs with a copy of every attribute of this request, with feedlink
            // overwritten by the resolved URL. This way it targets the same spreadsheet whichever
            // of the three forms the caller used.
            AttributeRow parameters = context.tR();
            foreach (var attrName in context.lA().ListAttrs())
                parameters.SetAttr(attrName, context.tE(attrName));
            parameters.SetAttr("feedlink", feedUrl);
            string editLink = "", rowCount = "", colCount = "", oldName = context.tE("oldName");
            AttributeRow[] sheets = ((SpreadsheetFeed) context).pn(new ListWorksheetsOperation(), parameters);
            // Matching is an exact, case-sensitive comparison and stops at the first worksheet
            // with that name, so later sheets with the same name are never touched.
            foreach (var sheet in sheets)
                if (sheet.GetAttr("ggl:sheetname").Equals(oldName)) {
                    editLink = sheet.GetAttr("ggl:editlink");
                    rowCount = sheet.GetAttr("ggl:rowcount");
                    colCount = sheet.GetAttr("ggl:colcount");
                    break;
                }

            // editLink keeps its initial empty value when no sheet matched, which is the case
            // reported here.
            if (OperationHelper.Bh(editLink))
                throw ErrorFactory.r("RenameWorksheetException",
                            "Sheet cannot be renamed: No sheet with name {0} can be found.",
                            oldName);
            parameters.SetAttr("sheetname", oldName);
            string newName = context.tE("newName");
            string body = this.L(newName, rowCount, colCount);
            var headers = new JsonObject();
            // If-Match "*" lets the update apply to whatever version the server currently holds,
            // without an etag check.
            headers.g("If-Match", "*");
            string response = a(DocsConstants.ctc, body, authToken, editLink,
                                   headers, "3.0");
            // Only a response that begins with an XML declaration counts as success; any other
            // text is raised as the error message.
            if (response.StartsWith("<?xml")) {
                var reader = new XPathRowReader(context, response);
                context.ps("success", "true");
                context.pv("Worksheet renamed.", null);
            }
            else
                throw new OperationException(response);
        }

        public static String RenameOperationName = "sheetrenameworksheet";
    }
}
