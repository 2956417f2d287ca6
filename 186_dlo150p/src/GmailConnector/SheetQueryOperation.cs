/*
 * Queries rows of a Google worksheet by one of two routes chosen in Execute. Without a visapilink,
 * QueryListFeed builds a list-feed URL with paging, ordering and sq filter parameters and streams
 * the XML reply. The request hands chunks to OnDataReceived, which feeds them through
 * responseBuffer into eventBuilder; errors raised there are parked in pendingError and rethrown
 * once the request returns. With a visapilink, QueryVisualizationApi sends the query, quotes the
 * reply's bare keys, loads it into jsonDocument and sets gsx: outputs per column for each table
 * row. jsonDocument is shared between QueryVisualizationApi and ReadJsonValue, and the three
 * fields at the end of the class are shared between QueryListFeed and the callback.
 */
using System;
using System.Data.Odbc;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;

namespace GmailConnector
{
    internal class SheetQueryOperation : GoogleSheetOperationBase, IOperation, ICellFeedHandler, IFeedHandler
    {
        /// <summary>
        /// Holds the parsed visualization reply; ReadJsonValue reads from it, so it must be loaded
        /// before any ReadJsonValue call.
        /// </summary>
        private JsonDocument jsonDocument;

        public void Execute(IRequestContext context)
        {
            string query, visApiLink, authToken;
            if (OperationHelper.S())
                OperationHelper.KT(context, null);
            this.w = context;
            query = context.tE("query");
            visApiLink = context.tE("visapilink");
            authToken = c(context, cul);
            // A blank visapilink selects the list feed, where a blank query is allowed and returns
            // all rows. With a visapilink, the query is mandatory.
            if (OperationHelper.Bh(visApiLink))
                QueryListFeed(context, query, authToken);
            else if (!OperationHelper.Bh(query))
                QueryVisualizationApi(context, visApiLink, query, authToken);
            else
                throw ErrorFactory.r("QueryException", "The query string must be specified while visapilink is specified.");
        }

        /// <summary>
        /// Resolves the list feed URL and appends the query parameters. It then maps entry elements
        /// to outputs and runs the request with this object as the data callback.
        /// </summary>
        private void QueryListFeed(IRequestContext context, string query, string authToken)
        {
            // reverse is lowercased here, so "TRUE" from the documented values is sent as "true".
            string spreadsheetName = context.tE("name"), sheetName = context.tE("sheetname"), reverse = context.tE("reverse").ToLower(),
             orderBy = context.tE("orderby"), maxResults = context.tE("maxresults"), start = context.tE("start"), id = context.tE("id"),
              rowId = OperationHelper.a(context.tE("rowid"), ""), listFeed = context.tE("listfeed"), feedLink = context.tE("feedlink");
            string feedUrl = "";
            // Precedence is listfeed, then rowid, then id, then sheetname combined with either
            // name or feedlink, which costs a server lookup. For id, "/worksheets/" becomes
            // "/list/", so ".../worksheets/K/W" turns into ".../list/K/W/private/full".
            if (!OperationHelper.Bh(listFeed))
                feedUrl = listFeed;
            else if (!OperationHelper.Bh(rowId))
                feedUrl = rowId;
            else if (!OperationHelper.Bh(id))
                feedUrl = id.Replace("/worksheets/", "/list/")
                    + "/private/full";
            else if (!OperationHelper.Bh(sheetName) && (!OperationHelper.Bh(spreadsheetName) || !OperationHelper.Bh(feedLink))) {
                feedUrl = q(context, authToken);
                if (OperationHelper.Bh(feedUrl))
                    throw ErrorFactory.r("QueryException",
                                "The specified spreadsheet or worksheet cannot be found.");
            }
            else
                throw ErrorFactory.r("QueryException",
                    "You must specify (a) listfeed, (b) row Id, (c) Id, (d) both the name and sheetname, or (e) sheetname and feedlink.");
            // Parameters are appended only for a multi-row feed; a rowid URL is requested as is.
            // start-index and reverse are always present, while orderby, max-results and sq are
            // added only when given, giving the shape
            // "?start-index=…&reverse=…&orderby=…&max-results=…&sq=…".
            if (OperationHelper.Bh(rowId)) {
                feedUrl = feedUrl + "?start-index=" + OperationHelper.BX(start) + "&reverse=" + OperationHelper.BX(reverse);
                if (!OperationHelper.Bh(orderBy))
                    feedUrl = feedUrl + "&orderby=" + OperationHelper.BX(orderBy);
                if (!OperationHelper.Bh(maxResults))
                    feedUrl = feedUrl + "&max-results=" + OperationHelper.BX(maxResults);
                if (!OperationHelper.Bh(query))
                    feedUrl = feedUrl + "&sq=" + OperationHelper.BX(query);
            }
            this.eventBuilder = new XmlEventBuilder(context);
            this.eventBuilder.SetItemSink(this);
            this.eventBuilder.SetVectorMode(true);
            var paths = new JsonObject();
            // For a rowid request, entry is matched at the document root; for a feed request,
            // entry is matched under /feed. Each entry's etag, link href and id are mapped to the
            // etag, rowlink and rowid outputs.
            var prefix = OperationHelper.Bh(context.tE("rowid")) ? "/feed" : "";
            paths.g(prefix + "/entry@etag", "etag");
            paths.g(prefix + "/entry/link@href", "rowlink");
            paths.g(prefix + "/entry/id'", "rowid");
            this.eventBuilder.StartWithPaths(paths, prefix + "/entry", true);
            this.eventBuilder.SetStreaming(true);
            // A fresh buffer is created on every call. OnDataReceived appends each chunk to it and
            // passes the buffered content to eventBuilder.
            this.responseBuffer = new ResponseBuffer();
            this.D(DocsConstants.P, null, authToken, feedUrl, "3.0", this);
            // An error captured inside OnDataReceived cannot leave the callback, so it is thrown
            // here after the request returns. The element is closed only when no error was
            // captured.
            if (this.pendingError != null)
                throw this.pendingError;
            this.eventBuilder.CloseElement();
        }

        /// <summary>
        /// Adjusts the current row: ggl:id is moved to ggl:rowid, and each xml:repeatelementorder
        /// value starting with "gsx:" appends the text after its first colon to ggl:columnorder.
        /// For example, "gsx:price" appends "price", in the same order as the repeated elements.
        /// </summary>
        public void NormalizeRowAttributes(IRequestContext context)
        {
            AttributeRow row = context.lI();
            if (!OperationHelper.Bh(row.GetAttr("ggl:id"))) {
                row.SetAttr("ggl:rowid",
                           row.GetAttr("ggl:id"));
                row.ClearAttrs("ggl:id");
            }

            for (int index = 0; index < row.GetAttrCount("xml:repeatelementorder"); index++)
                if (row.GetAttr("xml:repeatelementorder", index)
                            .StartsWith("gsx:")) {
                    string element = row.GetAttr("xml:repeatelementorder",
                                           index);
                    row.AppendAttr("ggl:columnorder",
                                  StringHelper.c(
                                      element, element.IndexOf(":") + 1));
                }

            context.tf();
        }

        /// <summary>
        /// Sends the query to the visualization link, rewrites the reply into parseable JSON and
        /// sets outputs for each table row. An empty reply produces no rows and no error.
        /// </summary>
        private void QueryVisualizationApi(IRequestContext context, string visApiLink, string query, string authToken)
        {
            string url = visApiLink + "&tq=" + OperationHelper.BX(query);
            string response = m(DocsConstants.P, null, authToken, url);
            if (!OperationHelper.Bh(response)) {
                response = StringHelper.U(response, 39, response.Length - 2);
                // Key quoting has to happen before parsing, because jsonDocument is loaded from
                // the rewritten text.
                string json = QuoteJsonKeys(response);
                // Any failure inside this block, including the error status raised below, is
                // rewrapped with the response text appended.
                try {
                    this.jsonDocument = new JsonDocument();
                    this.jsonDocument.S(true);
                    this.jsonDocument.j("CacheContent=true");
                    this.jsonDocument.j("ReturnRawString=false");
                    this.jsonDocument.F(json);
                    string status = ReadJsonValue("/json/", "status");
                    // An error status stops processing, reporting the first error's message and
                    // detailed message joined by ": ". Paths are 1-based, so [1] is the first
                    // error.
                    if (StringHelper.V(status, "error")) {
                        string message = ReadJsonValue("/json/errors/[1]/",
                                       "message"),
                                detail =
                                    ReadJsonValue("/json/errors/[1]/",
                                       "detailed_message");
                        throw new OperationException(message + ": " + detail);
                    }

                    this.jsonDocument.K("/json/table/cols/");
                    var columnIds = new DescriptionBuilder();
                    int columnCount = this.jsonDocument.V();
                    string[] labels = new string[columnCount];
                    // Labels lose their spaces so they can serve as gsx: output names, for example
                    // "Unit Price" becomes "UnitPrice". columnIds collects "id:label, " per
                    // column, e.g. "A:Name, B:UnitPrice, ".
                    for (int col = 0; col < columnCount; col++) {
                        labels[col] =
                            ReadJsonValue("/json/table/cols/[" + (col + 1)
                                                    + "]/",
                                               "label")
                                .Replace(" ", "");
                        columnIds.Dt(ReadJsonValue("/json/table/cols/[" + (col + 1)
                                                     + "]/",
                                                "id") + ":"
                              + labels[col] + ", ");
                    }

                    // Taking two characters fewer drops the final ", ". With no columns, 0 is used
                    // instead of -2.
                    string columnIdList = StringHelper.o(columnIds, 0, columnIds.K() > 0 ? columnIds.K() - 2 : 0);
                    this.jsonDocument.K("/json/table/rows/");
                    int rowCount = this.jsonDocument.V();
                    for (int row = 0; row < rowCount; row++) {
                        var content = new DescriptionBuilder();
                        for (int col = 0; col < labels.Length;
                             col++) {
                            // The formatted value f is preferred, with the raw value v as
                            // fallback. For the first row and third column the path is
                            // "/json/table/rows/[1]/c/[3]/f".
                            string value = ReadJsonValue(
                                "/json/table/rows/[" + (row + 1)
                                                      + "]/c/["
                                + (col + 1) + "]/", "f");
                            if (OperationHelper.Bh(value))
                                value = ReadJsonValue(
                                    "/json/table/rows/[" + (row + 1)
                                                          + "]/c/["
                                    + (col + 1) + "]/", "v");
                            // Only non-blank cells go into content, but every column still gets a
                            // gsx: output, possibly empty, so each row carries the same set of
                            // column outputs.
                            if (!OperationHelper.Bh(value))
                                content.Dt(labels[col] + ":" + value + ", ");
                            context.ps("gsx:" + labels[col], value);
                        }

                        context.ps("columnids", columnIdList);
                        context.ps("content",
                              StringHelper.o(content, 0,
                                     content.K() > 0 ? content.K() - 2 : 0));
                        // Called once per row after that row's outputs are set, with a label
                        // numbered from 1.
                        a("Google worksheet query result " + (row + 1), null);
                    }
                }
                catch (System.Exception ex) {
                    throw new OperationException(ex.Message + "\r\n" + response);
                }
            }
        }

        /// <summary>
        /// Looks up name under path. Any exception while resolving or reading is swallowed and ""
        /// is returned, so absent keys and out-of-range indexes all read as blank.
        /// </summary>
        private string ReadJsonValue(string path, string name)
        {
            string value = "";
            try
            {
                this.jsonDocument.K(path + name);
                value = this.jsonDocument.P();
            }
            catch (System.Exception )
            {

            }
            string result = value;
            return result;
        }

        /// <summary>
        /// Rewrites the reply toward strict JSON. Single quotes become double quotes, and an array
        /// opening with an empty slot "[," gets an explicit "" element. Each comma-separated piece
        /// then goes through AppendQuotedKey, and the pieces are rejoined with commas.
        /// </summary>
        private string QuoteJsonKeys(string json)
        {
            var builder = new DescriptionBuilder();
            string[] parts =
                OperationHelper.KX(
                    json.Replace("'", "\"")
                            .Replace("[,", "[\"\","),
                    ",");
            // parts[0] is handled before the loop so that commas are written only between pieces.
            AppendQuotedKey(builder, parts[0]);
            for (int index = 1; index < parts.Length; index++) {
                builder.Dt(",");
                AppendQuotedKey(builder, parts[index]);
            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Quotes a bare key when a colon exists past position 0 and no double quote comes before
        /// it. The span from the first non-bracket character up to the colon is wrapped in quotes,
        /// and the rest after the colon goes through this method again, which covers nesting like
        /// "{a:{b:1". For "{status:\"ok\"" the colon is at 7 and the quote at 8, so index 1 starts
        /// the quoted "status". Pieces with a quote before the colon are written unchanged.
        /// </summary>
        private void AppendQuotedKey(DescriptionBuilder builder, string part)
        {
            if (!OperationHelper.Bh(part)) {
                int colon = part.IndexOf(":"), quote = part.IndexOf("\"");
                if (colon > 0 && (quote < 0 || quote > colon)) {
                    for (int index = 0; index < colon; index++)
                        if (!this.IsBracket(part[index])) {
                            builder.Dt(StringHelper.U(part, 0, index))
                                .Dt("\"")
                                .Dt(StringHelper.U(part, index, colon))
                                .Dt("\"")
                                .Dt(":");
                            this.AppendQuotedKey(builder,
                                    StringHelper.c(part, colon + 1));
                            break;
                        }
                }
                else
                    builder.Dt(part);
            }
        }

        /// <summary>
        /// True only for the four characters { } [ ], which AppendQuotedKey skips so that
        /// structural openers stay outside the quoted key.
        /// </summary>
        private bool IsBracket(char value)
        {
            bool result;
            char character = value;
            switch (character)
            {
                case '{':
                    result = true;
                    break;
                case '}':
                    result = true;
                    break;
                case '[':
                    result = true;
                    break;
                case ']':
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// These IFeedHandler callbacks, from here through OnTaggedValue, have empty bodies, so
        /// this operation ignores those notifications.
        /// </summary>
        public void OnIntegerValue(int code, string value)
        {
        }

        public void OnStringWithIntValue(string name, int code, string value)
        {
        }

        public void OnCodeText(int code, string text)
        {
        }

        public void OnIntegerOnly(int code)
        {
        }

        public void OnStatusText(int code, string text)
        {
        }

        public void OnNameValue(string name, string value)
        {
        }

        public void OnBooleanArray(string name, bool[] values)
        {
        }

        public void OnBinaryData(byte[] data, string name, string type, string info, bool[] flags)
        {
        }

        public void OnMessage(string message)
        {
        }

        public void OnDocumentInfo(string name, string type, string link, string title, string updated, bool flag)
        {
        }

        public void OnCount(int count)
        {
        }

        public void OnTaggedValue(string tag, int code, string value)
        {
        }

        /// <summary>
        /// Only kind 1 is handled: the chunk is appended to responseBuffer and the buffered content
        /// is written to eventBuilder. A GoogleApiException is kept in pendingError for
        /// QueryListFeed to throw; other exceptions are not caught here.
        /// </summary>
        public void OnDataReceived(int kind, long offset, int length, byte[] data)
        {
            if (kind == 1) {
                try {
                    this.responseBuffer.X(data);
                    this.eventBuilder.WriteNode(this.responseBuffer.o());
                }
                catch (GoogleApiException ex) {
                    this.pendingError = ex;
                }
            }
        }

        /// <summary>
        /// Declares the inputs and outputs, mixing shared DocsConstants and
        /// GoogleSheetOperationBase.O fragments with the query-specific tags.
        /// </summary>
        public string GetDescription() {
            var builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Query rows in a Google worksheet.'>");
            builder.Dt(DocsConstants.g);
            builder.Dt(GoogleSheetOperationBase.O);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.u);
            builder.Dt(DocsConstants.y);
            builder.Dt(
                "<input name=listfeed      desc='The listfeed of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. If you know the listfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>");
            builder.Dt(
                "<input  name=name         desc='The spreadsheet name.' />");
            builder.Dt(
                "<input  name=sheetname    desc='The worksheet name.'  default='sheet1' />");
            builder.Dt(
                "<input  name=id           desc='The ID of the worksheet that you are searching. This can be obtained from the googleSheetListWorksheets operation. If you know the feed link, enter it to avoid the extra trips to the server. If left empty, both the spreadsheet and worksheet names or visapilink are required.'/>");
            builder.Dt(
                "<input  name=rowid        desc='The ID of the row in the worksheet that you are searching.'/>");
            builder.Dt(
                "<input  name=visapilink   desc='The Google visualization API link for the worksheet. This can be obtained from the googleSheetListWorksheets operation. If visapilink is specified, you can query sheets by similar SQL language and the query string must be specified.'/>");
            builder.Dt(
                "<input  name=query        desc='The query string that specifies the columns to query, the binary operators and the values. Supported binary operators include; &apos;=&apos;, &apos;&lt;&gt;&apos;, &apos;&lt;&apos;, &apos;&gt;&apos;, &apos;and&apos; and &apos;or&apos;. Leave it empty to get all rows. If visapilink is specified. This must be specified and you can query sheets by similar SQL language. e.g. \"select *\", \"select A, B where A = 100\". You can get columns by specifying column id, e.g. \"A\", \"B\", \"C\", \"D\"... or \"*\". More language detail you can obtain from \"http://code.google.com/apis/chart/interactive/docs/querylanguage.html\".' />");
            builder.Dt(
                "<input  name=start        desc='The index of the first result to return.' default='1' />");
            builder.Dt(
                "<input  name=reverse      desc='Enter &apos;TRUE&apos; if you want results sorted in descending order by row number. Otherwise, they will be returned in ascending order.' default='FALSE' values='FALSE,TRUE' />");
            builder.Dt(
                "<input  name=orderby      desc='Enter column name if you want results ordered by that column. By default, results are returned in the same order as they appear in the worksheet.' />");
            builder.Dt(DocsConstants.csz);
            builder.Dt(
                "<output name=content      desc='The contents of the row (expect the first column).'/>");
            builder.Dt(
                "<output name=rowlink      desc='The link for the particular row. This can be used for updating/deleting the row.'/>");
            builder.Dt(
                "<output name=title        desc='The contents of the first column of the row.'/>");
            builder.Dt(
                "<output name=updated      desc='Date and time the row was last updated.'/>");
            builder.Dt(
                "<output name=columnids    desc='Each column id and column label [id:label]. This only be output when the visapilink is specified.'/>");
            builder.Dt(
                "<output name=columnOrder# desc='List of columns in order that the appear in the spreadsheet.' />");
            builder.Dt(
                "<output name=gsx:*        desc='Other output determined by the column headers in the worksheet.'/>");
            builder.Dt("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        /// <summary>
        /// responseBuffer and eventBuilder are created by each QueryListFeed call and then used by
        /// OnDataReceived, so the callback depends on QueryListFeed setting them first.
        /// </summary>
        private ResponseBuffer responseBuffer = null;
        private XmlEventBuilder eventBuilder = null;
        /// <summary>
        /// Set only by OnDataReceived and checked by QueryListFeed after the request returns.
        /// </summary>
        private GoogleApiException pendingError = null;

        public static String OperationName = "sheetquery";
    }
}
