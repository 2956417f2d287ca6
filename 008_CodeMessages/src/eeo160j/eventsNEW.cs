/*
 * Runs Elasticsearch REST requests and turns the JSON replies into rows: pTZ sends a search,
 * document or API request and writes the returned records, pHi reads one type's _mapping to write
 * column schema rows, and pHS reads _mapping for one or more indexes to write schema and table
 * name rows. Each class builds an Xm request from the Sea input, passes itself to it through g,
 * runs it, and calls P() in a finally block unless o() reports true. pHi and pHS get names through
 * BK and BM, which raise and lower a depth counter, so the pair act as start and end events of a
 * walk over the JSON; pTZ gets whole records through qa. pHO parses integers, longs and yes/no
 * flags from strings.
 */
using System;

namespace eeo160j
{
    /// <summary>
    /// WW sets up and sends the request, and qa then handles one response record at a time; the
    /// fields K, M, F, cxe, cxf, q and cxg carry passthrough state from one qa call to the next and
    /// into the final flush.
    /// </summary>
    internal class pTZ : pTF, XG, pTa
    {
        public string By()
        {
            var info = new pSB();
            info.qG("<rsb:info                                desc='Lists all the tables for the specified Dataset.' >");
            // pTF.O and pTF.s add input descriptions that are shared with the other classes in
            // this file.
            info.qG(pTF.O);
            info.qG(pTF.s);
            info.qG("<input name='schema'                     desc='The schema (the Elastic Search index) to retrieve table columns for.' />");
            info.qG("<input name='tablename'                  desc='The table (the Elastic Search document type) to retrieve table columns for.' />");
            info.qG("<input name='docid'                      desc='The id of the document to retrieve.' />");
            info.qG("<input name='apicommand'                 desc='The api command to execute.  This gets appended to the end of the URL.  Example values: _search, _count, or an index value.' />");
            info.qG("<input name='requestdata'                desc='The data to send in the body of the request.' />");
            info.qG("<input name='usescrollapi'               desc='Specifies whether to use the Scroll API.' default='false' />");
            info.qG("<input name='querypassthrough'           desc='Specifies whether the query is a passthrough query.' default='false' />");
            info.qG("<input name='rowscandepth'               desc='The row scan depth to use when retrieving table metadata on query passthrough queries.' />");
            info.qG("<input name='QueryParamName#'            desc='Collection of Query Parameter Names to be appended to the URL. Each path must have an QueryParamValue matching it.' />");
            info.qG("<input name='QueryParamValue#'           desc='Collection of Query Parameter Values to be appended to the URL. Each path must have an QueryParamName matching it.' />");
            info.qG("<input name='RepeatElement#'             desc='The JSON RepeatElement Paths.' />");
            info.qG("<input name='JSONResponsePath#'          desc='Collection of JSON Paths to be renamed, each path must have an JSONResponseAttrName matching it.' />");
            info.qG("<input name='JSONResponseAttrName#'      desc='Collection of JSON Path attribute names (the attribute name the JSONResponsePath will be output as), each attr name must have an JSONResponsePath matching it.' />");
            info.qG("<input name='JSONResponseAggPath#'       desc='Collection of JSON Aggregate Paths to be renamed, each path must have an JSONResponseAggAttrName matching it.' />");
            info.qG("<input name='JSONResponseAggAttrName#'   desc='Collection of JSON Aggregate Path attribute names (the attribute name the JSONResponseAggPath will be output as), each attr name must have an JSONResponseAggPath matching it.' />");
            info.qG("<Output name='searchtotal'               desc='The total number of results available for the search.' />");
            info.qG("</rsb:info>");

            return info.ToString();
        }

        /// <summary>
        /// Reads the inputs, builds the URL, gives the pTk reader its response paths and repeat
        /// elements, sends the request, and on failure parses the body a second time for root_cause
        /// details.
        /// </summary>
        public void WW(Sea input)
        {
            H = input;
            var schema = aT.jj(H.Lh("schema"), "");
            var tableName = aT.jj(H.Lh("tablename"), "");
            var docId = aT.jj(H.Lh("docid"), "");
            var apiCommand = aT.jj(H.Lh("apicommand"), "");
            // Passthrough mode is off by default, and the row scan depth defaults to 100, which
            // caps how many records qa samples into F.
            var useScrollApi = aT.A(H.Lh("usescrollapi"), false);
            K = aT.A(H.Lh("querypassthrough"), false);
            q = aT.Q(H.Lh("rowscandepth"), 100);
            
            var engine = new Xm(H.qh(), pTF.k(H));
            engine.g(this);
            var url = new pSB(pTF.l(H.qh()));
                        
            // Scroll mode ignores schema, table, doc id and api command and appends only
            // _search/scroll. Otherwise, with schema 'logs', table 'event', no docid and
            // apicommand '_search', the appended path is 'logs/event/_search'; a docid of 42 takes
            // the api command's place and gives 'logs/event/42'.
            if (useScrollApi)
            {
                url.qG("_search/scroll");
            }
            else
            {
                if (!aT.qE(schema))
                {
                    url.qG(schema).qG("/");
                }
                if (!aT.qE(tableName))
                {
                    url.qG(tableName).qG("/");
                }
                if (aT.qE(docId))
                {
                    if (!aT.qE(apiCommand))
                    {
                        url.qG(apiCommand);
                    }
                }
                else
                {
                    url.qG(docId);
                }
            }

            // Query parameters are paired by index, so the two counts must match. The first pair
            // is joined with '?' and each later pair with '&': names a and b with values 1 and 2
            // append '?a=1&b=2'.
            if (input.LW("QueryParamName") != input.LW("QueryParamValue"))
            {
                throw new FF("ElasticSearchReceiveData", "You must specify an QueryParamName for each QueryParamValue, and vice versa.");
            }
            for (int i = 0; i < input.LW("QueryParamName"); i++)
            {
                if (i == 0)
                {
                    url.qG("?");
                }
                else
                {
                    url.qG("&");
                }
                url.qG(input.Bq("QueryParamName", i)).qG("=").qG(input.Bq("QueryParamValue", i));

            }
            engine.F(url.ToString());
            
            // x receives this object as its pTa through A, and its paths are set below before the
            // request runs.
            x = new pTk(H);
            x.A((pTa)this);
            // The caller's JSON paths are renamed to their paired attribute names, and the three
            // fixed paths for error status, scroll id and hit total are added after them.
            if (input.LW("JSONResponsePath") != input.LW("JSONResponseAttrName"))
            {
                throw new FF("ElasticSearchReceiveData", "You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa.");
            }
            for (int j = 0; j < input.LW("JSONResponsePath"); j++)
            {
                responsePaths.s(input.Bq("JSONResponsePath", j), input.Bq("JSONResponseAttrName", j));
            }
            responsePaths.s("/json/status", "ErrorStatus");
            responsePaths.s("/json/_scroll_id", "ScrollId");
            responsePaths.s("/json/hits/total", "SearchTotal");

            var aggregatePaths = new pSQ();
            if (input.LW("JSONResponseAggPath") != input.LW("JSONResponseAggAttrName"))
            {
                throw new FF("ElasticSearchReceiveData", "You must specify an JSONResponseAggPath for each JSONResponseAggAttrName, and vice versa.");
            }
            for (int j = 0; j < input.LW("JSONResponseAggPath"); j++)
            {
                aggregatePaths.s(input.Bq("JSONResponseAggPath", j), input.Bq("JSONResponseAggAttrName", j));
            }
            // Repeat elements choose which JSON nodes become records. '/json/error' is always one
            // of them; a _count call or a single-document request reads the whole '/json' object,
            // a search defaults to '/json/hits/hits/', and any repeatelement values take the place
            // of that default.
            var repeatElements = new SlF<string>();
            repeatElements.Add("/json/error");
            if (!apiCommand.Equals("_count"))
            {
                if (!aT.qE(docId))
                {
                    repeatElements.Add("/json");
                }
                else if (H.LW("repeatelement") == 0)
                {
                    repeatElements.Add("/json/hits/hits/");
                }
                else
                {
                    for (int k = 0; k < H.LW("repeatelement"); k++)
                    {
                        repeatElements.Add(H.Bq("repeatelement", k));
                    }
                }
            }
            else
            {
                repeatElements.Add("/json");
            }

            x.e(aggregatePaths);
            x.w(responsePaths, repeatElements, K);
            // A non-empty requestdata is passed to m and sent with F(); without it the request is
            // sent with V().
            try
            {
                if (!aT.qE(H.Lh("requestdata")))
                {
                    engine.m(aT.jj(H.Lh("requestdata"), ""));
                    engine.F();
                }
                else
                {
                    engine.V();
                }
            }
            catch (FF ex)
            {
                // cwn puts qa into capture mode, so the second parse stores the error record in
                // base.F and writes no rows. If nothing is captured, the exception text and
                // response body are reported; if root_cause_reason has a value, the type and
                // reason are reported instead.
                cwn = true;
                var errorReader = new pTk(input);

                errorReader.A((pTa)this);
                var errorPaths = new pSQ();
                errorPaths.s("/json/error/root_cause/type", "root_cause_type");
                errorPaths.s("/json/error/root_cause/reason", "root_cause_reason");
                errorReader.A(errorPaths, "/json/error", true);
                errorReader.l(engine.H());
                errorReader.o();
                if (base.F == null)
                {
                    throw new FF("ElasticSearchReceiveData", ex.A() + ": " + aT.qm(engine.H()));
                }
                if (!aT.qE(base.F.LI("root_cause_reason")))
                {
                    throw new FF("ElasticSearchReceiveData", base.F.LI("root_cause_type") + ": " + base.F.LI("root_cause_reason"));
                }
                throw new FF("ElasticSearchReceiveData", ex.A() + ": " + aT.qm(engine.H()));
            }
            finally
            {
                // P() runs unless o() returns true, on both the success path and the failure path.
                if (!engine.o())
                {
                    engine.P();
                }
            }
            if (!aT.qE(H.Lh("__httptestfile")))
            {
                x.o();
            }
            // qa stores an error status in cwm instead of throwing, and it is raised here after
            // the whole response has been read.
            if (cwm != null)
            {
                throw cwm;
            }
            // In passthrough mode, rows still held in M because no more than rowscandepth records
            // arrived are flushed here.
            if (K)
            {
                FlushBufferedRows(M);
            }
        }

        /// <summary>
        /// Handles one response record. In capture mode it only stores the record. An errorstatus
        /// value becomes the stored exception cwm and stops all later records. Without passthrough
        /// the record is passed on as is through input.qG(). With passthrough, a new record is
        /// filled with the columns taken from the response's 'es:' keys.
        /// </summary>
        public void qa(Sea input)
        {
            if (cwn)
            {
                base.F = input.qD();
                return;
            }
            var response = input.qD();
            if (!aT.qE(response.LI("errorstatus")))
            {
                cwm = new FF("MarketoOpsReceiveData", "Marketo Request Failed - " + response.LI("errorstatus") + " (" + aT.jj(response.LI("type"), "") + "): " + aT.jj(response.LI("reason"), ""));
                return;
            }
            if (cwm != null)
            {
                return;
            }
            if (K)
            {
                cxf++;
                var record = input.qS();
                record.LK(true);
                // The column map is built once, from the first record: each key starting with
                // 'es:' adds an entry from pSY.g(key, 3) to response.qx(key). Later records reuse
                // this map even if their keys differ.
                if (cxe == null)
                {
                    cxe = new SBZ<string, int>();
                    var enumerator = response.qU().Keys.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var key = (string)enumerator.Current;
                            if (key.StartsWith("es:"))
                            {
                                cxe.n(pSY.g(key, 3), response.qx(key));
                            }
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed only if it implements IDisposable, as a
                        // foreach loop would do.
                        var disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                var columns = cxe.Q();
                while (columns.aW())
                {
                    var column = (string)columns.aB();
                    var value = response.LI(cxe.F(column));
                    // While cxg is true the schema is still being sampled. With rowscandepth 0 or
                    // less, every column is typed 'string' at once; otherwise the first q records
                    // pass their values to F.F. With q = 100, records 1 to 100 are sampled.
                    if (cxg)
                    {
                        if (this.F == null)
                        {
                            this.F = new Fk();
                        }
                        if (q <= 0)
                        {
                            this.F.m(column, "string");
                        }
                        else if (cxf <= q)
                        {
                            this.F.F(column, value);
                        }
                    }

                    record.Wf(column, value);
                }
                // Sampled records wait in M until there are q of them. Record q + 1 triggers the
                // flush, or record 1 when q is 0 or less, and it is written too because it has
                // already been added to M.
                if (cxg)
                {
                    M.Add(record);
                    if (cxf > 0 && cxf <= q)
                    {
                        return;
                    }
                    FlushBufferedRows(M);
                    return;
                }
                // After the flush cxg is false, so each record goes through here: LE("*") is
                // called on the response, the new record is copied in with aT.z, and input.qG() is
                // called.
                response.LE("*");
                aT.z(record, response, false);
                input.qG();
                return;
            }
            input.qG();
        }

        /// <summary>
        /// Runs at most once, guarded by cxg. It passes H and the sampled F to o, then copies each
        /// buffered record into a fresh H.qD() row and calls H.qG(). When nothing was buffered only
        /// o runs. Clearing cxg sends every later record down the direct path in qa.
        /// </summary>
        private void FlushBufferedRows(SlF<SuZ> rows)
        {
            if (!cxg)
            {
                return;
            }
            o(H, F);
            if (rows.s() > 0)
            {
                for (int i = 0; i < rows.s(); i++)
                {
                    var row = H.qD();
                    row.LK(true);
                    aT.z(rows.SM(i), row, false);
                    H.qG();
                }
            }
            cxg = false;
        }

        /// <summary>
        /// Set from querypassthrough; turns on the column mapping and sampling path in qa.
        /// </summary>
        internal bool K = false;

        /// <summary>
        /// Map from JSON path to output attribute name for the main reader x.
        /// </summary>
        private pSQ responsePaths = new pSQ();

        /// <summary>
        /// Records held back until the sample depth is reached or the response ends.
        /// </summary>
        internal SlF<SuZ> M = new SlF<SuZ>();

        /// <summary>
        /// Sampled column information. It hides the inherited F, which qa reaches through base.F to
        /// store a captured error record.
        /// </summary>
        protected internal Fk F;

        /// <summary>
        /// Maps each output column to the integer from response.qx, which LI then uses to read that
        /// column's value.
        /// </summary>
        protected internal SBZ<string, int> cxe = null;

        /// <summary>
        /// Number of passthrough records seen so far, compared against q.
        /// </summary>
        internal int cxf = 0;

        /// <summary>
        /// Row scan depth; 0 or less means every column is typed 'string' and no values are
        /// sampled.
        /// </summary>
        internal int q = 0;

        /// <summary>
        /// True until the buffered rows have been flushed.
        /// </summary>
        internal bool cxg = true;
    }

    /// <summary>
    /// Lists the columns of one index and type. WW requests
    /// '&lt;schema&gt;/_mapping/&lt;table&gt;', the walk through BK, Bv and BM stores one SuZ row
    /// per leaf field in q, keyed by column name, and WW then writes the _id and _score rows
    /// followed by the collected columns in the order aT.ix returns.
    /// </summary>
    internal class pHi : pTF, XG, XJ, BH
    {
        public string By()
        {
            var info = new pSB();
            info.qG("<rsb:info                      desc='Lists all the tables for the specified Dataset.' >");
            info.qG(pTF.O);
            info.qG(pTF.s);
            info.qG(pTF.B);
            info.qG(pTF.t);
            info.qG("<input name='schema'           desc='The schema (the Elastic Search index) to retrieve table columns for.' required='true' />");
            info.qG("<input name='tablename'        desc='The table (the Elastic Search document type) to retrieve table columns for.' required='true' />");
            info.qG("<Output name='name'            desc='The name of the table.' />");
            info.qG("</rsb:info>");

            return info.ToString();
        }

        public void WW(Sea input)
        {
            H = input;
            p = aT.jj(H.Lh("schema"), "");
            y = aT.jj(H.Lh("tablename"), "");
            // flattenobjects defaults to true and turns nested properties into dotted columns;
            // flattenarrays defaults to 0 and sets how many indexed copies each nested array level
            // gets.
            cxh = aT.A(H.Lh("flattenobjects"), true);
            x = aT.Q(H.Lh("flattenarrays"), 0);
            var engine = new Xm(H.qh(), pTF.k(H));
            engine.F(pTF.l(H.qh()) + p + "/_mapping/" + y);
            engine.g(this);
            cwk = new XS((XJ)this);
            cwk.H(false);
            cwk.u("CacheContent=False");
            q = new SBZ<string, SuZ>();
            try
            {
                engine.V();
            }
            catch (Exception ex)
            {
                throw new FF("ElasticSearchTablesList", aT.iz(ex));
            }
            finally
            {
                if (!engine.o())
                {
                    engine.P();
                }
            }
            // Two document metadata columns always come first: _id as a string key column and
            // _score as a double.
            input.qD().LE("*");
            input.Ba("ColumnName", "_id");
            input.Ba("TableName", input.Lh("TableName"));
            input.Ba("SystemDataType", "string");
            input.Ba("IsKey", "true");
            input.Ba("Required", "false");
            input.Ba("IsReadOnly", "false");
            input.Ba("Description", "This is a generated column, no description is available.");
            input.Ba("other:xpath", "_id");
            input.Ba("other:isdocmetadata", "true");
            input.Ba("@isschema", "true");
            input.qG();
            input.qD().LE("*");
            input.Ba("ColumnName", "_score");
            input.Ba("TableName", input.Lh("TableName"));
            input.Ba("SystemDataType", "double");
            input.Ba("IsKey", "false");
            input.Ba("Required", "false");
            input.Ba("IsReadOnly", "false");
            input.Ba("Description", "This is a generated column, no description is available.");
            input.Ba("other:xpath", "_score");
            input.Ba("other:isdocmetadata", "true");
            input.Ba("@isschema", "true");
            input.qG();
            // Names are gathered from q and reordered by aT.ix. 'text' or an empty type becomes
            // 'string', 'date' becomes 'datetime', and any other type, such as 'long', is kept as
            // it is.
            var columnNames = new string[q.o()];
            var index = 0;
            var keys = q.Q();
            while (keys.aW())
            {
                var key = (string)keys.aB();
                columnNames[index] = key;
                index++;
            }
            columnNames = aT.ix(columnNames);
            foreach (var columnName in columnNames)
            {
                var column = q.F(columnName);
                input.qD().LE("*");
                input.Ba("ColumnName", column.LI("column"));
                input.Ba("TableName", input.Lh("TableName"));
                var dataType = aT.jj(column.LI("type"), "");
                if (pSY.A(dataType, "text") || aT.qE(dataType))
                {
                    dataType = "string";
                }
                else if (pSY.A(dataType, "date"))
                {
                    dataType = "datetime";
                }
                input.Ba("SystemDataType", dataType);
                input.Ba("IsKey", "false");
                input.Ba("Required", "false");
                input.Ba("IsReadOnly", "false");
                input.Ba("Description", "This is a generated column, no description is available.");
                // These optional attributes are copied only when the collected row has a value for
                // them.
                if (!aT.qE(column.LI("other:xpath")))
                {
                    input.Ba("other:xpath", column.LI("other:xpath"));
                }
                if (!aT.qE(column.LI("other:valueformat")))
                {
                    input.Ba("other:valueformat", column.LI("other:valueformat"));
                }
                if (!aT.qE(column.LI("other:sourcefield")))
                {
                    input.Ba("other:sourcefield", column.LI("other:sourcefield"));
                }
                if (!aT.qE(column.LI("other:analyzed")))
                {
                    input.Ba("other:analyzed", column.LI("other:analyzed"));
                }
                input.Ba("@isschema", "true");
                input.qG();
            }
        }

        /// <summary>
        /// Acts only when cxi is one above the path length, that is, on an attribute of the current
        /// field. Type 'nested' with flattenarrays 0 or less marks the field B and types it
        /// 'string'; with flattenarrays above 0 the path depth is pushed onto K so that BM can
        /// expand it. Any other type, a format, or index 'not_analyzed' is written onto I, and
        /// failures of WL are ignored.
        /// </summary>
        public void Bv(string value)
        {
            if (cxi != h.s() + 1)
            {
                return;
            }
            // Double quotes are stripped before the value is compared or stored.
            value = aT.g(value, "\"", "");
            if (this.F.Equals("type"))
            {
                if (pSY.A(value, "nested"))
                {
                    if (x <= 0)
                    {
                        B = true;
                        try
                        {
                            I.WL("type", "string");
                            return;
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                    K.Add(h.s());
                    return;
                }
                try
                {
                    I.WL("type", value);
                    return;
                }
                catch (Exception)
                {
                    return;
                }
            }
            if (this.F.Equals("format"))
            {
                try
                {
                    I.WL("format", value);
                    return;
                }
                catch (Exception)
                {
                    return;
                }
            }
            if (this.F.Equals("index") && pSY.A(value, "not_analyzed"))
            {
                try
                {
                    I.WL("other:analyzed", "false");
                }
                catch (Exception)
                {
                }
            }
        }

        public void BM(string name)
        {
            if (n)
            {
                return;
            }
            var depth = h.s();
            if (depth > 0 && cxi == depth)
            {
                if (depth == M && h.SM(depth - 1).Equals(name))
                {
                    try
                    {
                        var column = new pSB();
                        var xpath = new pSB();
                        var sourceField = new pSB();
                        for (var i = 0; i < depth; i++)
                        {
                            column.qG(h.SM(i));
                            sourceField.qG(h.SM(i));
                            if (depth > 1 || B)
                            {
                                if (xpath.F() == 0)
                                {
                                    xpath.qG("_source/");
                                }
                                if (h.SM(i).Equals("."))
                                {
                                    xpath.qG("/");
                                }
                                else
                                {
                                    xpath.qG(h.SM(i));
                                }
                            }
                            // For each nested array depth recorded in K, placeholders are added
                            // after that part. With K = [1] and path [items, ., sku], the column
                            // becomes 'items.{%0}.sku' and the xpath '_source/items[{%0}]/sku'.
                            if (!B && x > 0 && K.s() > 0)
                            {
                                for (var j = 0; j < K.s(); j++)
                                {
                                    if (K.SM(j) == i + 1)
                                    {
                                        column.qG(".{%" + j + "}");
                                        xpath.qG("[{%" + j + "}]");
                                    }
                                }
                            }
                        }
                        I.Wf("other:sourcefield", sourceField.ToString());
                        if (!B && x > 0 && K.s() > 0)
                        {
                            ExpandArrayColumns(I, column.ToString(), xpath.ToString());
                        }
                        else
                        {
                            I.Wf("column", column.ToString());
                            I.Wf("other:xpath", xpath.ToString());
                            if (B)
                            {
                                I.Wf("other:valueformat", "aggregate");
                            }
                            q.n(column.ToString(), I);
                        }
                        I = H.qS();
                        I.LE("*");
                        B = false;
                    }
                    catch (Exception)
                    {
                    }
                }                
                // Leaving a level removes its nested-array marker and its path part. F is set back
                // to 'properties', so BK appends the next sibling name to the path.
                if (K.s() > 0 && K.SM(K.s() - 1) == depth)
                {
                    K.RemoveAt(K.s() - 1);
                }
                h.RemoveAt(depth - 1);
                F = "properties";
            }
            else
            {
                F = "";
            }
            // Once the counter is back at 0 and the table name closes, n stops all further BK and
            // BM work.
            if (cxi == 0 && name.Equals(y))
            {
                n = true;
            }
            if (cxi >= 0)
            {
                cxi--;
            }
        }

        public void BE(string value)
        {
        }

        public void BO(string value)
        {
        }

        /// <summary>
        /// Before the first 'properties' (cxi below 0), the json, index, mappings and type names
        /// are skipped, and 'properties' starts the walk with an empty path and cxi at 0. Inside
        /// the walk, a name with an empty path starts a new row and path. Below that, 'properties'
        /// adds a '.' part when flattenobjects is on, or sets B so the field stays one aggregate
        /// column. A name after 'properties' under a '.' part is added to the path, and each deeper
        /// name raises cxi and is kept in F.
        /// </summary>
        public void BK(string name)
        {
            if (n)
            {
                return;
            }
            if (cxi < 0)
            {
                if (name.Equals("json") || name.Equals(p) || name.Equals("mappings") || name.Equals(y))
                {
                    return;
                }
                if (name.Equals("properties"))
                {
                    h = new SlF<string>();
                    M = 0;
                    cxi++;
                    return;
                }
            }
            else
            {
                if (h.s() == 0)
                {
                    I = H.qS();
                    try
                    {
                        I.LE("*");
                    }
                    catch (Exception)
                    {
                    }
                    h.Add(name);
                    M = h.s();
                    cxi++;
                }
                else
                {
                    if (!h.SM(h.s() - 1).EndsWith("."))
                    {
                        if (pSY.A(name, "properties"))
                        {
                            if (cxh)
                            {
                                if (!B)
                                {
                                    h.Add(".");
                                    M = h.s();
                                }
                            }
                            else
                            {
                                B = true;
                            }
                        }
                    }
                    else if (pSY.A(this.F, "properties"))
                    {
                        h.Add(name);
                        M = h.s();
                    }
                    cxi++;
                    F = name;
                }
            }
        }

        /// <summary>
        /// Starts placeholder expansion at level 0, the first nested array depth in K.
        /// </summary>
        private void ExpandArrayColumns(SuZ row, string column, string xpath)
        {
            ExpandArrayLevel(row, column, xpath, 0);
        }

        /// <summary>
        /// Replaces {%level} with aT.qj(i) for each i from 0 to x - 1, recursing once per level. At
        /// the last level each combination stores its own copy of the row with its column and
        /// xpath, so x = 2 with two levels stores four columns, for (0,0), (0,1), (1,0) and (1,1).
        /// The original row itself is not stored.
        /// </summary>
        private void ExpandArrayLevel(SuZ row, string column, string xpath, int level)
        {
            for (var i = 0; i < x; i++)
            {
                var columnName = aT.g(column, "{%" + level + "}", aT.qj(i));
                var xpathName = aT.g(xpath, "{%" + level + "}", aT.qj(i));
                if (level == K.s() - 1)
                {
                    var copy = an.A(H, row, row.qN());
                    aT.z(row, copy, false);
                    copy.Wf("column", columnName);
                    copy.Wf("other:xpath", xpathName);
                    q.n(columnName, copy);
                }
                else
                {
                    ExpandArrayLevel(row, columnName, xpathName, level + 1);
                }
            }
        }

        /// <summary>
        /// Index name taken from the schema input, skipped as a wrapper name in BK.
        /// </summary>
        internal string p;

        /// <summary>
        /// Type name from tablename; closing it with the counter at 0 ends the walk.
        /// </summary>
        internal string y;

        /// <summary>
        /// Collected field rows keyed by their final column name.
        /// </summary>
        internal SBZ<string, SuZ> q;

        /// <summary>
        /// Row being filled for the current field.
        /// </summary>
        internal SuZ I;

        /// <summary>
        /// flattenobjects flag: true adds '.' parts, false keeps nested objects whole.
        /// </summary>
        internal bool cxh = true;

        /// <summary>
        /// flattenarrays count: the number of copies made for each nested array level.
        /// </summary>
        internal int x = 0;

        /// <summary>
        /// Depth counter: -1 before 'properties', raised by BK and lowered by BM.
        /// </summary>
        internal int cxi = -1;

        /// <summary>
        /// Set once the type has closed; after that BK and BM return at once.
        /// </summary>
        internal bool n = false;

        /// <summary>
        /// Last name seen, or 'properties' after a field has closed.
        /// </summary>
        internal string F = "";

        /// <summary>
        /// Path parts of the current field, with '.' entries between nested object levels.
        /// </summary>
        internal SlF<string> h = new SlF<string>();

        /// <summary>
        /// Path length when the last part was added; BM completes a row only at this depth.
        /// </summary>
        internal int M = 0;

        /// <summary>
        /// Keeps the current field whole: set by a nested type with no array flattening, or by
        /// properties when flattenobjects is off.
        /// </summary>
        internal bool B = false;

        /// <summary>
        /// Path depths of nested array fields, matched against the loop index in BM to place
        /// placeholders.
        /// </summary>
        internal SlF<int> K = new SlF<int>();
    }

    /// <summary>
    /// Lists tables: WW requests _mapping for all indexes or a given list, and BK writes one
    /// schemaname and tablename row for each type directly under an index's mappings.
    /// </summary>
    internal class pHS : pTF, XG, XJ, BH
    {
        public string By()
        {
            var info = new pSB();
            info.qG("<rsb:info                      desc='Lists all the tables for the specified Dataset.' >");
            info.qG(pTF.O);
            info.qG(pTF.s);
            info.qG(pTF.B);
            info.qG(pTF.t);
            info.qG("<input name='schemas'          desc='A comma separated list of schemas (the Elastic Search indexes) to retrieve table listings for.' />");
            info.qG("<Output name='name'            desc='The name of the table.' />");
            info.qG("</rsb:info>");
            return info.ToString();
        }

        public void WW(Sea input)
        {
            H = input;
            string[] schemas = null;
            if (!aT.qE(H.Lh("schemas")))
            {
                schemas = aT.H(H.Lh("schemas"), true, ",");
            }
            var url = pTF.l(H.qh());
            // Schemas a and b give '<base>a,b/_mapping'; with no schemas the request is
            // '<base>_mapping'.
            if (schemas != null && schemas.Length > 0)
            {
                url = url + string.Join(",", schemas) + "/";
            }
            url += "_mapping";
            var engine = new Xm(H.qh(), pTF.k(H));
            engine.F(url);
            engine.g(this);
            cwk = new XS((XJ)this);
            cwk.H(false);
            cwk.u("CacheContent=False");
            try
            {
                engine.V();
            }
            catch (Exception ex)
            {
                // A 404 for exactly one named schema gets a 'does not exist' message; any other
                // failure keeps its original text.
                if (schemas != null && schemas.Length == 1 && aT.iz(ex).Equals("HTTP protocol error. 404 Not Found."))
                {
                    throw new FF("ElasticSearchTablesList", "The '" + schemas[0] + "' schema does not exist. (" + aT.iz(ex) + ")");
                }
                throw new FF("ElasticSearchTablesList", aT.iz(ex));
            }
            finally
            {
                if (!engine.o())
                {
                    engine.P();
                }
            }
        }

        public void Bv(string value)
        {
        }

        /// <summary>
        /// Inside mappings, d drops by one for each close; once d is back below 0, the next close
        /// clears F so the following top-level name starts a new index.
        /// </summary>
        public void BM(string name)
        {
            if (d >= 0)
            {
                d--;
                return;
            }
            F = "";
        }

        public void BE(string value)
        {
        }

        public void BO(string value)
        {
        }

        /// <summary>
        /// While d is below 0, the first name other than json becomes the index name F, and
        /// 'mappings' then sets d to 0. At d 0 each name is a type and is written as a row unless
        /// the index name starts with '.'; deeper names only raise d, and FF failures while writing
        /// are ignored.
        /// </summary>
        public void BK(string name)
        {
            if (d < 0)
            {
                if (!name.Equals("json"))
                {
                    if (aT.qE(F))
                    {
                        F = name;
                    }
                    else if (name.Equals("mappings"))
                    {
                        d++;
                    }
                }
                return;
            }
            if (d == 0 && !F.StartsWith("."))
            {
                d++;
                try
                {
                    H.qD().LE("*");
                    H.qD().Wf("schemaname", F);
                    H.qD().Wf("tablename", name);
                    H.qG();
                }
                catch (FF)
                {
                }
                return;
            }
            d++;
        }

        /// <summary>
        /// Current index name; empty between indexes.
        /// </summary>
        internal string F = "";

        /// <summary>
        /// Depth below mappings; -1 outside of it.
        /// </summary>
        internal int d = -1;
    }

    /// <summary>
    /// Static string parsers that return 0 or false for null and throw FF quoting the bad value for
    /// anything they cannot parse.
    /// </summary>
    internal class pHO
    {
        /// <summary>
        /// Trims, then calls int.Parse: ' 42 ' gives 42, while 'abc' or a value beyond the int
        /// range throws FF.
        /// </summary>
        public static int l(string value)
        {
            if (value == null)
            {
                return 0;
            }
            try
            {
                return int.Parse(value.Trim());
            }
            catch (Exception)
            {
                throw new FF("rsb:StrFormat", "Error parsing integer value [" + value + "]");
            }
        }

        /// <summary>
        /// Same rules as l, but for the long range.
        /// </summary>
        public static long g(string value)
        {
            if (value == null)
            {
                return 0L;
            }
            try
            {
                return long.Parse(value.Trim());
            }
            catch (Exception)
            {
                throw new FF("rsb:StrFormat", "Error parsing long value [" + value + "]");
            }
        }

        /// <summary>
        /// After trimming, accepts 1, yes and true as true and 0, no and false as false, ignoring
        /// case for the words: ' Yes ' is true, and '2' throws FF.
        /// </summary>
        public static bool X(string value)
        {
            if (value == null)
            {
                return false;
            }
            value = value.Trim();
            if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
            {
                return true;
            }
            if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
            {
                return false;
            }
            throw new FF("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
        }
    }
}
