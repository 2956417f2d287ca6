/*
 * Sets the value of one cell in a Google worksheet. Execute rejects a blank value, then resolves
 * the worksheet's cells feed URL and appends the cell address. It sends an update with If-Match
 * "*" to that cell URL and reports an XML response as success, with a message naming the row,
 * column and new value. GetDescription declares the inputs and outputs.
 */
using System;
using System.Data.Odbc;

namespace GmailConnector
{
    internal class UpdateCellOperation : GoogleSheetOperationBase, IOperation
    {
        public void Execute(IRequestContext context)
        {
            if (OperationHelper.S())
                OperationHelper.KT(context, null);
            this.w = context;
            string cellsUrl = "";
            string col = context.tE("col"), row = context.tE("row"), value = context.tE("value");
            // The value check comes first, so a blank value fails before any token or URL work.
            // row and col are used as given, with no range check here.
            if (OperationHelper.Bh(value))
                throw ErrorFactory.r("UpdateCellException",
                            "No value specified for row {0} and column {1}",
                            row, col);
            string authToken = c(context, cul);
            string id = context.tE("id"), name = context.tE("name"), sheetName = context.tE("sheetname"), cellsFeed = context.tE("cellsfeed"),
             feedLink = context.tE("feedlink");
            // Precedence is cellsfeed, then id, then sheetname with either name or feedlink, the
            // last needing a server lookup. For id, "/worksheets/" becomes "/cells/" and
            // "/private/full" is appended.
            if (!OperationHelper.Bh(cellsFeed))
                cellsUrl = cellsFeed;
            else if (!OperationHelper.Bh(id))
                cellsUrl = id.Replace("/worksheets/", "/cells/") + "/private/full";
            else if (!OperationHelper.Bh(sheetName) && (!OperationHelper.Bh(name) || !OperationHelper.Bh(feedLink))) {
                cellsUrl = m(context, authToken);
                if (OperationHelper.Bh(cellsUrl))
                    throw ErrorFactory.r("UpdateCellException",
                                "The specified spreadsheet or worksheet cannot be found.");
            }
            else
                throw ErrorFactory.r("UpdateCellException",
                    "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");
            // The cell is addressed as R{row}C{col}, so row 2 and column 3 give ".../R2C3".
            cellsUrl = cellsUrl + "/R" + row + "C" + col;
            string body = W(cellsUrl, col, row, value);
            string response = null;
            try {
                var headers = new JsonObject();
                // If-Match "*" updates the cell whatever its current version, without an etag
                // comparison.
                headers.g("If-Match", "*");
                response = a(DocsConstants.ctc, body, authToken, cellsUrl,
                                  headers, "3.0");
            }
            catch (GoogleApiException ex) {
                // Failures of the request surface to the caller as OperationException.
                if (!OperationHelper.Bh(response))
                    throw new OperationException(response);
                throw new OperationException(ex);
            }

            // Success is judged only by an XML declaration at the start of the response; any other
            // text becomes the error.
            if (response.StartsWith("<?xml")) {
                context.ps("success", "true");
                context.pv("Cell value at row " + row + ", column " + col
                     + " changed to: " + value, null);
            }
            else
                throw new OperationException(response);
        }

        /// <summary>
        /// Combines shared DocsConstants fragments with tags for name, sheetname, id, cellsfeed,
        /// row, col and value.
        /// </summary>
        public string GetDescription() {
            var builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Update a particular cell value in a Google worksheet.'>"
                );
            builder.Dt(DocsConstants.g);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.y);
            builder.Dt("<input name=name       desc='The spreadsheet name.' />");
            builder.Dt(
                "<input name=sheetname  desc='The worksheet name.' default='sheet1' />");
            builder.Dt(
                "<input name=id         desc='The ID for this worksheet. If you know the ID, enter it to avoid extra trips to the server. This can be obtained from the googleSheetListWorksheets operation. If left empty, the spreadsheet and worksheet names are required.'/>"
                );
            builder.Dt(
                "<input name=cellsfeed  desc='The cells feed of the worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the cellsfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>"
                );
            builder.Dt(
                "<input name=row        desc='The row to edit(i.e. &apos;2&apos; to edit a cell in the second row).' required=true />"
                );
            builder.Dt(
                "<input name=col        desc='The column to edit(i.e. &apos;1&apos; to edit a cell in the first column).'. required=true />"
                );
            builder.Dt(
                "<input name=value      desc='The value to set in the cell specified by row and column.' required=true />"
                );
            builder.Dt(DocsConstants.csz);
            builder.Dt("<output name=success   desc='Indicates the success of the operation.' />");
            builder.Dt("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        internal static String UpdateCellOperationName = "sheetupdatecell";
    }
}
