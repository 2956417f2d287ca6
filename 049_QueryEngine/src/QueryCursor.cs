/*
 * Runs one query step against a remote provider and exposes the rows through the base cursor's
 * open, fetch, count and close hooks. QueryCursor.OpenState picks a statement for the step's
 * field: a pivot or unpivot rewrite, a nested join, a table-valued call, a sub-query or plain
 * pushed text. It then sends that statement either to PushQueryToProvider or to ExecuteCommand.
 * ExecuteCommand can short-cut to an empty metadata-only result, or split the query into several
 * slices. SlicedResultSet chains SliceWorker blocks, runs each block's slices one after another or
 * on threads through SliceQueue, and reads the collected rows back one worker at a time. FetchNext
 * reads rows only after CloseState has set seekMode, and each later call returns the next row.
 */
namespace QueryEngine {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using System.Threading;

    /// <summary>
    /// Cursor over a DbConnection2 result. The base class drives it through ResolveColumns,
    /// OpenState, FetchNext, CountRows and CloseState.
    /// </summary>
    internal class QueryCursor : QueryExecutor2 <DbConnection2>{
        /// <summary>
        /// Provider used for pushed queries when the mode is not Delegated, and for unmarked
        /// sub-query nodes in every mode.
        /// </summary>
        private BaseProvider serverInstance;
        private ExecModelBase connection;
        /// <summary>
        /// True when the requested mode is ExecMode.Delegated; ExecuteCommand then sends plain
        /// queries to the connection's executor instead of serverInstance.
        /// </summary>
        private bool useExecutor;
        /// <summary>
        /// Read once from the connection setting SettingKey.SlicingAsync (default false), and
        /// passed into every ValueNode built by FetchNext.
        /// </summary>
        private bool asyncEnabled;
        /// <summary>
        /// Gate for FetchNext: rows are returned only while this is true. CloseState and
        /// CountRemainingRows set it, and FetchNext clears it when it runs out of rows.
        /// </summary>
        private bool seekMode = false;

        internal QueryCursor(BaseProvider pushedServices, ExecModelBase pushedConnection, QueryField pushedCommand, ExecMode requestedBehavior, ScopeFlag reentrecyMonitor)
            : base (pushedCommand, requestedBehavior, reentrecyMonitor) {

                    this.serverInstance = pushedServices;
                    this.connection = pushedConnection;
                    this.useExecutor = requestedBehavior == ExecMode.Delegated;
                    // The slicing setting is read at construction, so a later change to the
                    // connection setting does not affect this cursor.
                    this.asyncEnabled = pushedConnection.GetConnection().Gy(SettingKey.SlicingAsync, false);

        }

        /// <summary>
        /// Column metadata comes straight from the opened result; no copy or filtering happens
        /// here.
        /// </summary>
        protected override ColumnMetadata[] ResolveColumns(DbConnection2 table, ExecutionContext contextCommand) {
            ColumnMetadata[] result = table.HK();
            return result;
        }

        /// <summary>
        /// A null table is ignored, so release can run even when OpenState failed before producing
        /// a result.
        /// </summary>
        protected override void ReleaseState(DbConnection2 table) {
            bool isNotNull = (table != null);
            if (isNotNull) {
                table.HH();
            }
        }

        /// <summary>
        /// Chooses a statement to push from the shape of pushedCommand, then runs it. Sort spec set
        /// means pivot or unpivot. Parent field set means a join. Group spec means a table-valued
        /// call. A nested query means a sub-query. A pushedBehavior of 2 is the schema-only mode
        /// and can be switched on here.
        /// </summary>
        protected override DbConnection2 OpenState(ExecutionContext context, QueryField pushedCommand, ColumnMetadata[] namedValues, IRowVisitor pushedParameters, int pushedBehavior) {
            string msg = ExecModel.TraceEnabled ? "Composing query to push into '" + this.serverInstance + "'" : "";
            bool isSimpleCount = false;
            ColumnSource stmtToPush = null;
            bool isNotNull;
            // Pivot and unpivot: the first generated slice is rewritten by context.Gr with the
            // output column names, because the pivot needs the full list of names.
            if (pushedCommand.GetSortSpec() != null) { //is a pivot/unpivot (bifurcation is strongly required). 
                stmtToPush = context.Gl(this.useExecutor, pushedCommand, this.connection.GetConnection())[0].Z();

                // May return null when no star projection is found, in which case Gr gets null
                // names.
                string[] columnNames = this.ResolveOutputNames(stmtToPush.GetTableSources(), pushedCommand, context, namedValues, pushedParameters);
                stmtToPush = context.Gr(stmtToPush, pushedCommand, columnNames);

                isNotNull = stmtToPush != null && ExecModel.TraceEnabled;
                if (isNotNull) {
                    msg = "*** Construct and execute internal " + (pushedCommand.GetSortSpec().t() == PivotKind.Pivot ? "pivot" : "unpivot")+" query ***\n\t"+ stmtToPush;
                }
            }
            else { //standard query
                // Joins: a column name with the fixed prefix below marks a pushed join, and leaves
                // stmtToPush null so ExecuteCommand handles it; other joins take the first
                // generated slice as the statement.
                isNotNull = pushedCommand.GetParentField() != null;
                if (isNotNull) {
                    string nickName = pushedCommand.GetColumnName();
                    isNotNull = !IdentifierComparer.IsNullOrEmpty(nickName) && nickName.StartsWith("mj1234567890");
                    if (isNotNull) {
                        isSimpleCount = true;
                    }
                    else {
                        stmtToPush = context.Gl(this.useExecutor, pushedCommand, this.connection.GetConnection())[0].Z();
                    }

                    msg = ExecModel.TraceEnabled ? ( isSimpleCount ? "*** Pushing join ***" : "*** Executing nested join ***") : msg;
                } 
                else { 
                    // Table-valued call: nothing is composed here, and ExecuteCommand runs the
                    // command itself.
                    isNotNull = pushedCommand.HasGroupSpec();
                    if (isNotNull) {
                        //nothing to sent to context
                        msg = ExecModel.TraceEnabled ? "*** Executing TVF-query ***" : msg;
                    }
                    else {
                        // Sub-query: the nested query is pushed directly. If context.wI reports an
                        // empty result for it, the behavior is forced to 2 so only metadata is
                        // fetched.
                        stmtToPush = pushedCommand.GetNestedQuery();
                        isNotNull = stmtToPush != null;

                        if (isNotNull) {
                            msg = ExecModel.TraceEnabled ? "*** Executing sub-query ***\n\t" + stmtToPush : msg;

                            isNotNull = (pushedBehavior != 2);
                            if (isNotNull) {//only considered when original mode is not CCmdBehavior.SCHEMA_ONLY
                                // context.wG is called before context.wI, and wI's answer is the
                                // one that can switch the behavior to schema-only.
                                context.wG(pushedCommand);
                                isNotNull = context.wI(pushedCommand);
                                if (isNotNull) {
                                    pushedBehavior = 2;
                                    msg = ExecModel.TraceEnabled ? "*** Executing sub-query (schema-only detected) ***\n\t" + stmtToPush : msg;
                                }
                            }                        
                        }
                    }
                }
            }

            DbConnection2 result = null;
            System.Exception exceptionOccurred = null;
            try {
                ExecModel.TraceEnter(msg);
                // Only QueryBlock, WrappedQuery and CompositeNode statements go through
                // PushQueryToProvider. Other statement types, and a null statement, fall back to
                // ExecuteCommand on the original command.
                result = stmtToPush != null && (stmtToPush is QueryBlock || stmtToPush is WrappedQuery || stmtToPush is CompositeNode) ?
                    this.PushQueryToProvider(stmtToPush, pushedParameters, pushedBehavior, context) : this.ExecuteCommand(pushedCommand, context, pushedBehavior);
            }
            catch (System.Exception e) {
                // The exception is recorded only so the finally block can hand it to TraceExit; it
                // is rethrown unchanged.
                exceptionOccurred = e;
                throw;
            }
            finally {
                ExecModel.TraceExit(exceptionOccurred, result);
            }

            return result;
        }

        /// <summary>
        /// Returns the output column names for a pivot or unpivot, or null when no star or
        /// projection is involved. A name repeated without regard to case raises an
        /// ambiguous-column error.
        /// </summary>
        private string[] ResolveOutputNames(ColumnList<ColumnBase> outPutColumns, QueryField pushedCommand, ExecutionContext context, ColumnMetadata[] namedValues, IRowVisitor pushedParameters) {
            //check if it's required to check the metadata (whether projection is not complete: i.e. there is argument that contains * (Select * From [some_table-expression]))
            bool hasAsterisk = (pushedCommand.GetSortSpec().t() == PivotKind.Pivot);
            // Pivot always counts as starred. Otherwise the loop stops at the first
            // ColumnProjection or column named "*".
            if (!hasAsterisk) {
                using (ItemSequence<ColumnBase> it = outPutColumns.n()) {
                    while (it.MoveNext()) {
                        ColumnBase e = it.Current;
                        if (e is ColumnProjection || IdentifierComparer.NamesEqual(e.h(), "*")) {
                            hasAsterisk = true;
                            break;
                        }
                    }
                }
            }

            ColumnMetadata[] cols = null;
            // A plain field reads metadata from the connection. Any other field is re-opened
            // through OpenState in mode 2, using a copy built from the same parts with a null
            // GroupClause as the last argument, and the columns are taken from that result.
            if (hasAsterisk) {
                bool isNotNull = pushedCommand.IsPlainField();
                if (isNotNull) {
                    cols = connection.GetConnection().yN(pushedCommand.GetSchemaName(), pushedCommand.GetTableName(), pushedCommand.GetColumnName());
                }
                else {
                    QueryField itemCmd = new QueryField(pushedCommand.GetSchemaName(), pushedCommand.GetTableName(), pushedCommand.GetColumnName(), pushedCommand.GetAlias(),  pushedCommand.GetTableRef(), pushedCommand.GetParentField(), pushedCommand.GetNestedQuery(), pushedCommand.GetGroupSpec(), pushedCommand.GetAggregateSpec(), (GroupClause)null);
                    DbConnection2 res = this.OpenState(context, itemCmd, namedValues, pushedParameters, 2); //execute in metadata mode
                    cols = res.HK();
                }
            }

            bool isNotNullAndRefined = (cols != null);
            string[] result;
            if (isNotNullAndRefined) {
                result = new string[cols.Length];
                HashSet<string> dupes = new HashSet<string>();
                for (int i = 0; i < cols.Length; i++) {
                    ColumnMetadata hm = cols[i];

                    // A column's table name wins over its display name when it is set. For
                    // example, metadata "Amount" then "amount" gives dupky "amount" twice, so the
                    // second column throws.
                    string name = IdentifierComparer.IsNullOrEmpty(hm.GetTableName()) ? hm.GetDisplayName() : hm.GetTableName();
                    string dupky = name.ToLower();
                    if (dupes.Contains(dupky)) {
                        QueryBinder.ThrowAmbiguousColumn(name, new QueryField(pushedCommand.GetSortSpec().E()));
                    }
                    dupes.Add(dupky);
                    result[i] = name;
                }
            }
            else {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Runs the command as pushed text. Dummy and VALUES fields are answered locally. An
        /// expected-empty result may skip the provider entirely. Several slices become a
        /// SlicedResultSet. A single slice may be repeated vertically. Otherwise it is a plain
        /// execution.
        /// </summary>
        private DbConnection2 ExecuteCommand(QueryField pushedCommand, ExecutionContext context, int pushedBehavior) {
            // These two short cuts return before any slices are generated or any request is
            // logged.
            if (DummyRowSource.IsDummyField(pushedCommand)) {
                return DummyRowSource.CreateDefault();
            }
            if (ValuesRowSet.IsValuesQuery(pushedCommand)) {
                return ValuesRowSet.Create(pushedCommand.GetGroupSpec());
            }

            IConnectionSettings remoteServer = connection.GetConnection();
            // context.Gl produces one or more SQL slices. Later code reads slices[0], so at least
            // one slice is expected.
            SqlText[] slices = context.Gl(this.useExecutor, pushedCommand, remoteServer);

            bool isNotNull;
            // When an empty result is expected, a plain field gets a StaticResult built from
            // catalog metadata and no query is sent. Other fields still run, but with behavior 2.
            if (context.wI(pushedCommand)) {
                isNotNull = pushedCommand.IsPlainField();
                if (isNotNull) {
                    if (ExecModel.TraceEnabled) {
                        string msg = slices.Length > 1 ? "!!! Sliced pushed query suppressed because the empty resultset is expected. Metadata request only !!!" :
                            "!!! Pushed query suppressed because the empty resultset is expected. Metadata request only !!! -> \n\t" + slices[0].Z();
                        ExecModel.TraceMessage(msg);
                    }
                    return CreateEmptyResult(NameValueHelper.ConvertAll(remoteServer.yN(pushedCommand.GetSchemaName(), pushedCommand.GetTableName(), pushedCommand.GetColumnName())));
                }

                pushedBehavior = 2; // CCmdBehavior.SCHEMA_ONLY
                if (ExecModel.TraceEnabled) {
                    string msg = "!!! Pushed query assigned with CCmdBehavior.SCHEMA_ONLY because the empty resultset is expected !!! -> \n\t" + slices[0].Z();
                    ExecModel.TraceMessage(msg);
                }
            }


            // Parameters and the refresh flag are taken once and shared by every path below,
            // including every slice.
            DataValueCollection parameters = context.wA(pushedCommand);
            bool IsRefresh = context.wr(pushedCommand);

            DbConnection2 result;
            // Each slice's ColumnSource becomes a child of one ListNode. CreateSlicedResult hands
            // those children to SlicedResultSet, which runs them and merges their rows.
            if (slices.Length > 1) { //slicing required
                CompositeNode united = new ListNode();
                
                if (ExecModel.TraceEnabled) {
                    ExecModel.TraceMessage("*** Sliced! Composing united resultset with ");
                }

                for(int index = 0; index < slices.Length; index++)  {
                    SqlText hm = slices[index];
                    if (ExecModel.TraceEnabled) {
                        Console.Out.WriteLine("\t\tslice ("+ index + ") >>> "+ hm.B());
                    }
                    united.AddChild(hm.Z());
                }

                result = this.CreateSlicedResult(united, parameters, pushedBehavior, context, IsRefresh);
            }
            else { //slicing not required
                // Vertical slicing is attempted only for a single slice in a non-schema-only
                // request, when the plan's cardinality for this command is a PlanCardinality that
                // reports IsRepeated.
                if (pushedBehavior != 2) { //slicing not required and optimized result set is requested, then try to slice the pushed query vertically
                    object recoveredObject = context.co().el().co(pushedCommand);
                    bool isSliceVerticallySelect = (recoveredObject is PlanCardinality) && ((PlanCardinality)recoveredObject).IsRepeated();
                    if (isSliceVerticallySelect) {
                        // The RepeatNode is given the plan's repeat count and holds the single
                        // slice as its only child.
                        CompositeNode united = new RepeatNode(((PlanCardinality)recoveredObject).GetRepeatCount());
                        united.AddChild(slices[0].Z());
                        if (ExecModel.TraceEnabled) {
                            ExecModel.TraceMessage("*** Slicing the pushed query vertically *** -> \n\t" + slices[0].Z());
                        }
                        DbConnection2 sliced = this.SliceVertically(united, parameters, pushedBehavior, context, IsRefresh);
                        // A null from SliceVertically means the repeated form was not available.
                        // Execution then continues with the plain path below, after the warning
                        // trace.
                        if (sliced != null) {
                            return sliced;
                        }
                        ExecModel.TraceMessage("*** (Warning!) Slicing the pushed query vertically did not succeed *** -> \n\t" + slices[0].Z());
                    }
                }

                // plain execution 
                ExecRequest ess = connection.CreateExecRequest(context.co().ey(), slices[0], context.co().er());
                if (ExecModel.TraceEnabled) {
                    ColumnSource dig = slices[0].Z();
                    string digItPls = dig == null ? slices[0].g() : dig.ToString();
                    ExecModel.TraceMessage("*** Pushed query " + (pushedBehavior == 2 ? "(schema only) " : "") + "*** -> \n\t" + digItPls);
                }
                connection.LogQuery(ess);

                isNotNull = IsRefresh;
                if (isNotNull) {
                    result = connection.ExecuteQuery(ess, parameters, pushedBehavior);
                }
                else {
                    // Non-refresh execution goes to the connection's executor in Delegated mode,
                    // and otherwise to the provider this cursor was built with.
                    BaseProvider worker = (this.useExecutor) ? this.connection.GetExecutor() : this.serverInstance;

                    // For a table-valued call, a native query column marks the request with
                    // KV(true) and uses the normal worker. Otherwise, when the server's Vz("",
                    // false) check is false, a FallbackExecutor runs it synchronously and returns
                    // at once.
                    isNotNull = pushedCommand.HasGroupSpec(); // TVF execution detected
                    if(isNotNull) {
                        isNotNull = QueryBinder.IsNativeQueryColumn(pushedCommand);
                        if (isNotNull) {
                            ess.KV(true);
                        }
                        else if (!remoteServer.Vz("", false)) {
                            FallbackExecutor forInstances = new FallbackExecutor(remoteServer, remoteServer.HN());
                            //for schema request execute it synchronously
                            result = forInstances.ExecuteQuery(ess, parameters, pushedBehavior);
                            return result;
                        }
                    }

                    // Reached for non-TVF commands, native TVF columns, and TVFs whose server
                    // check passed.
                    result = worker.ExecuteQuery(ess, parameters, pushedBehavior);
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps metadata in a row-less result; pseudo columns are removed by StaticResult.
        /// </summary>
        private DbConnection2 CreateEmptyResult(ColumnMetadata[] emptyColumns) {
            DbConnection2 result = new StaticResult(emptyColumns);
            return result;
        }
          
        private DbConnection2 CreateSlicedResult(CompositeNode united, DataValueCollection injectOverThis, int pushedBehavior, ExecutionContext context, bool IsRefresh) {
            // The sliced result runs its first worker's slices at once through MoveToFirstSlice,
            // so any slice execution errors surface here rather than on the first fetch.
            DbConnection2 result = new SlicedResultSet(united.GetChildren(), this.serverInstance, this.connection, injectOverThis, pushedBehavior, context, IsRefresh);
            ((SlicedResultSet) result).MoveToFirstSlice();
            return result;
        }

        /// <summary>
        /// Wraps the RepeatNode as SQL text and asks the plan component to execute it; a null
        /// return tells ExecuteCommand to fall back.
        /// </summary>
        private DbConnection2 SliceVertically(CompositeNode united, DataValueCollection injectOverThis, int pushedBehavior, ExecutionContext context, bool IsRefresh) {
            SqlText hm = new SqlText((IQueryNode)united);
            ExecRequest ess = this.connection.CreateExecRequest(context.co().ey(), hm, null);
            DbConnection2 result = context.co().el().Y(ess, injectOverThis, pushedBehavior, this.connection, this.connection.GetConnection());
            return result;
        }

        /// <summary>
        /// Gets the statement's FilterWalker from the context and binds it with the context's
        /// values; null passes through unchanged.
        /// </summary>
        private FilterWalker BindParameters(ColumnSource mayberessubmed, ExecutionContext context) {
            FilterWalker parameters = context.wl(mayberessubmed);
            FilterWalker result;
            bool isNotNull = parameters != null;
            if (isNotNull) {
                parameters.Bind(context);
            }
            result = parameters;
            return result;
        }

        /// <summary>
        /// Same as BindParameters but fills the walker from the given row visitor instead of
        /// binding from the context.
        /// </summary>
        private FilterWalker ApplyParameters(ColumnSource mayberessubmed, ExecutionContext context, IRowVisitor pushedParameters) {
            
            FilterWalker parameters = context.wl(mayberessubmed);
            FilterWalker result;
            bool isNotNull = parameters != null;
            if (isNotNull) {
                parameters.ApplyRows(pushedParameters);
            }
            result = parameters;
            return result;
        }

        /// <summary>
        /// Reports the SlicingAsync setting read at construction.
        /// </summary>
        protected bool IsPushdownEnabled() {
            return this.asyncEnabled;
        }

        /// <summary>
        /// Sends a composed statement to the provider. Its column references are copied into a
        /// fresh DataValueCollection, and the routing depends on IsSpecialScan and on whether the
        /// statement is a marked SubqueryNode.
        /// </summary>
        protected DbConnection2 PushQueryToProvider(ColumnSource pushedStatement, IRowVisitor pushedParameters, int pushedBehavior, ExecutionContext context) {
            DataValueCollection netParameters = new DataValueCollection();
            // Each ColumnRef of the statement becomes one DataValue built from its X, L and g
            // parts, in enumeration order.
            using (ItemSequence<ColumnRef> it = ((IQueryNode)pushedStatement).f().n()) {
                while (it.MoveNext()) {
                    ColumnRef itPrm = it.Current;
                    DataValue hm = new DataValue(itPrm.X(), itPrm.L(), itPrm.g());
                    netParameters.Add(hm);
                }
            }

            ExecRequest ess = this.connection.CreateExecRequest(context.co().ey(), new SqlText((IQueryNode)pushedStatement), null);
            bool isRefresh = false;

            // Special scans attach bound or applied filter parameters to the request and run as
            // refresh. BindParameters is used when no row visitor was given, ApplyParameters
            // otherwise.
            bool isNotNull = this.IsSpecialScan();
            if (isNotNull) {
                FilterWalker subParameters = (pushedParameters==null) ? this.BindParameters(pushedStatement, context) : this.ApplyParameters(pushedStatement, context, pushedParameters);
                isNotNull = subParameters != null;
                if (isNotNull) {
                    ess.DF(subParameters);
                }
                isRefresh = true;
            } else {
                // An unmarked SubqueryNode bypasses the connection and goes straight to
                // serverInstance with behavior 0. A marked one runs through the connection as
                // refresh.
                isNotNull = pushedStatement is SubqueryNode;
                if (isNotNull) {
                    isNotNull = ((SubqueryNode)pushedStatement).IsMarked();
                    if (!isNotNull) {
                        if (ExecModel.TraceEnabled) {
                            ExecModel.TraceMessage("*** Part of the mocked query pushed directly to provider  -> \n\t" + pushedStatement);
                        }
                        return this.serverInstance.ExecuteQuery(ess, netParameters, 0);
                    }
                    isRefresh = true;
                }
            }

            // Every other statement, including non-subquery statements outside a special scan,
            // runs through the connection with isRefresh false.
            DbConnection2 result = this.connection.ExecuteRequest(ess, netParameters, pushedBehavior, isRefresh);
            return result;
        }


        /// <summary>
        /// Rewinds the result to ResultSetCursor2.NoPosition and turns on seekMode, which FetchNext
        /// needs before it returns any row.
        /// </summary>
        protected override void CloseState(DbConnection2 table) {
            table.Hr(ResultSetCursor2.NoPosition);
            seekMode = true;
        }


        /// <summary>
        /// Returns output filled with the next row's values, or null at the end. The same output
        /// visitor is refilled on each call.
        /// </summary>
        protected override IRowVisitor FetchNext(DbConnection2 table, IRowVisitor output) {
            // A null table, a cleared seekMode or an exhausted result each end the fetch. Ending
            // also clears seekMode, so later calls return null until CloseState or
            // CountRemainingRows sets it again.
            bool hasRow = (table != null && seekMode && table.HP());
            IRowVisitor result;
            if (!hasRow) {
                seekMode = false;
                result = null;
            }
            else {
                ColumnMetadata[] columns = table.HK();
                for (int ndx = 0; ndx < columns.Length; ndx++) {
                    // One ValueNode per column, in metadata order, carrying the column's precision
                    // and the slicing flag.
                    output.bb(new ValueNode(table.HP(ndx), columns[ndx].GetPrecision(), this.asyncEnabled));
                }

                result = output;
            }
            return result;
        }

        /// <summary>
        /// The table must implement ICounter. When Contains(-1) holds, its GetLow value is the
        /// count; otherwise -1 means unknown.
        /// </summary>
        protected override int CountRows(DbConnection2 table) {
            int result;
            bool hasCount = ((ICounter)table).Contains(-1);
            if (hasCount) {
                result = ((ICounter)table).GetLow();
            }
            else {
                result = -1;
            }
            return result;
        }


        /// <summary>
        /// Like CountRows but only for a paused counter. A known count also re-enables seekMode so
        /// fetching can continue.
        /// </summary>
        protected override int CountRemainingRows(DbConnection2 table) {
            int result;

            bool testFirst = ((ICounter)table).IsPaused() && ((ICounter)table).Contains(-1);
            if (testFirst) {
                seekMode = true;
                result = ((ICounter)table).GetLow();
            }
            else {
                result = -1;
            }

            return result;

        }


        /// <summary>
        /// Passes the reentrancy monitor to the result's HH overload.
        /// </summary>
        protected override void ApplyOptions(DbConnection2 table, IStateSink reentrecyMonitor) {
            table.HH(reentrecyMonitor);
        }

        #region private classes

        /// <summary>
        /// Row-less result used for metadata-only answers: HP() is false, every value is null, and
        /// Hm reports zero affected records.
        /// </summary>
        private sealed class StaticResult : DbConnection2 {
            ColumnMetadata[] columns;

            public StaticResult(ColumnMetadata[] columns) {
                this.columns = columns;
                // A null column array becomes an empty array, so HK and Ho never see null.
                bool nullDescr = (columns == null);
                if (nullDescr) {
                    this.columns = new ColumnMetadata[0];
                }
                else { 
                    TypedList<ColumnMetadata> rforAllDescr = new TypedList<ColumnMetadata>();              
                    foreach (ColumnMetadata mayberowid in columns) {
                        // A column is dropped when its IsPseudoColumn facet equals "true" under
                        // identifier comparison. For example, three columns with one pseudo column
                        // leave an array of two.
                        bool isRowidPseudocolumn = IdentifierComparer.NamesEqual(mayberowid.GetFacetValue("IsPseudoColumn"),"true");
                        if (isRowidPseudocolumn) {
                            continue;
                        }
                        rforAllDescr.Add(mayberowid);
                    }

                    // The filtered array replaces the original only when something was removed;
                    // otherwise the caller's array is kept as is.
                    bool pseudoColumnsRemoved = rforAllDescr.CountItems() < this.columns.Length;
                    if (pseudoColumnsRemoved) {
                        this.columns = rforAllDescr.ToTypedArray(typeof(ColumnMetadata));
                    }

                }
            }

            public bool Hr() { return false; }
            public bool HP() { return false; }
            public bool Hr(int recordsOffset) { return false; }
            public void HH() { }

            public ColumnMetadata[] HK() { return this.columns; }
            public object HP(int index) { return null; }
            public object VD(int index, int ndx) { return null;  }
            public int Ho() {  return this.columns.Length; }
            public int Hm() {return 0; } // zero records affected
            public void HH(IStateSink reentrecyMonitor) { }
        }

        #endregion

    }

    /// <summary>
    /// Result that runs a set of query slices in blocks of SliceWorker objects and reads their
    /// collected rows back as one stream, one worker at a time.
    /// </summary>
    internal sealed class SlicedResultSet : DbConnection2 {
        private SliceWorker head;
        private SliceWorker current;
        private ColumnMetadata[] columns;
        private RowMaterializer sliceCfg = null;
        private int readState;

        /// <summary>
        /// When set, non-refresh slices go through connection.ExecuteRequest instead of straight to
        /// the provider.
        /// </summary>
        public static bool ForceRoundTrip = false;
        /// <summary>
        /// Multiplier used by SliceQueue.WaitOn: each wait lap lasts 1 * WaitMillis, so 1000 by
        /// default.
        /// </summary>
        public static int WaitMillis = 1000;

        //this constructor will build (sync-async) multiple resulsets, see method HK.
        public SlicedResultSet(TypedList<ColumnSource> rest, BaseProvider serverInstance, ExecModelBase connection, DataValueCollection parameters, int behavior, ExecutionContext context, bool IsRefresh) {
            this.readState = 1;
            // The RowMaterializer is shared by every worker, and HH clears it.
            this.sliceCfg = new RowMaterializer(context.co());

            // Only the first worker is created with IsFirst true, so only it resolves the key
            // grouping; later workers get it through DetachNext.
            SliceWorker retain = new SliceWorker(serverInstance, connection, parameters, behavior, context, IsRefresh, true);
            this.head = retain;
            using (Cursor2<ColumnSource> it = rest.CreateEnumerator()) {
                while (it.MoveNext()) {
                    ColumnSource next = it.Current;
                    // When a worker is full, a new worker is chained after it and takes the slice.
                    // For example, with a limit of 10, 23 slices fill workers of 10, 10 and 3.
                    bool isNotNull = retain.AddQuery(next);
                    if (!isNotNull) {
                        retain = retain.SetNext(new SliceWorker(serverInstance, connection, parameters, behavior, context, IsRefresh, false));
                        retain.AddQuery(next);
                    }
                }
            }
        }


        public bool Hr() {
            return false;
        }

        /// <summary>
        /// Advances within the current worker. When that worker is drained, it moves to the next
        /// worker and processes its slices, until a row is found or the chain ends.
        /// </summary>
        public bool HP() {
            while (current != null) {
                if (current.MoveNextResult()) {
                    return true; 
                }

                if (!MoveToNextSlice()) {
                    return false; // the table is empty
                }
            }

            return false;
        }

        /// <summary>
        /// Only offset -1 is supported. It restarts from the head worker and re-runs its slices if
        /// needed; any other offset returns false.
        /// </summary>
        public bool Hr(int recordsOffset) {
            return (recordsOffset == -1) ? MoveToFirstSlice() : false;
        }

        /// <summary>
        /// Clears the shared materializer and every worker's collected rows. The next ProcessSlices
        /// on a worker whose once flag is false then runs its slices again.
        /// </summary>
        public void HH() {
            this.sliceCfg.Clear();
            SliceWorker iterAll = head;
            while (iterAll != null) {
                iterAll.Reset();
                iterAll = iterAll.GetNext();
            }
        }

        /// <summary>
        /// Columns come from the head worker and are cached on first call. They are null until the
        /// head has collected at least one result.
        /// </summary>
        public ColumnMetadata[] HK() {
            bool isNotNull = columns != null;
            ColumnMetadata[] result;
            if (isNotNull) {
                result = columns;
            }
            else {
                columns = head.GetColumns();
                result = columns;
            }
            return result;
        }

        public object HP(int ndx) { 
            object result = current.GetValue(ndx); return result;
        }

        /// <summary>
        /// The second index is not used; the value comes from the current row by column index only.
        /// </summary>
        public object VD(int ndx, int i) {
            object result = current.GetValueAt(ndx, i);
            return result;
        }

        /// <summary>
        /// Counts only the cached columns, so it reports 0 until HK has been called.
        /// </summary>
        public int Ho() {
            int result = this.columns == null ? 0 : this.columns.Length;
            return result;
        }

        public int Hm() {
            int rows = 0;
            SliceWorker breathFirst = head;
            while (breathFirst != null) {
                rows = breathFirst.GetResultCount();
                breathFirst = breathFirst.GetNext();
            }
            int result = rows;
            return result;
        }

        public void HH(IStateSink reentrecyMonitor) {
            SliceWorker iterAll = head;
            while (iterAll != null) {
                iterAll.ApplySort(reentrecyMonitor);
                iterAll = iterAll.GetNext();
            }
        }

        /// <summary>
        /// Processing the head runs its slices, unless it already holds results or earlier found
        /// none. It then resets its read position.
        /// </summary>
        public bool MoveToFirstSlice() {
            current = head;
            bool result = head != null && head.ProcessSlices(this.sliceCfg);
            return result;
        }

        /// <summary>
        /// The drained worker's rows are dropped before moving on, so only one worker's rows are
        /// held at a time. DetachNext also passes the key grouping forward.
        /// </summary>
        public bool MoveToNextSlice() {
            current.ClearResults();
            current = current.DetachNext();
            bool result = current != null && current.ProcessSlices(this.sliceCfg);
            return result;
        }

        /// <summary>
        /// Holds up to maxSliceTasks slices, runs them synchronously or on threads, and keeps the
        /// materialized rows plus a read position over them.
        /// </summary>
        private sealed class SliceWorker {
            private ExecutionContext context;
            private ExecModelBase connection;
            private BaseProvider serverInstance;
            private DataValueCollection parameters;
            private int behavior;
            private TypedList<ColumnSource> acceptedSlices = new TypedList<ColumnSource>();
            private TypedList<IRowVisitor> results = new TypedList<IRowVisitor>();
            private ColumnMetadata[] columns;
            private SliceWorker next;
            private bool IsRefresh;
            private bool async;
            /// <summary>
            /// Index of the current row in results. -1 means before the first row, and
            /// ProcessSlices resets it to -1.
            /// </summary>
            private int onQueueRead = -1;
            /// <summary>
            /// Set when a run collected no rows, so later ProcessPending calls skip re-running
            /// slices that gave nothing.
            /// </summary>
            private bool once = false;
            /// <summary>
            /// 1 marks a hidden (key) column and 0 any other. Null means rows are appended without
            /// key grouping.
            /// </summary>
            private int[] keyToGroup = null;
            private bool setKeyToGroup = false;
            /// <summary>
            /// Per-worker slice limit. Settings can override the default of 10, and a value of 0 or
            /// less removes the limit.
            /// </summary>
            private int maxSliceTasks = 10;
            private bool trowsOutOfRange;                
            public SliceWorker(BaseProvider serverInstance, ExecModelBase connection, DataValueCollection parameters, int behavior, ExecutionContext context, bool IsRefresh, bool IsFirst) {
                this.connection = connection;
                this.serverInstance = serverInstance;
                this.parameters = parameters;
                this.behavior = behavior;
                this.context = context;
                this.IsRefresh = IsRefresh;
                // Only the first worker computes keyToGroup; the flag is cleared after the
                // computation.
                this.setKeyToGroup = IsFirst;                    

                ExecSettings fbm = this.connection.GetSettings();
                bool notNull = fbm != null;

                if (notNull) {
                    // Threaded execution and the block size come from the connection's settings.
                    // Without settings the worker runs synchronously with blocks of 10.
                    this.async = fbm.IsStrict();
                    this.maxSliceTasks = fbm.GetMaxDepth();
                }

                // Read from the server setting ThrowsKeyNotFound (default false); it decides
                // whether KeyNotFoundError failures in a slice are rethrown or skipped.
                this.trowsOutOfRange = this.connection.GetConnection().Vz("ThrowsKeyNotFound", false);
                this.next = null;
            }

            /// <summary>
            /// Builds the key map from the hidden columns of the first result. It keeps the map
            /// only if walking the statement's chain of primary fields finds the same number of
            /// hidden columns in catalog metadata.
            /// </summary>
            private void ResolveKeyGroups(ColumnSource pushedSchema) {
                bool choice = this.setKeyToGroup;
                if (!choice) {
                    return;
                }
                
                // For example, columns [id hidden, name] give keyToGroup [1, 0] and totKey 1.
                this.keyToGroup = new int[this.columns.Length];

                int totKey = 0;


                for (int ndx = 0; ndx < this.columns.Length; ndx++) {
                    bool isKey = this.columns[ndx].IsHidden();
                    if (isKey) {
                        this.keyToGroup[ndx] = 1;
                        totKey++;
                    }
                }


                // With no hidden columns there is nothing to group by, and the map is dropped.
                choice = !(totKey > 0);
                if (!choice) {
                    int totKeyCheck = 0;
                    QueryField statement_mayBeASelectInTheChainOfNestedSelects = pushedSchema.GetPrimaryField();
                    IConnectionSettings RMServer = this.connection.GetConnection();
                    // Each field without a table reference is looked up in the catalog and its
                    // hidden columns are counted. A field with a table reference moves the walk to
                    // that reference's q() field.
                    while (statement_mayBeASelectInTheChainOfNestedSelects != null) {
                        choice = statement_mayBeASelectInTheChainOfNestedSelects.HasTableRef();
                        if (!choice) {//may be a simple column
                            ColumnMetadata[] descriptor = RMServer.yN(statement_mayBeASelectInTheChainOfNestedSelects.GetSchemaName(), statement_mayBeASelectInTheChainOfNestedSelects.GetTableName(), statement_mayBeASelectInTheChainOfNestedSelects.GetColumnName());

                            foreach (ColumnMetadata hm in descriptor) {
                                bool isKey = hm.IsHidden();
                                if (isKey) {
                                    totKeyCheck++;
                                }
                            }
                        }

                        statement_mayBeASelectInTheChainOfNestedSelects = statement_mayBeASelectInTheChainOfNestedSelects.HasTableRef() ? statement_mayBeASelectInTheChainOfNestedSelects.GetTableRef().q() : null;
                    }

                    // A count mismatch, such as 1 hidden column in the result but 2 in the
                    // catalog, drops the map, so rows are then fully united.
                    choice = totKey != totKeyCheck;
                    if (choice) this.keyToGroup = null;
                }
                else {
                    this.keyToGroup = null;
                }
                this.setKeyToGroup = false;
            }

            /// <summary>
            /// Runs one slice, or returns null when it fails with KeyNotFoundError and the server
            /// is not set to throw it. Callers treat null as a slice with no rows.
            /// </summary>
            private DbConnection2 ExecuteSlice(ColumnSource itemQuery, int qMOffset) {
                ExecRequest subSlice = this.connection.CreateExecRequest(context.co().ey(), new SqlText((IQueryNode)itemQuery), context.co().er());
                DbConnection2 pushedSlice;
                bool cond;

                try {
                    cond = this.IsRefresh;
                    if (cond) { 
                        pushedSlice = this.connection.ExecuteQuery(subSlice, this.parameters, this.behavior);
                    }
                    else {
                       // Refresh slices use connection.ExecuteQuery. Otherwise ForceRoundTrip
                       // chooses between connection.ExecuteRequest and a direct provider call.
                       pushedSlice = SlicedResultSet.ForceRoundTrip ? this.connection.ExecuteRequest(subSlice, this.parameters, this.behavior, false) : this.ExecuteDirect(subSlice, qMOffset++);                            
                    }
                }
                catch(SinkException sre) {
                    bool outRangeExceptionDetected = StringUtil.HO(sre, typeof(KeyNotFoundError));
                    // Any other SinkException, or a key error when trowsOutOfRange is set, is
                    // rethrown to the caller.
                    cond = !outRangeExceptionDetected || this.trowsOutOfRange;
                    if (!cond) {
                        return null; // index out of range suressed on flow
                    }
                    else { //cond true
                        throw sre;                        
                    }
                }

                return pushedSlice;
            }

            /// <summary>
            /// Appends one slice result's rows to results. The first result also fixes the column
            /// metadata and the key grouping. The slice result is closed in the finally block
            /// whether or not reading succeeds.
            /// </summary>
            private void CollectRows(ColumnSource pushedSlice, DbConnection2 pushedResult, RowMaterializer injectOverSelectFragment) {
                try {
                    // Only the first result a worker sees sets the columns, so later slices are
                    // read with that metadata.
                    bool isNotNull = this.columns == null;
                    if (isNotNull) {
                        this.columns = pushedResult.HK();
                        this.ResolveKeyGroups(pushedSlice);

                        isNotNull = ExecModel.TraceEnabled;
                        if (isNotNull) {
                            isNotNull = this.keyToGroup != null;
                            if (isNotNull) {
                                TextBuilder fUnion = new TextBuilder(); 
                                for (int ndx = 0; ndx < columns.Length; ndx++) {
                                    bool cond = columns[ndx].IsHidden();
                                    if (cond) {
                                        cond = fUnion.k() > 0;
                                        if (cond) fUnion.NV("|");
                                        fUnion.NV(columns[ndx].GetDisplayName());
                                    }
                                }
                                System.Console.Out.WriteLine("*** Sliced result set will be grouped by key value: " + fUnion + " ***");
                            }
                            else {
                                System.Console.Out.WriteLine("*** Sliced result set will be fully united [unknown key value to group by] ***");
                            }
                        }

                    }

                    // With a key map, the materializer may return null for a row it considers a
                    // repeat, and that row is skipped. Without one, every row is kept.
                    while (pushedResult.HP()) {
                        IRowVisitor datarow;
                        if (this.keyToGroup != null) {
                            datarow = injectOverSelectFragment.i(pushedResult, this.keyToGroup);
                            isNotNull = (datarow == null);
                            if (isNotNull) {
                                // dupe omitted
                                continue;
                            }
                        }
                        else {
                            datarow = injectOverSelectFragment.d(pushedResult);
                        }

                        this.results.Add(datarow);
                    }
                }
                finally {
                    pushedResult.HH();
                }
            }

            /// <summary>
            /// Runs the accepted slices one by one in list order, collecting each non-null result
            /// before starting the next.
            /// </summary>
            private void ProcessSynchronously(RowMaterializer injectOverSelectFragment) {
                int qMOffset = 0;
                while (qMOffset < this.acceptedSlices.CountItems()) {
                    ColumnSource pushedSlice = this.acceptedSlices.GetAt(qMOffset);
                    DbConnection2 pushedResult = ExecuteSlice(pushedSlice, qMOffset);

                    bool notSchemaOnly = pushedResult != null;
                    if (notSchemaOnly) {
                        this.CollectRows(pushedSlice, pushedResult, injectOverSelectFragment);
                    }

                    qMOffset++;
                }
            }

            /// <summary>
            /// Starts one thread per accepted slice, then collects finished slices in the order
            /// they complete rather than slice order. Every failure is gathered, and after all
            /// tasks have been drained they are raised together as one exception.
            /// </summary>
            private void ProcessAsynchronously(RowMaterializer injectOverSelectFragment) {
                SliceWorker.SliceQueue aqueue = new SliceWorker.SliceQueue();
                int qMOffset = 0;
                //ordering the use of external ("available") threads
                while (qMOffset < this.acceptedSlices.CountItems()) {
                    // Every task is registered with the queue before any result is read, so
                    // DequeueResult's pending count covers all of them.
                    aqueue.StartTask(new SliceWorker.SliceTask(qMOffset, this.acceptedSlices.GetAt(qMOffset), this));
                    qMOffset++;
                }

                TypedList<System.Exception> myCollectedExceptions = null;

                // The loop ends only when DequeueResult returns null, which happens after all
                // started tasks have been taken. An error therefore does not stop the draining.
                while (true) {
                    try {
                        SliceWorker.SliceTask slice = aqueue.DequeueResult();
                        bool merge = slice == null;
                        if (merge) { break; }

                        bool errorHandling = (slice.GetError() != null);
                        if (errorHandling) {
                            // A task's stored error is thrown here so the catch below records it
                            // the same way as a failure in CollectRows.
                            throw slice.GetError();
                        }

                        if (slice.GetResult() != null) {
                            CollectRows(slice.GetQuery(), slice.GetResult(), injectOverSelectFragment);
                        }
                    } 
                    catch (System.Exception e) {
                        bool errorHandling = (myCollectedExceptions == null);
                        if (errorHandling) {
                            myCollectedExceptions = new TypedList<System.Exception>();
                        }
                        myCollectedExceptions.Add(e);
                    }
                }

                // The combined message lists each error's Message, or its ToString when Message is
                // null, with each entry followed by a newline.
                bool errors = myCollectedExceptions != null;
                if (errors) {
                    TextBuilder merge = new TextBuilder();
                    using (Cursor2<System.Exception> it = myCollectedExceptions.CreateEnumerator()) {
                        while (it.MoveNext()) {
                            System.Exception e = it.Current;
                            string sorted = e.Message;
                            merge.NV(sorted == null ? e.ToString() : sorted).NV("\n");
                        }
                    }

                    throw new System.Exception(merge.ToString());
                }

            }

            /// <summary>
            /// Runs this worker's slices only when it holds no rows and has not already found them
            /// empty. Rows already collected are not fetched again.
            /// </summary>
            private void ProcessPending(RowMaterializer injectOverSelectFragment) {
                bool ready = (this.results.CountItems() <= 0 && !this.once);
                if (!ready) {
                    return;
                }
                
                bool isNotNull;
                isNotNull = ExecModel.TraceEnabled;
                if (isNotNull) { ExecModel.TraceMessage("*** Slicing " + (this.async ? "asynchronously" : "synchronously") + " ***"); }

                isNotNull = this.async;
                if (isNotNull) {
                    ProcessAsynchronously(injectOverSelectFragment);
                }
                else {
                    this.ProcessSynchronously(injectOverSelectFragment);
                }
                // For example, if all slices return zero rows, once becomes true and the worker is
                // not re-run. If rows arrived, a later ClearResults allows another run.
                this.once = (results.CountItems() == 0); // next calls to ProcessPending will not have any effect if the slices' executions returns an empty result set
            }

            /// <summary>
            /// Sends the slice straight to serverInstance with the worker's parameters and
            /// behavior, tracing the slice index first.
            /// </summary>
            private DbConnection2 ExecuteDirect(ConnectionHandle pushedStatement, int ndx) {
                bool isNotNull = ExecModel.TraceEnabled;
                if (isNotNull) {
                    ExecModel.TraceMessage("*** Pushed query slice (" + ndx + ") *** "+ pushedStatement.Ke().k().B());
                }
                DbConnection2 hm = this.serverInstance.ExecuteQuery(pushedStatement, this.parameters, this.behavior);
                return hm;
            }

            //reset metadata
            public void ClearResults() {
                this.results.Clear();
            }
            
            /// <summary>
            /// Links the new worker and returns it, so the constructor can keep appending at the
            /// tail.
            /// </summary>
            public SliceWorker SetNext(SliceWorker pushedSubPartRow) {
                this.next = pushedSubPartRow;
                SliceWorker result = this.next;
                return result;
            }

            //have the next descriptor of what in the chain
            public SliceWorker GetNext() {
                SliceWorker result = this.next;
                return result;
            }

            /// <summary>
            /// Returns false without adding when the worker already holds maxSliceTasks slices and
            /// the limit is positive; the caller then starts a new worker.
            /// </summary>
            public bool AddQuery(ColumnSource pushedSlice) {
                bool result;
                bool cond = (this.maxSliceTasks > 0 && this.acceptedSlices.CountItems() >= this.maxSliceTasks);
                if (cond) {
                    result = false; //current block is full
                }
                else { //put in queue                   
                    this.acceptedSlices.Add(pushedSlice);
                    result = true;
                }
                return result;
            }

            /// <summary>
            /// Moves the read position forward when another row exists. For example, with 3 rows it
            /// succeeds for positions 0, 1 and 2 and then returns false.
            /// </summary>
            public bool MoveNextResult() {
                int mayBeNext = this.onQueueRead + 1;
                bool result;
                bool cond = mayBeNext >= this.results.CountItems();
                if (cond) {
                    result = false;
                }
                else {
                    this.onQueueRead++;
                    result = true;
                }
                return result;
            }

            //flushes acceptedSlices immediatelly and injects a new records into this.results
            public bool ProcessSlices(RowMaterializer injectOverSelectFragment) {
                ProcessPending(injectOverSelectFragment);
                // cleanning old state
                this.onQueueRead = -1;
                // Processing errors propagate as exceptions, so a normal return always reports
                // true.
                bool result = true;
                return result;
            }

            public void Reset() {
                this.ClearResults();
            }

            public ColumnMetadata[] GetColumns() {
                ColumnMetadata[] result = this.columns;
                return result;
            }

            public void ApplySort(IStateSink reentrecyMonitor) {
                
            }

            /// <summary>
            /// Reads a column value from the row at the read position. A position at or past the
            /// row count yields null instead of an error.
            /// </summary>
            public object GetValue(int ndx) {
                object result;
                bool cond = (this.onQueueRead >= this.results.CountItems());
                if (!cond) {
                    result = this.results.GetAt(this.onQueueRead).Fc(ndx).wN();
                }
                else {
                    result = null;
                }
                return result;
            }

            public object GetValueAt(int ndx, int i) {
                object result = this.GetValue(ndx);
                return result;
            }

            public int GetResultCount() {
                int result = this.results.CountItems();
                return result;
            }

            /// <summary>
            /// Copies this worker's key map to the next worker before returning it. Workers created
            /// after the first thus group by the same keys without resolving them again.
            /// </summary>
            public SliceWorker DetachNext() {
                bool stepNext = this.next != null;
                if (stepNext) {
                    this.next.keyToGroup = this.keyToGroup;
                }
                SliceWorker result = this.next;
                return result;
            }

            /// <summary>
            /// One slice run on its own thread. It stores either the result or the exception and
            /// then reports itself to the queue.
            /// </summary>
            private sealed class SliceTask {
                int offset;
                ColumnSource pushed;
                SliceWorker context;
                DbConnection2 result = null;
                System.Exception runException = null;
                SliceWorker.SliceQueue queue;

                public SliceTask(int offset, ColumnSource pushed, SliceWorker context) {
                    this.offset = offset;
                    this.pushed = pushed;
                    this.context = context;
                }

                /// <summary>
                /// Exceptions are caught so the task is queued in every case. Otherwise
                /// DequeueResult would wait forever for a task that never reports.
                /// </summary>
                public void Run() {
                    try {
                        this.result = this.context.ExecuteSlice(this.pushed, this.offset);
                    }
                    catch (System.Exception e) {
                        this.runException = e;
                    }
                    // The queue must have been set through SetQueue before Run starts; StartTask
                    // does this before starting the thread.
                    queue.EnqueueResult(this);
                }

                public System.Exception GetError() {
                    System.Exception result = this.runException;
                    return result;
                }

                public ColumnSource GetQuery() {
                    ColumnSource result = this.pushed;
                    return result;
                }

                public DbConnection2 GetResult() {
                    DbConnection2 result = this.result;
                    return result;
                }

                public void SetQueue(SliceWorker.SliceQueue main) {
                    this.queue = main;
                }
            }

            /// <summary>
            /// Counts started tasks and hands finished ones to the consumer under one lock, using
            /// Monitor wait and pulse.
            /// </summary>
            private sealed class SliceQueue {

                object queueMutex = new object(); //use to protect the monitor
                int pendingTasks = 0;
                Queue<SliceWorker.SliceTask> queue = new Queue<SliceWorker.SliceTask>();
                private static void WaitOn(object mutex, int timeOutMillis) {
                    // The timeout argument is multiplied by WaitMillis, so a call with 1 waits at
                    // most 1000 by default before the caller re-checks the queue.
                    int waitLapStruct = timeOutMillis * SlicedResultSet.WaitMillis;
                    Monitor.Wait(mutex, waitLapStruct);
                }
                private static void PulseOn(object mutex) {
                    Monitor.Pulse(mutex);
                }

                /// <summary>
                /// The pending count is raised under the lock before the thread starts. A task that
                /// finishes at once is therefore already counted when it is dequeued.
                /// </summary>
                public void StartTask(SliceWorker.SliceTask job) {
                    job.SetQueue(this);
                    bool loked = false;
                    // Each task gets a new dedicated thread, so one block of slices starts as many
                    // threads as it has slices.
                    Thread worker = new Thread(new ThreadStart(job.Run));
                    try {
                        // The lockTaken form of Monitor.Enter lets the finally block release the
                        // lock only when it was actually acquired.
                        Monitor.Enter(queueMutex, ref loked);
                        this.pendingTasks++;
                    }
                    finally {
                        if (loked) {
                            Monitor.Exit(queueMutex);
                        }
                    }
                    worker.Start();
                }

                /// <summary>
                /// Returns the next finished task, waiting if none is ready yet, or null once every
                /// started task has been taken. For example, with 3 started tasks the fourth call
                /// returns null.
                /// </summary>
                public SliceWorker.SliceTask DequeueResult() {
                    bool loked = false;
                    try {
                        Monitor.Enter(queueMutex, ref loked);
                        bool errorWhenTasksRemains = this.pendingTasks <= 0;
                        if (errorWhenTasksRemains) {
                            return null;
                        }
                        try {
                            // Monitor.Wait releases the lock while waiting, which lets
                            // EnqueueResult add a task. The loop re-checks the queue after each
                            // pulse or timeout.
                            while (this.queue.Count == 0) {
                                WaitOn(queueMutex, 1);
                            }
                            return this.queue.Dequeue();
                        }
                        finally {
                            // The count drops once for each task handed out, so the null result
                            // marks the end of all started tasks.
                            this.pendingTasks--;
                        }
                    }
                    finally {
                        if (loked) {
                            Monitor.Exit(queueMutex);
                        }
                    }
                }

                public void EnqueueResult(SliceWorker.SliceTask job) {
                    bool loked = false;
                    try {       
                        Monitor.Enter(queueMutex, ref loked);
                        this.queue.Enqueue(job);
                        // The pulse wakes one waiting consumer, which then finds the queue
                        // non-empty and dequeues this task.
                        PulseOn(queueMutex);
                    }
                    finally {
                        if (loked) {
                            Monitor.Exit(queueMutex);
                        }
                    }
                }
            }
        }
    }
}
