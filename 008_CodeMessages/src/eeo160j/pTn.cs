/*
 * Runs passthrough queries. WW parses the query text from this.l.s() as JSON to pick the index,
 * type, document id, request body and endpoint. When a scroll id from a previous page is pending,
 * it posts only a scroll continuation instead. Every request registers /json/hits/hits/ and
 * /json/aggregations as repeat elements and runs through cwb.xa with a pTZ object and this
 * instance as the row handler. DN counts the rows that are not schema rows and writes a
 * 'rowCount|scrollId' resume value while the scroll is below the server total.
 */
using System;

namespace eeo160j {
    internal class pTn : pTQ, XG, SiT {
        /// <summary>
        /// Used to get information about a class.
        /// </summary>
        /// <returns>
        /// String containing XML for info.
        /// </returns>
        public string By() {
            pSB infoDoc = new pSB();
            infoDoc.qG("<rsb:info                     desc='Lists tables available for the dataset in the specified project.'>");
            infoDoc.qG("<input name='*'               desc='Inputs may vary for various operations.' />");
            infoDoc.qG("<output name='id'             desc='Id of the returned entity.' />");
            infoDoc.qG("<output name='*'              desc='Entities may be returned with many values.' />");
            infoDoc.qG("</rsb:info>");
            string result = infoDoc.ToString();
            return result;
        }

        /// <summary>
        /// Gets the rows for the query.
        /// </summary>
        /// <param name="runner">Pass-through for the command.</param>
        public void WW(Sea runner) {
            i(runner);

            // Marks the inputs as passthrough before the request settings are filled in.
            n.Wf("querypassthrough", "true");

            // Same resume format as the SQL path: the count before the '|' restores rowCount, and
            // a nonempty part after it restores scrollId.
            if (!aT.qE(n.LI("rows@next"))) {
                string[] iter = aT.jl(n.LI("rows@next"), "|");
                this.rowCount = aT.Q(iter[0], 0);
                if (iter[1].Length > 0) {
                    this.scrollId = iter[1];
                }
            }

            if (!aT.qE(this.scrollId)) {
                this.isScrolling = true;
                n.Wf("apicommand", "_search/scroll");
                // Only the scroll continuation branch sets pushschema to false.
                n.Wf("pushschema", "false");

                // Add request body to post...
                XB bodyData = new XB();
                bodyData.J("/json/scroll", n.LI("ScrollDuration"), Xl.bcq);
                bodyData.J("/json/scroll_id", this.scrollId, Xl.bcq);
                n.Wf("requestdata", bodyData.ToString());
                this.scrollId = "";
            } else {
                Bn hJson = new Bn();
                hJson.H(true);
                hJson.u("StringProcessingOptions=1");
                hJson.e(this.l.s());
                hJson.A();


                // As in the SQL path, only a ScrollDuration of exactly '0' turns scrolling off; a
                // missing value leaves it on.
                this.isScrolling = !aT.jj(n.LI("ScrollDuration"), "").Equals("0");

                // Each key has two accepted spellings (index or schema, type or table, docid or
                // id), and the value is read with hJson.d() right after a successful g() check.
                if (hJson.g("/json/index") || hJson.g("/json/schema")) {
                    n.Wf("schema", aT.jj(hJson.d(), ""));
                }

                if (hJson.g("/json/type") || hJson.g("/json/table")) {
                    n.Wf("tablename", aT.jj(hJson.d(), ""));
                }

                if (hJson.g("/json/docid") || hJson.g("/json/id")) {
                    n.Wf("docid", aT.jj(hJson.d(), ""));
                }

                // The body is cut to start at the first '{' through pSY.g, but only when that
                // brace is past position 0. Otherwise the call throws, unless the query text with
                // spaces removed contains "requestdata":"" in a lowercase comparison.
                if (hJson.g("/json/requestdata")) {
                    string queryString = aT.jj(hJson.n(), "");
                    int ind = queryString.IndexOf('{');
                    if (ind > 0) {
                        n.Wf("requestdata", pSY.g(queryString, ind));
                    }
                    else if (!aT.g(queryString, " ", "").ToLower().Contains("\"requestdata\":\"\"")) {
                        throw new FF("QueryPassthrough", "The specified RequestData is invalid. It must be properly formatted JSON data.");
                    }
                }

                // apiendpoint overrides the command, with _search as the aT.jj fallback; without
                // the key, _search is used.
                if (hJson.g("/json/apiendpoint")) {
                    n.Wf("apicommand", aT.jj(hJson.d(), "_search"));
                } else {
                    n.Wf("apicommand", "_search");
                }

                if (this.isScrolling) {
                    n.WL("QueryParamName", "scroll");
                    n.WL("QueryParamValue", n.LI("ScrollDuration"));
                }
            }

            // Both repeat elements are added on every path, so hits and aggregation results are
            // each split into rows.
            n.WL("RepeatElement", "/json/hits/hits/");
            n.WL("RepeatElement", "/json/aggregations");

            this.cwb.xa(new pTZ(), n, this);

            // When DN has stored a final scroll id during this request, it is passed to V once the
            // request returns.
            if (this.isScrolling && !aT.qE(this.scrollId)) {
                V(this.scrollId);
            }
        }

        /// <summary>
        /// Process the results.
        /// </summary>
        /// <param name="cd">Current result.</param>
        public void DN(SuZ cd) {
            // The positions of the total, scroll id and schema flag values are looked up on the
            // first row and reused afterwards.
            if (this.searchTotalIndex < 0) {
                searchTotalIndex = cd.qx("internal:searchtotal");
            }
            if (this.scrollIdIndex < 0) {
                scrollIdIndex = cd.qx("internal:scrollid");
            }
            if (this.isSchemaIndex < 0) {
                isSchemaIndex = cd.qx("@isschema");
            }

            // Rows flagged with '@isschema', such as those written by pTF.o, are passed on without
            // being counted.
            if (!aT.A(cd.LI(this.isSchemaIndex), false)) {
                this.rowCount++;
                int tmpTotal = aT.Q(cd.LI(this.searchTotalIndex), -1);

                // Pass a "hint" to Scroll request, so that it can stop scrolling once it gets here...
                if (this.isScrolling) {
                    // While scrolling, each counted row below the total writes
                    // 'rowCount|scrollId'. The row that reaches the total marks the scroll done
                    // and keeps its id for V. Example: a total of 3 gives hints on rows 1 and 2,
                    // and row 3 ends the scroll. Without scrolling no hint is written.
                    if (this.rowCount < tmpTotal) {
                        cd.Wf("rows@next", this.rowCount + "|" + cd.LI(this.scrollIdIndex));
                    }
                    else {
                        this.scrollDone = true;
                        this.scrollId = aT.jj(cd.LI(this.scrollIdIndex), "");
                    }
                }
            }
            // Every row, counted or not, is emitted through cwb.qG().
            this.cwb.qG();
        }

        protected internal int offset = 0;
        protected internal int maxResults = -1;
        protected internal int rowCount = 0;
        protected internal int pageSize = -1;
        protected internal string scrollId = "";
        protected internal bool isScrolling = false;
        protected internal bool scrollDone = false;

        private int searchTotalIndex = -1;
        private int scrollIdIndex = -1;
        private int isSchemaIndex = -1;
    }
}
