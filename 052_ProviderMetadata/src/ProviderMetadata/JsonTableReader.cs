/*
 * Runs a query against a JSON table, with optional paging. Execute calls Initialize and routes to
 * ExecuteCurrent or ExecuteLegacy based on BackwardsCompatibilityMode. Both routes build an
 * iterator id, decide on paging and reuse a reader held in the state store when paging is off.
 * Otherwise they fill the repeatelement and path settings in schema and hand off by query kind: no
 * query, a virtual table read from an .rsb definition, or a static table whose column definitions
 * come from ConnectionHelper.M. OnRowReceived handles each row and shares skipAffectedRows with
 * the code after the row execution calls.
 */
using System;

namespace ProviderMetadata
{
    internal class JsonTableReader : JsonOps, ActionBase, ISchemaHandler
    {
        /// <summary>
        /// Built from the table's column definitions on the static-table paths and passed to the
        /// row execution; it stays null on the other paths.
        /// </summary>
        private Operation tableOperation;
        /// <summary>
        /// True when no affected-rows result is still owed. It is set from the query kind before a
        /// static-table run, and OnRowReceived sets it to true after the first row. On the no-query
        /// and virtual-table paths it keeps its default of false, so the first row received there
        /// also goes through the affected-rows check.
        /// </summary>
        private bool skipAffectedRows;
        /// <summary>
        /// Holds the .rsb definition entries whose info:type equals "output" (a case-sensitive
        /// match), in their original order.
        /// </summary>
        internal HttpRequest[] Columns;
        public String GetDefaultText()
        {
            String text = "";
            return text;
        }

        public void Execute(ActionContext actionContext)
        {
            Initialize(actionContext);
            // The double negation sends a true fG result to ExecuteCurrent and any other result to
            // ExecuteLegacy.
            bool notBackwardsCompatible = !(StringUtil.fG(schema.uu("BackwardsCompatibilityMode"), false));
            if (!notBackwardsCompatible)
            {
                ExecuteCurrent(actionContext);
            }
            else
            {
                ExecuteLegacy(actionContext);
            }
        }

        public void ExecuteCurrent(ActionContext actionContext)
        {
            //Set the iteratorId
            String iteratorId = "JSON-" + ConnectionHelper.Rj(actionContext, schema);
            // The same iterator id is also the key for the saved state read a few lines below.
            schema.OL("iteratorid", iteratorId);

            // Paging defaults to on only for a query that is neither user-defined nor a procedure
            // and for which Im() is false; with no query it defaults to off. An explicit
            // enablepaging value goes to fG together with this default.
            bool pagingDefault = (this.query != null) && (this.query.Ip() != ContextInfo.UserDefined) && (this.query.Ip() != ContextInfo.Procedure) && (!this.query.Im());
            paged = StringUtil.fG(schema.uu("enablepaging"), pagingDefault);
            
            //Get previously-used state and determine if we can reuse it
            StateStore stateStore = (StateStore)actionContext.uF("statestore");
            StateEntry state = (StateEntry)stateStore.Fv(iteratorId);
            // A saved reader is reused only when paging is off. If gY() is true it fetches up to
            // pagesize rows, with 1000 passed as the fallback. Either way the method returns
            // without rebuilding any settings.
            if ((state != null) && (state.j != null) && !(paged))
            {
                reader = state.j;
                if (reader.gY())
                {
                    FetchRows(schema, StringUtil.fc(schema.uu("pagesize"), 1000));
                }
                return;
            }

            //Hardcoded settings - must be hardcoded for compatibility w/ setters
            schema.OL("usevectoritems", "TRUE");
            schema.OL("getallrepeatelementtags", StringUtil.fd(schema.uu("getallrepeatelementtags"), "FALSE"));
            if (paged)
            {
                schema.OL("pushrowsnext", "FALSE");
            }
            else
            {
                schema.OL("pushrowsnext", "TRUE");
            }
            // indexxpathnodes is mapped onto indexparentnodes, with true passed as the fallback.
            if (StringUtil.fG(schema.uu("indexxpathnodes"), true))
            {
                schema.OL("indexparentnodes", "TRUE");
            }
            else
            {
                schema.OL("indexparentnodes", "FALSE");
            }

            //Set user-defined repeat element
            if (schema.ug("repeatelement") > 0)
            {
                ParamList<string> repeatElements = new ParamList<string>();
                // The jsonpath value is used only when no repeatelement entries exist.
                int repeatelementsizex = schema.ug("repeatelement");
                bool needsToSplit = false;
                for (int x = 0; x < repeatelementsizex; x++)
                {
                    string repeatelementx = (StringUtil.fd(schema.Oq("repeatelement", x), ""));
                    // When an entry contains ';' past its first character, that entry is split and
                    // its paths added. The entries already collected stay in the list as well.
                    if (repeatelementx.IndexOf(';') > 0)
                    {
                        string[] jsonpathcmd = (StringUtil.aV(schema.Oq("repeatelement", x), true, ";"));
                        foreach (string tagname in jsonpathcmd)
                        {
                            repeatElements.Add(tagname);
                        }
                        needsToSplit = true;
                    }
                    else
                    {
                        repeatElements.Add(schema.Oq("repeatelement", x));
                    }
                }

                // For entries ["a", "b;c"], the list ends as a, b, c; the old entries are cleared
                // and these are rewritten at indexes 0 to 2. A ';' at index 0 does not count,
                // because IndexOf must be above 0. When no entry splits, schema is left untouched.
                if (needsToSplit)
                {
                    schema.gp("repeatelement");
                    for (int x = 0; x < repeatElements.Ym(); x++)
                    {
                        schema.su("repeatelement", repeatElements.ds(x), x);
                    }
                }
                repeatElements.Clear();
            }
            else if (!StringUtil.Jf(schema.uu("jsonpath")))
            {
                int index = 0;
                string[] jsonpathcmd = StringUtil.aV(schema.uu("jsonpath"), true, ";");
                foreach (string tagname in jsonpathcmd)
                {
                    schema.su("repeatelement", tagname, index);
                    ++index;
                }
            }

            //Send the COLUMNS command
            if (this.query == null)
            {
                context.sY(new JsonPushProcessor(), schema, this);
            }
            else if (this.query.Im())
            {
                //virtual 
                String virtualTable = null;
                // The virtual table name comes from II().YN().i() when both parts are present;
                // otherwise it comes from YZ().
                if ((this.query.II() != null) && (this.query.II().YN() != null))
                {
                    virtualTable = this.query.II().YN().i();
                }
                else
                {
                    virtualTable = this.query.YZ();
                }
                virtualTable += ".rsb";

                if (!(StringUtil.Jf(virtualTable)))
                {
                    schema.OL("@info", "");
                    HttpRequest[] definitions = context.sA(virtualTable, schema, null);
                    RowList outputs = new RowList();
                    foreach (HttpRequest item in definitions)
                    {
                        // Only entries whose info:type equals "output" become Columns; other
                        // entries, and entries without info:type, are dropped.
                        if ((item.uu("info:type") != null) && (item.uu("info:type").Equals("output")))
                        {
                            outputs.Add(item);
                        }
                    }
                    Columns = new HttpRequest[outputs.U()];
                    for (int index = 0; index < outputs.U(); ++index)
                    {
                        Columns[index] = (HttpRequest)outputs.a(index);
                    }
                }
                else
                {
                    throw new ConnectorException("JSONProviderError", "Failed to get columns for table.");
                }

                ExecuteRelational(context, Columns, schema, this);
            }
            else
            {
                //static 

                ColumnSource tableSource = this.query.Yg();
                ErrorTableRef table = tableSource.YN();
                String tableName = table.i();
                // A URI is filled from CommonSettings.y only when CommonSettings.i accepts the
                // current value and y returns something that passes the Jf check.
                if (CommonSettings.i(schema.uu("uri")))
                {
                    String uri = CommonSettings.y(context, tableName);
                    if (!(StringUtil.Jf(uri)))
                    {
                        schema.OL("uri", uri);
                    }
                }

                ColumnDefinition2[] definitions = ConnectionHelper.M((ConnectionSettings)connection, table.o(), table.V(), table.i());
                this.tableOperation = new Operation(definitions);

                schema.OL("query:table", table.i());
                // Insert, update, upsert and delete count as modifications; every other query kind
                // skips the affected-rows result.
                bool isModification = (this.query.Ip() == ContextInfo.Update) || (this.query.Ip() == ContextInfo.Upsert) || (this.query.Ip() == ContextInfo.Delete) || (this.query.Ip() == ContextInfo.Insert);
                this.skipAffectedRows = !(isModification);
                ExecuteRelational(context, this.tableOperation, schema, this);
                // The flag is still false here only if OnRowReceived did not set it during the
                // execution. A modification that produced no row therefore still reports
                // @affectedrows as 1.
                if (!(this.skipAffectedRows))
                {
                    context.HF("@affectedrows", "1");
                    context.gH();
                }
            }
        }

        //This method applies pagination (if enabled)
        public void ExecuteLegacy(ActionContext actionContext)
        {
            //Set iteratorId
            String iteratorId = "JSON-" + ConnectionHelper.Rj(actionContext, schema);
            schema.OL("iteratorid", iteratorId);

            bool pagingDefault = (this.query != null) && (this.query.Ip() != ContextInfo.UserDefined) && (this.query.Ip() != ContextInfo.Procedure) && (!this.query.Im());
            paged = StringUtil.fG(schema.uu("enablepaging"), pagingDefault);

            //Get previously-used state and determine if we can reuse it
            StateStore stateStore = (StateStore)actionContext.uF("statestore");
            StateEntry state = (StateEntry)stateStore.Fv(iteratorId);
            // Reuse works as in ExecuteCurrent, but a finished reader also reports any pending
            // operation.
            if ((state != null) && (state.j != null) && !(paged))
            {
                reader = state.j;
                if (reader.gY())
                {
                    FetchRows(schema, StringUtil.fc(schema.uu("pagesize"), 1000));
                }
                else
                {
                    // When the saved reader has no more rows, the operation held under "getop" is
                    // passed to WriteErrorInfo. After JsonPendingOperation.Reset its Operation is
                    // null, and it is skipped.
                    JsonPendingOperation pending = (JsonPendingOperation)stateStore.Fv("getop");
                    if ((pending != null) && (pending.Operation != null))
                    {
                        WriteErrorInfo(pending.Operation);
                    }
                }
                return;
            }

            if (paged)
            {
                schema.OL("pushrowsnext", "FALSE");
            }
            else
            {
                schema.OL("pushrowsnext", "TRUE");
                // When paging is off, CommonSettings.S runs and a true result turns on
                // pusherrorsinresultset; paged runs skip this step.
                bool pushErrors = CommonSettings.S(context, schema, uriSeparator, wildcardChar);
                if (pushErrors)
                {
                    schema.OL("pusherrorsinresultset", "TRUE");
                }
            }

            //Send the COLUMNS command
            if (this.query == null)
            {
                context.sY(new RowSink(), schema, this);
            }
            else if (this.query.Im())
            {
                //Build the columns for virtual tables
                bool fromJsonPath = (schema.ug("repeatelement") == 0) && (!(StringUtil.Jf(schema.uu("jsonpath"))));
                if (fromJsonPath)
                {
                    int index = 0;
                    string[] arrrepeatelementsFromJSONpath = StringUtil.aV(schema.uu("jsonpath"), true, ";");
                    foreach (string element in arrrepeatelementsFromJSONpath)
                    {
                        schema.su("repeatelement", element, index);
                        ++index;
                    }
                }

                //Get table DDL from RSB
                String virtualTable = null;
                if ((this.query.II() != null) && (this.query.II().YN() != null))
                {
                    virtualTable = this.query.II().YN().i();
                }
                else
                {
                    virtualTable = this.query.YZ();
                }
                virtualTable += ".rsb";

                // Return table DDL as COLUMNS
                if (!(StringUtil.Jf(virtualTable)))
                {
                    schema.OL("@info", "");
                    HttpRequest[] definitions = context.sA(virtualTable, schema, null);
                    RowList outputs = new RowList();
                    foreach (HttpRequest item in definitions)
                    {
                        if ((item.uu("info:type") != null) && (item.uu("info:type").Equals("output")))
                        {
                            outputs.Add(item);
                        }
                    }
                    Columns = new HttpRequest[outputs.U()];
                    for (int index = 0; index < outputs.U(); ++index)
                    {
                        Columns[index] = (HttpRequest)outputs.a(index);
                    }
                }
                else
                {
                    throw new ConnectorException("JSONProviderError", "Failed to get columns for table.");
                }

                ExecuteJson(context, Columns, schema, this);
            }
            else
            {

                //Get the columns
                ColumnSource tableSource = this.query.Yg();
                ErrorTableRef table = tableSource.YN();
                schema.OL("query:table", table.i());
                DocumentSource jsonanalyze = null;
                try
                {
                    // The catch wraps and rethrows only when jsonformat is JSONROWS; other formats
                    // continue with jsonanalyze null. So the direct-mode branch below reads
                    // jsonanalyze only after a lookup that did not throw.
                    jsonanalyze = ConnectionHelper.l(actionContext, table.i(), true);
                }
                catch (Exception se)
                {
                    // Check for Direct Mode
                    if (StringUtil.fd(schema.uu("jsonformat"), "JSON").ToUpper().Equals("JSONROWS"))
                    {
                        throw new OperationException(se);
                    }
                    else
                    {
                        jsonanalyze = null;
                    }
                }

                // Determine the type of the model used
                Boolean isrelationalmodel = false;
                string model = "";
                // A table-level datamodel takes priority over the connection's DataModel. In both
                // cases only RELATIONAL, in any letter case, selects the relational branch.
                if (!(StringUtil.Jf(schema.uu("datamodel"))))
                {
                    model = StringUtil.fd(schema.uu("datamodel"), "DOCUMENT");
                    isrelationalmodel = model.ToUpper().Equals("RELATIONAL");
                }
                else
                {
                    model = StringUtil.fd(connection.qN("DataModel"), "DOCUMENT");
                    isrelationalmodel = model.ToUpper().Equals("RELATIONAL");
                }

                // Determine whether the input URI is a linked virtual table or not
                String discoveredmtd = JsonOps.GetRootTableName(schema, null);

                //Direct mode handling (just handle this on an if/else basis where the rest of what this method does is the non-direct mode value)
                if (StringUtil.fd(schema.uu("jsonformat"), "JSON").ToUpper().Equals("JSONROWS"))
                {
                    //Set execution properties
                    schema.OL("columnspath", jsonanalyze.Ys("columnspath"));
                    schema.OL("columnnamepath", jsonanalyze.Ys("columnnamepath"));
                    schema.OL("rowspath", jsonanalyze.Ys("rowspath"));
                    schema.OL("rowvaluepath", jsonanalyze.Ys("rowvaluepath"));

                    //Update parameters according to user-provision paths if we have them
                    if (StringUtil.Jf(schema.uu("columnspath")))
                    {
                        string[] elements = StringUtil.aV(schema.uu("jsonpath"), true, ";");
                        if (elements != null)
                        {
                            foreach (string bh in elements)
                            {
                                if (bh.StartsWith("column:"))
                                {
                                    schema.OL("columnspath", PathUtil.B(bh, "column:".Length));
                                }
                                else if (bh.StartsWith("columnname:"))
                                {
                                    schema.OL("columnnamepath", PathUtil.B(bh, "columnname:".Length));
                                }
                                else if (bh.StartsWith("row:"))
                                {
                                    schema.OL("rowspath", PathUtil.B(bh, "row:".Length));
                                }
                                else if (bh.StartsWith("rowvalue:"))
                                {
                                    schema.OL("rowvaluepath", PathUtil.B(bh, "rowvalue:".Length));
                                }
                                else
                                {
                                    schema.OL("rowspath", bh);
                                }
                            }
                        }
                    }
                }
                //Not a direct mode query (direct mode does not have multiple tables)
                else
                {
                    if (isrelationalmodel)
                    {
                        // Determine if we are using a child virtual table or parent virtual table, etc

                        string parent = "";
                        string child = "";
                        string jptmp = "";
                        string tpath = "";

                        // For "A.B.C", d is 3 and child is "C"; rt is 1, so parent is "A" and
                        // jptmp is "B.C", and because rt < d, tpath is Substring(2, 1) = "B". For
                        // "A.B", rt equals d and tpath stays empty. With no dot or only a leading
                        // dot, all four stay empty.
                        int d = table.i().LastIndexOf('.');
                        if (d > 0)
                        {
                            child = table.i().Substring(d + 1);
                            int rt = table.i().IndexOf('.');
                            parent = table.i().Substring(0, rt);
                            jptmp = table.i().Substring(rt + 1);
                            if (rt < d)
                            {
                                tpath = table.i().Substring(rt + 1, d - rt - 1);
                            }
                        }
                        String childjsonpath = null;
                        String childparenttablename = null;
                        String childparenttablepath = null;
                        try
                        {
                            // Parent table name is combined (only have to check child name)
                            // child would be BUYERS.jsonpath
                            if (!(StringUtil.Jf(child)))
                            {
                                jsonanalyze = ConnectionHelper.l(actionContext, child, false);
                            }
                            // Get child elements
                            childjsonpath = jsonanalyze.Ys("jsonpath");
                            childparenttablename = jsonanalyze.Ys("parenttablename");
                            childparenttablepath = jsonanalyze.Ys("parenttablepath");
                            // Check if the user has used the .jsonpath ending in the name
                            if ((childjsonpath != null) && (!(StringUtil.Jf(child))) && (childjsonpath.EndsWith(child)))
                            {
                                parent = "";
                                jptmp = "";
                            }
                        }
                        catch (Exception xe)
                        {
                            jsonanalyze = null;
                        }
                        // Check for parent names
                        // parent would be TRANSACTIONS.BUYERS.jsonpath
                        if ((!(StringUtil.Jf(parent))) && (StringUtil.Jf(childjsonpath)))
                        {
                            try
                            {
                                jsonanalyze = ConnectionHelper.l(actionContext, parent, false);
                                childjsonpath = jsonanalyze.Ys("jsonpath");
                            }
                            catch (Exception xe)
                            {
                                jsonanalyze = null;
                            }
                            if (StringUtil.Jf(childjsonpath))
                            {
                                childjsonpath = schema.uu("jsonpath");
                            }
                            if (StringUtil.Jf(childjsonpath))
                            {
                                throw new ConnectorException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
                            }
                            String childJSONPath = JsonOps.ResolveRepeatPath(schema, childjsonpath, discoveredmtd, parent, jptmp, model);
                            // With a resolved path "R" and tpath "B", parenttablepath becomes
                            // "R.B"; without a middle part it is just "R".
                            if (StringUtil.Jf(tpath))
                            {
                                schema.OL("parenttablepath", childJSONPath);
                            }
                            else
                            {
                                schema.OL("parenttablepath", childJSONPath + "." + tpath);
                            }
                        }
                        else
                        {
                            // if jsonpath is blank here, it can be added from the 'jsonpath' value set at the table level by the user.
                            if (StringUtil.Jf(childjsonpath))
                            {
                                childjsonpath = schema.uu("jsonpath");
                            }

                            // The parent table name and path from the child lookup override schema
                            // only when they are present.
                            if (!(StringUtil.Jf(childparenttablename)))
                            {
                                schema.OL("parenttablename", childparenttablename);
                            }
                            if (!(StringUtil.Jf(childparenttablepath)))
                            {
                                schema.OL("parenttablepath", childparenttablepath);
                            }

                            JsonOps.ResolveRepeatPath(schema, childjsonpath, discoveredmtd, parent, jptmp, model);
                        }
                    }
                    else
                    {
                        // Document model specifies relationships in the repeatelement and should be specified via this mechanism

                        // Determine if we are using a child virtual table or parent virtual table, etc
                        String parent = "";
                        String childtabledotpath = "";

                        // Only the first dot splits the name: for "A.B.C", parent is "A" and
                        // childtabledotpath is "B.C".
                        int r = table.i().IndexOf('.');
                        bool tablenameishypernorm = false;
                        String childjsonpath = null;
                        if (r > 0)
                        {
                            parent = table.i().Substring(0, r);
                            childtabledotpath = table.i().Substring(r + 1);
                        }
                        try
                        {
                            // Get child elements
                            if (!(StringUtil.Jf(parent)))
                            {
                                jsonanalyze = ConnectionHelper.l(actionContext, parent, false);
                            }
                            childjsonpath = jsonanalyze.Ys("jsonpath");
                            // Set only when the Ys read succeeds. When parent is empty, the
                            // earlier table-level document is read, so this can be true without
                            // any parent lookup.
                            tablenameishypernorm = true;
                        }
                        catch (Exception se)
                        {
                            jsonanalyze = null;
                        }
                        // Fall back to the table-level JSONPath.
                        if (StringUtil.Jf(childjsonpath))
                        {
                            childjsonpath = schema.uu("jsonpath");
                        }

                        if (!(StringUtil.Jf(parent)))
                        {
                            // With a parent part, a failed lookup and no fallback jsonpath produce
                            // the invalid-vertical-table error. The second check can then fire
                            // only when the lookup succeeded but neither it nor the schema gave a
                            // jsonpath.
                            if (!(tablenameishypernorm) && StringUtil.Jf(childjsonpath))
                            {
                                throw new ConnectorException("JSONGet", "Invalid vertical table specified for the provided JSONPaths.  The vertical table must start with the last element in the JSONPath.");
                            }
                            if (StringUtil.Jf(childjsonpath))
                            {
                                throw new ConnectorException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
                            }
                        }
                        JsonOps.ResolveRepeatPath(schema, childjsonpath, discoveredmtd, parent, childtabledotpath, model);
                    }
                }

                //If this is a user-defined table, determine whether we need to parse more
                //fields from the provided JSONPath
                IndexedList<string> userDefinedCols = new IndexedList<string>();
                // For a user-defined query, columns whose y() value has a dot past its first
                // character are collected, so "a.b" is included but "a" and ".a" are not. Other
                // queries pass an empty list.
                if (this.query.Ip() == ContextInfo.UserDefined)
                {
                    IRelationalSource source = (IRelationalSource)this.query.Ik();
                    ColumnSet<Column> tableColumns = source.Yr();
                    using (ColumnEnumerator<Column> enumerator = tableColumns.l())
                    {
                        while (enumerator.MoveNext())
                        {
                            Column column = enumerator.Current;
                            if (column.y().IndexOf('.') > 0) // Is an extended column
                            {
                                userDefinedCols.Add(column.y());
                            }
                        }
                    }
                }

                //Send the finalized set of columns into the data pipeline
                ColumnDefinition2[] definitions = ConnectionHelper.M((ConnectionSettings)connection, table.o(), table.V(), table.i());
                this.tableOperation = new Operation(definitions);

                // Same modification rule and deferred affected-rows handling as the static path in
                // ExecuteCurrent.
                bool isModification = (this.query.Ip() == ContextInfo.Update) || (this.query.Ip() == ContextInfo.Upsert) || (this.query.Ip() == ContextInfo.Delete) || (this.query.Ip() == ContextInfo.Insert);
                this.skipAffectedRows = !(isModification);
                ExecuteJsonRows(context, userDefinedCols, this.tableOperation, schema, this);
                if (!(this.skipAffectedRows))
                {
                    context.HF("@affectedrows", "1");
                    context.gH();
                }
            }
        }


        /// <summary>
        /// Runs for each row received, and every call ends with context.gH(). With paging on, a row
        /// reaches resultWriter.e only when resultWriter.Q accepts it; a null resultWriter skips
        /// this step.
        /// </summary>
        public void OnRowReceived(HttpRequest row)
        {
            //Handle pagination
            if (paged)
            {
                if (resultWriter != null)
                {
                    bool matched = resultWriter.Q(row);
                    if (matched)
                    {
                        resultWriter.e(row);
                    }
                }
            }

            // Do the @affectedrows logic deferred so that we can avoid push tables if necessary
            if (!(this.skipAffectedRows))
            {
                // Only the first row while an affected-rows result is owed gets inspected. If it
                // carries @affectedrows, a copy from context.gv() takes the row's values through
                // Tn, with gc(true) applied when row.gE() holds. Next, @affectedrows "1" is
                // emitted, and then the copy goes through Tn into context.gN().
                String affectedRows = row.uu("@affectedrows");
                if (!(StringUtil.Jf(affectedRows)))
                {
                    HttpRequest copy = context.gv();
                    if (row.gE())
                    {
                        copy.gc(true);
                    }
                    StringUtil.Tn(row, copy, false);
                    context.HF("@affectedrows", "1");
                    context.gH();
                    StringUtil.Tn(copy, context.gN(), false);
                }
                // Set whether or not the first row carried @affectedrows. This stops later rows
                // from being checked and stops the post-execution emission as well.
                this.skipAffectedRows = true;
            }
            context.gH();
        }
    }
}
