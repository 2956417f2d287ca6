/*
 * Runs SQL SELECT queries. WW turns the parsed statement in this.l into a JSON request body with
 * source filter, paging, aggregations, filter or query, sort and min_score. When a scroll id is
 * pending, it builds only a scroll continuation instead. It then runs the request through cwb.xa
 * with a pTZ object and this instance as the row handler. DN handles each result row: it counts
 * the row, applies the row limit and the client-side skip, and writes a 'rows@next' value of the
 * form 'rowIndex|scrollId' so a later call can resume. The counters and scroll fields carry state
 * between WW and DN.
 */
using System;
using System.Web;
using System.IO.Compression;

namespace eeo160j {
    internal class pTV : pTQ, XG, SiT {
        private Za columns;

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
            // Unless aT.A of the connection's empty-name value is true, control passes to a new
            // pTn through runner.LS and nothing else runs here.
            if (!aT.A(((km)runner.LL("connection")).hU(""), false)) {
                runner.LS(new pTn());
                return;
            }

            i(runner);

            // Without a parsed statement in this.l the method throws before any request is built.
            if (this.l.A() == null) {
                throw new FF("ElasticsearchSysData", "Invalid query.  If the query is a Passthrough Query, set the QueryPassthrough connection property to True.");
            }

            SOS parsedSource = this.l.A();
            SQG tbl = parsedSource.yp();
            // The table is resolved from the statement's three name parts. Its column list becomes
            // this.columns, which then drives the _source filter, the filter string and the
            // response paths written by qc.
            ScV tmpT = um.N(this.cwb, tbl.r(), tbl.u(), tbl.d(), false);
            this.columns = new Za(um.n(base.A, tmpT.w(), tmpT.n(), tmpT.P()));

            // A 'rows@next' value from a previous page is split on '|'. The first part restores
            // rowIndex, and a nonempty second part restores scrollId. Example: '500|abc' gives
            // rowIndex 500 and scrollId 'abc', while '500|' leaves scrollId empty.
            if (!aT.qE(this.n.LI("rows@next"))) {
                string[] iter = aT.jl(this.n.LI("rows@next"), "|");
                this.rowIndex = aT.Q(iter[0], 0);
                if (iter[1].Length > 0) {
                    this.scrollId = iter[1];
                }
            }

            if (this.l.H() == SQn.Xx) {
                XB bodyData = new XB();

                // A pending scroll id makes this call a scroll continuation. Only the scroll
                // duration and id are posted, and all query building is skipped. The id is then
                // cleared so that DN can store the next one.
                if (!aT.qE(this.scrollId)) {
                    this.isScrolling = true;
                    this.n.Wf("apicommand", "_search/scroll");

                    // Add request body to post...
                    bodyData.J("/json/scroll", this.n.LI("ScrollDuration"), Xl.bcq);
                    bodyData.J("/json/scroll_id", this.scrollId, Xl.bcq);
                    this.scrollId = "";
                } else {
                    // Execute regular query requests..
                    string queryType = "_search";

                    this.n.Wf("schema", tmpT.n());
                    this.n.Wf("tablename", tmpT.P());


                    // Scrolling is on unless ScrollDuration is exactly '0'; a missing
                    // ScrollDuration becomes an empty string and so also turns scrolling on.
                    this.isScrolling = !aT.jj(this.n.LI("ScrollDuration"), "").Equals("0");
                    if (!this.isScrolling) {
                        // Without scrolling, results are capped by MaxResults, with 10000 passed
                        // to aT.Q as the fallback.
                        this.maxResults = aT.Q(this.n.LI("MaxResults"), 10000);
                    }

                    // skipRows is replaced here by the statement's V().A() value, which is later
                    // either sent as 'from' or applied in DN.
                    this.skipRows = this.l.V().A();

                    // Put relevant column(s) in _source filter.
                    this.H.l(this.l.V(), this.columns);

                    // When V().C() is above zero, it becomes maxResults whenever scrolling is on
                    // or it is below the current cap. Example: C() 50 with MaxResults 10000 gives
                    // maxResults 50. When H.P() holds, the page size is the PageSize input bounded
                    // by the rows still wanted, so rowIndex 20 and PageSize 100 give a size of
                    // min(100, 30) = 30.
                    if (this.l.V().C() > 0) {
                        if (this.isScrolling || this.l.V().C() < this.maxResults) {
                            this.maxResults = this.l.V().C();
                        }

                        if (this.H.P() && (this.maxResults - this.rowIndex) > 0) {
                            pageSize = aT.Q(this.n.LI("PageSize"), 0);
                            pageSize = pageSize < (this.maxResults - this.rowIndex) ? pageSize : (this.maxResults - this.rowIndex);
                        }
                    }
                    else {
                        // Prevent querying all columns for aggregations (but still want number of records).
                        if (aT.qE(this.H.w())) {
                            // With an empty H.w(), maxResults and pageSize become 0, so size 0 is
                            // sent and no documents are requested.
                            this.maxResults = 0;
                            pageSize = 0;
                        }
                        else if (this.H.P() && !aT.qE(this.n.LI("PageSize"))) {
                            pageSize = aT.Q(this.n.LI("PageSize"), 0);
                        }
                    }
                    // The offset is sent as 'from' only when H.n() is true and skipRows is
                    // positive. Otherwise 'from' is 0 and DN drops the first skipRows rows itself.
                    bodyData.J("/json/from", this.H.n() && this.skipRows > 0 ? aT.qj(this.skipRows) : aT.qj(0), Xl.b);
                    bodyData.J("/json/size", aT.qj(pageSize), Xl.b);

                    if (this.isScrolling) {
                        this.n.WL("QueryParamName", "scroll");
                        this.n.WL("QueryParamValue", this.n.LI("ScrollDuration"));
                    }

                    if (!aT.qE(this.H.w()) && !this.H.w().Equals("*")) {
                        bodyData.A("/json/_source", this.H.w());
                    }


                    // Each aggregation is added under /json/aggs/ keyed by its attribute name, and
                    // WU registers its response paths on this.n.
                    foreach (pTH item in this.H.A()) {
                        bodyData.A("/json/aggs/" + item.x, this.qa(item));
                        this.WU(this.n, item);
                    }

                    // When H.F() is set the request goes to _count instead of _search, and qc maps
                    // the count response to H.F().e().
                    if (this.H.F() != null) {
                        queryType = "_count";
                    }

                    string filterString = this.H.J(this.l.V(), this.cwc, this.columns);

                    if (!aT.qE(filterString)) {
                        // H.i() chooses whether the filter goes under 'query' or 'filter'. In the
                        // 'query' form, a sort also sets track_scores so that scores are kept
                        // alongside the sorted results.
                        if (this.H.i()) {
                            bodyData.A("/json/query", filterString);
                        }
                        else {
                            bodyData.A("/json/filter", filterString);
                        }
                    }

                    if (!aT.qE(this.H.u())) {
                        bodyData.J("/json/min_score", this.H.u(), Xl.b);
                    }

                    if (!aT.qE(this.H.b())) {
                        bodyData.A("/json/sort", this.H.b());
                        if (this.H.i()) {
                            bodyData.J("/json/track_scores", "true", Xl.R);
                        }
                    }

                    this.n.Wf("apicommand", queryType);
                }

                // New body...
                this.n.Wf("requestdata", bodyData.ToString());

                // Response path mappings for every column are added to this.n just before the
                // request is handed to cwb.xa.
                this.qc(this.n);

                this.cwb.xa(new pTZ(), this.n, this);

                // When DN has stored a final scroll id during this request, it is passed to V once
                // the request returns.
                if (this.isScrolling && !aT.qE(this.scrollId)) {
                    this.V(this.scrollId);
                }
            }
            else {
                // Any statement type other than the one checked above is rejected with ap.
                throw new ap("Only SELECT queries are supported.");
            }
        }

        /// <summary>
        /// Generates JSON for aggregations.
        /// </summary>
        /// <param name="item">eeo160j.pTH to use.</param>
        /// <returns>String containing JSON object for the pTH item.</returns>
        private string qa(pTH item) {
            // Builds {"V":{"Q":J[,"size":K][,"order":...]}[,"filter":k][,"aggs":{...}]}. J and k
            // are inserted as raw JSON text. Example: V 'terms', Q 'field', J with the quoted text
            // city, and K 5 give {"terms":{"field":"city","size":5}}. A null item yields an empty
            // string.
            if (item == null) {
                return "";
            }

            pSB aggObj = new pSB();
            aggObj.qG("{\"").qG(item.V).qG("\":");
            aggObj.qG("{\"").qG(item.Q).qG("\":").qG(item.J);

            // A K of -1, the constructor default, leaves size out.
            if (item.K >= 0) {
                aggObj.qG(",\"size\":").qG(aT.qj(item.K));
            }

            if (item.G.Length > 0) {
                aggObj.qG(",\"order\":").qG(aT.qx(item.G));
            }
            aggObj.qG("}"); //inner object

            if (item.k.Length > 0) {
                aggObj.qG(",\"filter\":").qG(item.k);
            }

            // The 'aggs' wrapper is opened only if at least one child has an aggregation type;
            // children whose V is empty are skipped entirely.
            bool hasRunOptions = false;
            if (item.R.C() > 0) {
                foreach (pTH child in item.R) {
                    if (!aT.qE(child.V)) {
                        hasRunOptions = true;
                    }
                }
            }

            if (hasRunOptions) {
                aggObj.qG(",\"aggs\":{");
            }

            // first becomes true once a child has been written, so commas appear only between
            // written children.
            bool first = false;
            for (int i = 0; i < item.R.C(); i++) {
                if (!aT.qE(item.R.b(i).V)) {
                    if (first) {
                        aggObj.qG(",");
                    }

                    aggObj.qG("\"").qG(item.R.b(i).x).qG("\":");
                    aggObj.qG(qa(item.R.b(i)));
                    first = true;
                }
            }

            if (hasRunOptions) {
                aggObj.qG("}");
            }

            aggObj.qG("}"); //outer object

            return aggObj.ToString();
        }

        /// <summary>
        /// Write aggregation info to data.
        /// </summary>
        /// <param name="data">SuZ object to write info to.</param>
        /// <param name="item">pTH object to use.</param>
        private void WU(SuZ data, pTH item) {
            // Adds the repeat element and response path and name for this item, then recurses into
            // every child so nested aggregations are mapped too. An empty W or r leaves out its
            // entries.
            if (item.W.Length > 0) {
                data.WL("repeatelement", item.W);
            }

            if (item.r.Length > 0) {
                data.WL("JSONResponsePath", item.r);
                data.WL("JSONResponseAttrName", item.x);
            }

            foreach (pTH child in item.R) {
                this.WU(data, child);
            }
        }

        /// <summary>
        /// Writes the responsepath data for the aggregations, so they are handled internally.
        /// </summary>
        /// <param name="data">SuZ object to write data to.</param>
        private void qc(SuZ data) {
            // A column whose value format is 'aggregate' uses the Agg-named keys. An xpath
            // starting with '/' is used as it stands, and any other xpath is placed under
            // /json/hits/hits/. Without an xpath the path is /json/hits/hits/_source/ followed by
            // the column name. Example: column 'city' with no xpath maps to
            // /json/hits/hits/_source/city.
            for (int i = 0; i < this.columns.J(); i++) {
                string jsonPath = "JSONResponsePath";
                string jsonAttr = "JSONResponseAttrName";
                if (aT.jj(this.columns.b(i).r("other:valueformat"), "").ToLower().Equals("aggregate")) {
                    jsonPath = "JSONResponseAggPath";
                    jsonAttr = "JSONResponseAggAttrName";
                }

                if (!aT.qE(this.columns.b(i).r("other:xpath"))) {
                    if (this.columns.b(i).r("other:xpath").IndexOf('/') == 0) {
                        data.WL(jsonPath, this.columns.b(i).r("other:xpath"));
                    } else {
                        data.WL(jsonPath, "/json/hits/hits/" + this.columns.b(i).r("other:xpath"));
                    }
                    data.WL(jsonAttr, this.columns.P(i));
                }
                else {
                    data.WL(jsonPath, "/json/hits/hits/_source/" + this.columns.P(i));
                    data.WL(jsonAttr, this.columns.P(i));
                }
            }

            if (this.H.F() != null) {
                data.WL("JSONResponsePath", "/json/count/");
                data.WL("JSONResponseAttrName", this.H.F().e());
            }
        }

        /// <summary>
        /// Process the results.
        /// </summary>
        /// <param name="cd">Current result.</param>
        public void DN(SuZ cd) {
            // The positions of the internal search total and scroll id values are looked up on the
            // first row and reused for later rows.
            if (this.searchTotalIndex < 0) {
                searchTotalIndex = cd.qx("internal:searchtotal");
            }
            if (this.scrollIdIndex < 0) {
                scrollIdIndex = cd.qx("internal:scrollid");
            }

            // Count the current row.
            rowIndex++;

            // Stop once the maximum number of results is passed.
            if (this.maxResults > 0 && this.rowIndex > this.maxResults) {
                // Rows beyond maxResults produce no output; a maxResults of 0 or below applies no
                // cap here.
                return;
            }

            // When the offset was not sent to the server, the first skipRows rows are discarded
            // and not counted. Example: skipRows 2 drops the first two rows, and the third row
            // counts as rowIndex 1.
            if (!this.H.n() && this.skipRows > 0) {
                this.skipRows = this.skipRows - 1;
                this.rowIndex--;
                return;
            }

            // A missing total parses to -1, which makes rowIndex < tmpTotal false, so no resume
            // hint is written.
            int tmpTotal = aT.Q(cd.LI(this.searchTotalIndex), -1);

            // A hint is written while rowIndex is below maxResults (or no cap of -1 is set), below
            // the server total, and the total exceeds maxResults. Otherwise a scroll is marked
            // done and its id is kept for V. Example: cap -1, total 1000 and rowIndex 10 write
            // '10|' followed by the scroll id when scrolling.
            if ((this.rowIndex < this.maxResults || this.maxResults < 0) && this.rowIndex < tmpTotal && tmpTotal > this.maxResults) {
                // Pass a "hint" to Scroll request, so that it can stop scrolling once it gets here...
                if (this.isScrolling) {
                    cd.Wf("rows@next", this.rowIndex + "|" + cd.LI(this.scrollIdIndex));
                }
                else {
                    cd.Wf("rows@next", this.rowIndex + "|");
                }
            }
            else {
                if (this.isScrolling) {
                    this.scrollDone = true;
                    this.scrollId = aT.jj(cd.LI(this.scrollIdIndex), "");
                }
            }

            this.cwb.qG();
        }

        /// <summary>
        /// A pageSize of 0 is sent as size 0 unless WW sets it from PageSize; a maxResults of -1
        /// means no limit has been set.
        /// </summary>
        protected internal int pageSize = 0;
        protected internal int maxResults = -1;
        protected internal int rowIndex = 0;
        protected internal int skipRows = -1;

        protected internal string scrollId = "";

        protected internal bool isScrolling = false;
        protected internal bool scrollDone = false;

        private int searchTotalIndex = -1;
        private int scrollIdIndex = -1;
    }
}
