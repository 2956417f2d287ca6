/*
 * Updates many cells of a Google worksheet in one batch request. Execute pairs the indexed col,
 * row and value inputs into a JSON array of cells while tracking the highest row. It resolves the
 * cells feed URL with the same precedence as the single-cell update. When that highest row exceeds
 * the value held in P, it first sends a resize request, then posts the batch to the feed's /batch
 * URL. Each entry of the XML reply sets outputs for its id, timestamps, batch status fields and
 * cell coordinates.
 */
using System;
using System.Data.Odbc;

namespace GmailConnector
{
    internal class UpdateMultiCellsOperation : GoogleSheetOperationBase, IOperation
    {
        public void Execute(IRequestContext context)
        {
            if (OperationHelper.S())
                OperationHelper.KT(context, null);
            this.w = context;
            // col and row are indexed inputs. Both counts must be non-zero and equal, because cell
            // i pairs col i with row i and value i.
            int colCount = context.tx("col"), rowCount = context.tx("row");
            if (colCount == 0 || rowCount == 0)
                throw new OperationException("The 'col' and 'row' must be specified.");
            if (colCount != rowCount)
                throw new OperationException("The 'col' count doesn't equal to 'row' count.");
            var cells = new JsonArray();
            // maxRow ends as the largest row among the cells; for example, rows 2, 7 and 4 give 7.
            // It is compared with P below to decide whether a resize is sent.
            int maxRow = 0;
            for (int index = 0; index < colCount; index++) {
                var cell = new JsonObject();
                cell.g("col", context.pB("col", index));
                cell.g("row", context.pB("row", index));
                cell.g("value", OperationHelper.a(context.pB("value", index), ""));
                cells.Add(cell);
                if (maxRow < OperationHelper.i(context.pB("row", index), 0))
                    maxRow = OperationHelper.i(context.pB("row", index), 0);
            }

            string authToken = c(context, cul), cellsUrl = "", id = context.tE("id"),
             name = context.tE("name"), sheetName = context.tE("sheetname"), cellsFeed = context.tE("cellsfeed"), feedLink = context.tE("feedlink");
            // Precedence is cellsfeed, then id rewritten from /worksheets/ to /cells/ plus
            // /private/full, then sheetname with name or feedlink through a lookup.
            if (!OperationHelper.Bh(cellsFeed))
                cellsUrl = cellsFeed;
            else if (!OperationHelper.Bh(id))
                cellsUrl = id.Replace("/worksheets/", "/cells/") + "/private/full";
            else if (!OperationHelper.Bh(sheetName) && (!OperationHelper.Bh(name) || !OperationHelper.Bh(feedLink))) {
                cellsUrl = m(context, authToken);
                if (OperationHelper.Bh(cellsUrl))
                    throw new OperationException(
                        "Specified spreadsheet or worksheet was not found. Please check the spreadsheet name and worksheet name, then try this again.");
            }
            else
                throw ErrorFactory.r("UpdateMultiCellsException",
                    "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");

            // This step runs only when P, s and cum are all set and maxRow exceeds the number read
            // from P. For example, P "100" with a highest row of 120 triggers it, while 90 does
            // not. The body is built from the sheet name, maxRow and s, and is sent to cum with
            // If-Match "*".
            if (this.P != null && this.s != null && this.cum != null && maxRow > OperationHelper.i(this.P, 0))
                try {
                    string resizeBody = this.L(sheetName,
                                         OperationHelper.Bj(
                                             maxRow),
                                         this.s);
                    var headers = new JsonObject();
                    headers.g("If-Match", "*");
                    string resizeResponse = a(
                        DocsConstants.ctc,
                        resizeBody,
                        authToken,
                        this.cum, headers, "3.0");
                }
                catch (System.Exception ) {
                    // Any failure of this step, whatever its cause, becomes one
                    // GoogleApiException, so the batch is never posted after a failed resize.
                    throw new GoogleApiException("SheetUpdateMultiCells",
                                              "Unable to resize the worksheet to insert new rows."
                        );
                }

            // The batch body is built with the cells URL before "/batch" is appended; only the
            // request target gets that suffix.
            string batchBody = d(cellsUrl, cells);
            cellsUrl = cellsUrl + "/batch";
            string response = "";
            try {
                var headers = new JsonObject();
                headers.g("If-Match", "*");
                response = s(
                    DocsConstants.ctb,
                    batchBody, authToken, cellsUrl, headers);
            }
            catch (GoogleApiException ex) {
                // Failures of the batch request surface to the caller as OperationException.
                if (!OperationHelper.Bh(response))
                    throw new OperationException(response);
                throw new OperationException(ex);
            }

            // Only a reply starting with an XML declaration is parsed; any other text is thrown as
            // the error.
            if (response.StartsWith("<?xml")) {
                var reader = new XPathRowReader(context, response);
                int entry = 0;
                // Nodes are scanned in order, and entry counts only those named entry, giving the
                // 1-based n used in "/feed/entry[n]". The third entry reads, for example,
                // "/feed/entry[3]/batch:id".
                for (int index = 0; index < reader.GetNodeCount(); index++) {
                    if (reader.GetNamespaceAt(index).ToLower()
                            .Equals("entry")) {
                        entry = entry + 1;
                        context.ps("id",
                              reader.ReadValue("/feed/entry[" + entry
                                         + "]/id", null));
                        context.ps("updated",
                              reader.ReadValue("/feed/entry["
                                         + entry + "]/updated", null));
                        context.ps("title",
                              reader.ReadValue("/feed/entry["
                                         + entry + "]/title", null));
                        context.ps("content",
                              reader.ReadValue("/feed/entry["
                                         + entry
                                         + "]/content", null));
                        context.ps("batchid",
                              reader.ReadValue("/feed/entry[" + entry
                                         + "]/batch:id", null));
                        // For the batch:status, batch:operation and batch:interrupted elements,
                        // the second argument names "reason" or "type", while id, updated, title
                        // and content pass null.
                        context.ps("batchreason",
                               reader.ReadValue("/feed/entry[" + entry
                                          + "]/batch:status",
                                         "reason"));
                        context.ps("batchtype",
                               reader.ReadValue("/feed/entry[" + entry
                                          + "]/batch:operation",
                                         "type"));
                        context.ps("batchinterrupted",
                               reader.ReadValue("/feed/entry["
                                          + entry
                                          + "]/batch:interrupted",
                                         "reason"));
                        // row and col are read from the entry's gs:cell element, so each result
                        // carries the coordinates the server reports for it.
                        context.ps("row",
                              reader.ReadValueWithDefault("/feed/entry[" + entry
                                         + "]/gs:cell", "row", null));
                        context.ps("col",
                              reader.ReadValueWithDefault("/feed/entry[" + entry
                                         + "]/gs:cell", "col", null));
                        // The message passed here names the entry's batch id.
                        context.pv("Update " + reader.ReadValue("/feed/entry[" + entry
                                                   + "]/batch:id", null),
                              null);
                    }
                    // The reader path is set back to "//" after every node, whatever the lookups
                    // above left behind.
                    reader.SetXPath("//");
                }
            }
            else
                throw new OperationException(response);
        }

        /// <summary>
        /// Declares the indexed row#, col# and value# inputs and the per-entry batch outputs beside
        /// the shared DocsConstants fragments.
        /// </summary>
        public string GetDescription()
        {
            var builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Update a multiple cells value in a Google worksheet.'>"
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
                "<input name=row#       desc='The row to edit(i.e. &apos;2&apos; to edit a cell in the second row).' required=true />"
                );
            builder.Dt(
                "<input name=col#       desc='The column to edit(i.e. &apos;1&apos; to edit a cell in the first column).'. required=true />"
                );
            builder.Dt(
                "<input name=value#     desc='The value to set in the cell specified by row and column.' required=true />"
                );
            builder.Dt(DocsConstants.csz);
            builder.Dt("<output name=id                desc='The id of updated cell.' />");
            builder.Dt("<output name=updated           desc='The updated time.' />");
            builder.Dt("<output name=title             desc='The title of the operation.' />");
            builder.Dt("<output name=content           desc='The content of the operation.' />");
            builder.Dt("<output name=batchid           desc='The batch id of the operation.' />");
            builder.Dt("<output name=batchreason       desc='The batch reason of the operation.' />");
            builder.Dt("<output name=batchtype         desc='The batch type of the operation.' />");
            builder.Dt("<output name=batchinterrupted  desc='The batch interrupted message of the operation.' />");
            builder.Dt("<output name=row               desc='The row of the updated batch.' />");
            builder.Dt("<output name=col               desc='The column of the updated batch.' />");
            builder.Dt("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        internal static String UpdateMultiCellsOperationName = "sheetupdatemulticells";
    }
}
