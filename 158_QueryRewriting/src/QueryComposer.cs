/*
 * Produces the data reader for each table source of a join node. It chooses between pushing a
 * composed query, a pivot or unpivot rewrite, a CTE or sub-query, a table-valued function and a
 * nested join. CreateState builds a trace message and an optional query, and RunTraced wraps them
 * in a QueryExecutionState. That state's Execute runs under TraceInvoker and dispatches to
 * ComposeSource for composed statement trees, or to ExecuteSource for plain mapped tables. The
 * FetchRow, paging and disposal overrides then read from the returned reader and share the hasRows
 * flag. Mode 2 marks a schema-only request that wants columns and no rows.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
    internal class QueryComposer : JoinNodeBase<DataReaderWrapper> {
        /// <summary>
        /// In-process data source: ExecuteSource uses it when the join is not cross-source, and
        /// ComposeSource runs mockable queries on it with mode 0.
        /// </summary>
        private InnerModel innerModel;

        private IConnectionFactory connectionFactory;

        /// <summary>
        /// True only for JoinKind.CrossSource. It is passed to plan.dH and to AdaptiveCursor, and
        /// it makes ExecuteSource take its executor from connectionFactory.CreateExecutor instead
        /// of innerModel.
        /// </summary>
        private bool useExecutor;

        /// <summary>
        /// Read once at construction from the connection, defaulting to false, and handed to every
        /// ConstantCell that FetchRow builds.
        /// </summary>
        private bool enforceColumnSize;

        /// <summary>
        /// Gate for FetchRow that starts false. DisposeState sets it, and so does GetPageTotal when
        /// the reader is open with no limit. FetchRow clears it when its reader check fails and
        /// then keeps returning null until one of those sets it again.
        /// </summary>
        private bool hasRows = false;

        /// <summary>
        /// factory must be non-null, since GetConnection is called on it here to read the
        /// column-size flag.
        /// </summary>
        internal QueryComposer(InnerModel model, IConnectionFactory factory, MappingSpec table, JoinKind joinKind, CancellationFlag cancellation, bool flag, IExecutionContext context) : base(table, joinKind, cancellation, flag, context) {
            this.innerModel = model;
            connectionFactory = factory;
            useExecutor = joinKind == JoinKind.CrossSource;
            this.enforceColumnSize = factory.GetConnection().dy(ConnectionFlag.EnforceColumnSize, false);
        }

        protected override ColumnDescriptor[] CreateKeyColumns(DataReaderWrapper reader, IQueryPlan plan) {
            ColumnDescriptor[] columns = reader.pd();

            return columns;
        }

        /// <summary>
        /// A null reader is accepted and ignored; only a non-null reader gets pK called.
        /// </summary>
        protected override void ReleaseState(DataReaderWrapper reader) {
            bool isNull = reader == null;

            if (!isNull) {
                reader.pK();
            }
        }

        /// <summary>
        /// Picks one of four branches from the table spec; each branch only sets the trace message
        /// and, where one applies, the query to run. The pivot or unpivot branch builds a rewritten
        /// query and marks it composed, and the nested-join branch either pushes the join with a
        /// null query or takes the plan's first statement. The TVF branch only labels the trace,
        /// and the last branch takes the spec's own sub-query. A null query sends Execute to
        /// ExecuteSource.
        /// </summary>
        protected override DataReaderWrapper CreateState(IQueryPlan plan, MappingSpec table, ColumnDescriptor[] columns, IRowList2 rows, int mode) {
            ErrorSink sink = ExecutionModel.GetStatementState(plan.by().GetStatement());
            string message = "Composing individual query to push";
            bool composed = false;
            bool pushJoin = false;
            SourceItem query = null;
            IColumnInfo info;
            string[] names;
            string alias;
            bool recursive;
            string cteName;
            DataReaderWrapper result;

            if (table.r() != null) {
                info = plan.dH(useExecutor, false, table);
                query = info.bw()[0].B();
                // Column names are resolved before plan.dZ so the rewritten query can use them;
                // names stays null when the select list needs no metadata.
                names = this.ResolvePivotColumnNames(query.GetDefinitionColumns(), table, plan, columns, rows);
                query = plan.dZ(query, table, names);
                composed = true;

                // plan.dZ may return null, in which case the default message stays and Execute
                // falls back to ExecuteSource with the table spec.
                if (query != null) {
                    message = "*** Construct and execute internal " + (table.r().x() == QeB.Pivot ? "pivot" : "unpivot") + " query ***\n\t" + query;
                }
            } else if (table.o() != null) {
                alias = table.M();

                // An alias beginning with the literal prefix mj1234567890, for which
                // IdentifierUtils.j does not hold, selects the pushed-join path; query stays null
                // there, so Execute routes to ExecuteSource.
                if (!IdentifierUtils.j(alias) && alias.StartsWith("mj1234567890")) {
                    pushJoin = true;
                } else {
                    info = plan.dH(useExecutor, false, table);
                    query = info.bw()[0].B();
                }
                
                message = pushJoin ? "*** Pushing join ***" : "*** Executing nested join ***";
            } else if (table.wj()) {
                message = "*** Executing TVF-query ***";
            } else {
                query = table.k();

                if (query != null) {
                    // A CTE query is recognised by its snv type, and its N() result picks the word
                    // recursive or union in the trace text.
                    if ((object)query is snv) {
                        recursive = ((snv)(object)query).N();
                        cteName = ((snv)(object)query).A();
                        message = "Executing " + (recursive ? "recursive " : "union ") + "CTE query of name '" + cteName + "' \n\t" + query;
                    } else {
                        message = "Executing sub-query:\n\t" + query;
                    }

                    // Unless the mode is already 2, the plan is given the table through JX and
                    // then asked through JH; a true answer means the parent query is schema-only,
                    // so this sub-query also runs in mode 2.
                    if (mode != 2) {
                        plan.JX(table);

                        if (plan.JH(table)) {
                            mode = 2;
                            message = "Executing sub-query (schema-only parent query detected):\n\t" + query;
                        }
                    }
                }
            }

            result = RunTraced(sink, message, composed, query, table, rows, mode, plan);

            return result;
        }

        /// <summary>
        /// Copies every argument into a QueryExecutionState so Execute can run as a parameterless
        /// delegate under TraceInvoker.Invoke with the sink as its target.
        /// </summary>
        private DataReaderWrapper RunTraced(ErrorSink sink, string message, bool composed, SourceItem query, MappingSpec table, IRowList2 rows, int mode, IQueryPlan plan) {
            QueryExecutionState state = new QueryExecutionState();
            state.target = sink;
            state.queryText = message;
            state.isJoin = composed;
            state.source = query;
            state.query = table;
            state.parameters = rows;
            state.depth = mode;
            state.context = plan;
            state.owner = this;
            DataReaderWrapper result = TraceInvoker.Invoke(state.target, new TraceInvoker.ResultDelegate(state.Execute));

            return result;
        }

        /// <summary>
        /// Returns the output column names that the pivot or unpivot rewrite needs, or null when
        /// none are needed. Metadata is fetched for every pivot. For an unpivot it is fetched only
        /// when the select list holds a ComputedColumn or a "*" item, so an unpivot selecting plain
        /// names gets null.
        /// </summary>
        private string[] ResolvePivotColumnNames(ColumnCollection<NamedReference> selectList, MappingSpec table, IQueryPlan plan, ColumnDescriptor[] columns, IRowList2 rows) {
            bool needsMetadata = table.r().x() == QeB.Pivot; // pivot?

            if (!needsMetadata) {
                ListEnumerator<NamedReference> enumerator = selectList.N();

                try {
                    while (enumerator.MoveNext()) {
                        NamedReference item = enumerator.get_Current();

                        // One computed or star item is enough, so the loop stops at the first.
                        if ( (object)item is ComputedColumn || IdentifierUtils.C(item.GetName(), "*")) {
                            needsMetadata = true;
                            break;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }

            ColumnDescriptor[] metadata = null;

            if (needsMetadata) {
                // The connection either describes the table directly through Kd, or a copy of the
                // spec is run back through CreateState in mode 2 so that only its columns come
                // back. That nested call goes through RunTraced and Execute like any other source.
                if (IdentifierUtils.q(table)) {
                    metadata = connectionFactory.GetConnection().Kd(table.j(), table.L(), table.M());
                } else {
                    MappingSpec copy = MappingSpec.j(table.j(), table.L(), table.M()).B(table.v()).P(table.q()).j(table.o()).u(table.k()).F(table.i()).o(table.s()).L(null).v();
                    DataReaderWrapper reader = CreateState(plan, copy, columns, rows, 2);
                    metadata = reader.pd();
                }
            }

            string[] names = null;
    
            if (metadata != null) {
                names = new string[metadata.Length];

                System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>();

                for (int index = 0; index < metadata.Length; index++) {
                    ColumnDescriptor column = metadata[index];
                    // A column's name is its base column name, or its native type name when
                    // IdentifierUtils.j holds for the base name.
                    string name = IdentifierUtils.j(column.GetBaseColumnName()) ? column.GetNativeTypeName() : column.GetBaseColumnName();
                    // Duplicates are found case-insensitively: Amount and AMOUNT both give the key
                    // amount, so the second of them throws an ambiguous-column error naming the
                    // alias from table.r().v().
                    string key = name.ToLower();

                    if (seen.Contains(key)) {
                        string pivotAlias = table.r().v();
                        QueryTranslator2.ThrowAmbiguousColumn(name, MappingSpec.P(pivotAlias).v());
                    }

                    seen.Add(key);
                    names[index] = name;
                }
            }

            return names;
        }

        /// <summary>
        /// Shortcut for schema-only requests that returns a ColumnProjection built from the
        /// connection's table description instead of sending the pushed query. It applies only when
        /// IdentifierUtils.q holds for the table, table.i() is null and every item of the first
        /// statement's select list is a NamedExpression; an empty select list also qualifies. Every
        /// other case returns null, and the caller goes on to run the query.
        /// </summary>
        private DataReaderWrapper TryMetadataOnlyResult(ConfigSource config, MappingSpec table, QueryDefinition[] statements, ErrorSink sink) {
            if (!IdentifierUtils.q(table) || table.i() != null) {
                return null;
            }

            ColumnCollection<NamedReference> selectList = statements[0].B().GetDefinitionColumns();
            ListEnumerator<NamedReference> enumerator = selectList.N();

            try {
                while (enumerator.MoveNext()) {
                    NamedReference item = enumerator.get_Current();

                    if (!(item is NamedExpression)) {
                        return null;
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }

            // The conditional binds before Append, so the statement text is appended only to the
            // single-statement warning; with more than one statement the sliced variant is written
            // as it is.
            TraceMessage traceMessage = statements.Length > 1 ? TraceMessage.SlicedPushedQueryReplaced : TraceMessage.PushedQueryReplaced.Append(statements[0].B() + "");
            sink.WriteTraceMessage(traceMessage, TraceSeverity.Warning);
            ColumnDescriptor[] metadata = config.Kd(table.j(), table.L(), table.M());
            DataReaderWrapper result = CreateProjection(config, table, selectList, PairListHelper.ToRecords(metadata));

            return result;
        }

        /// <summary>
        /// Runs a plain table source by trying each outcome in turn and returning the first reader
        /// obtained. The order is: an empty dummy cursor, the sgl/sgD path, a binding held by the
        /// session channel, a metadata-only projection, an adaptive multi-statement cursor, a
        /// vertical slice, and finally the pushed statement itself.
        /// </summary>
        private DataReaderWrapper ExecuteSource(MappingSpec table, IQueryPlan plan, int mode) {
            // A dummy table reference gets an empty dummy cursor unless some plan row for the
            // table satisfies IR; when one does, execution continues below.
            if (DummyTableCursor.IsDummyRef(table)) {
                bool hasRow = false;
                Enumerator2<ITableRow> rowEnumerator = plan.JS(table.v()).M();

                try {
                    while (rowEnumerator.MoveNext()) {
                        ITableRow row = rowEnumerator.get_Current();

                        if (row.IR()) {
                            hasRow = true;
                            break;
                        }
                    }
                } finally {
                    if (rowEnumerator != null) {
                        ((System.IDisposable)rowEnumerator).Dispose();
                    }
                }

                if (!hasRow) {
                    return DummyTableCursor.CreateCursor();
                }
            }

            if (sgl.i(table)) {
                return sgD.N(table.i());
            } else {
                ISqlContext statement = plan.by().GetStatement();

                // A session channel may already hold an object bound under the table name, and
                // that binding is returned as the reader.
                if ((object)statement is ISessionChannel) {
                    IBatchWriter binding = ((ISessionChannel)(object)statement).GetBinding(table.M());

                    if (binding != null) {
                        return binding;
                    }
                }

                ConfigSource config = connectionFactory.GetConnection();
                IColumnInfo info = plan.dH(useExecutor, false, table);
                // The offset from the plan's column info is stored on the base node before any
                // reader is built.
                this.SetOffset(info.bb());
                QueryDefinition[] statements = info.bw();
                ErrorSink sink = ExecutionModel.GetStatementState(plan.by().GetStatement());
        
                if (plan.JH(table) || info.bJ()) { // if IsSchemaOnly OR HasVolatileMetaData, ONLY get columns. NO rows
                    mode = 2;
                    sink.WriteTraceMessage(TraceMessage.PushedQuerySchemaOnly.Append(statements[0].B() + ""), TraceSeverity.Warning);
                }

                // In schema-only mode the metadata shortcut is tried first; if it declines, the
                // query still runs below with mode 2.
                if (mode == 2) {
                    DataReaderWrapper metadataOnly = TryMetadataOnlyResult(config, table, statements, sink);

                    if (metadataOnly != null) {
                        return metadataOnly;
                    }
                }

                // direct sends the command straight to connectionFactory.ExecuteQuery instead of
                // through an executor. The descriptor test below is the same one that guards the
                // slice attempt, so direct is always true whenever a slice is tried.
                bool direct = plan.fT(table) || info.bI();

                if (!direct) {
                    object descriptor = plan.by().GetContext().z(table);
                    direct = descriptor is IndexDescriptor && ((IndexDescriptor)descriptor).mp();
                }

                DataReaderWrapper result;

                // Several statements, or IsSatisfied holding for table.v(), lead to an
                // AdaptiveCursor. If that cursor's pd result is null, a projection built from the
                // connection's table description is returned instead.
                if (statements.Length > 1 || plan.by().IsSatisfied(table.v())) {
                    DataReaderWrapper cursor = new AdaptiveCursor(plan, statements, table, useExecutor, this.innerModel, connectionFactory, mode, direct);

                    if (cursor.pd() == null) {
                        ColumnDescriptor[] metadata = config.Kd(table.j(), table.L(), table.M());
                        result = CreateProjection(config, table, statements[0].B().GetDefinitionColumns(), PairListHelper.ToRecords(metadata));
                    } else {
                        result = cursor;
                    }
                } else {
                    if (mode != 2) {
                        object descriptor = plan.by().GetContext().z(table);

                        if (descriptor is IndexDescriptor && ((IndexDescriptor)descriptor).mp()) {
                            // A SlicingRestrictionRows descriptor gives a KeyedSliceNode over its
                            // rows and the table, and any other qualifying descriptor gives a
                            // SliceNode from its mn result. The first statement becomes the
                            // slice's child and inherits the table's limit under its own
                            // identifier.
                            CompositeNode slice = descriptor is SlicingRestrictionRows ? (CompositeNode)new KeyedSliceNode(((SlicingRestrictionRows)descriptor).GetRows(), table) : new SliceNode(((IndexDescriptor)descriptor).mn());

                            slice.AddChild(statements[0].B());
                            plan.by().GetStatement().SetLimit(statements[0].B().GetIdentifier(), plan.by().GetStatement().GetLimit(table));
                            sink.WriteTraceMessage(TraceMessage.VerticalSliceAttempt.Append(statements[0].B() + ""), TraceSeverity.Info);
                            result = ExecuteSlice(slice, mode, plan, direct);

                            // A null slice result is not an error: a warning is traced and the
                            // normal push below runs.
                            if (result != null) {
                                return result;
                            }

                            sink.WriteTraceMessage(TraceMessage.VerticalSliceFailed.Append(statements[0].B() + ""), TraceSeverity.Warning);
                        }
                    }

                    ISessionChannel command = connectionFactory.CreateExecutableStatement(plan.by().GetStatement(), statements[0], null, plan.by().GetDataSource());
                    SourceItem source = statements[0].B();
                    string text = source == null ? statements[0].F() : source.ToString();

                    // The push trace notes re-entry when direct and a schema-only note when the
                    // mode is 2, and the user connection is applied before either execution path.
                    sink.WriteTraceMessage(TraceMessage.ComposedQueryPush.Append((direct ? TraceMessage.ReenteringExecModel.GetText() : "") + (mode == 2 ? TraceMessage.SchemaOnlyNote.GetText() : "") + TraceMessage.PushSeparator.GetText() + text), TraceSeverity.Info);
                    connectionFactory.ApplyUserConnection(command);

                    if (direct) {
                        result = connectionFactory.ExecuteQuery(command, command.pI(), mode);
                    } else {
                        // Cross-source joins get a fresh executor from the factory; other joins
                        // use innerModel.
                        IDataSource executor = useExecutor ? connectionFactory.CreateExecutor() : this.innerModel;

                        sink.WriteParameters(command);

                        // A table-valued function that is a native query gets its command
                        // rewritten through lw. Otherwise, unless config.dU or command.pR holds, a
                        // function that QMX.W accepts goes to a ChainAwareExecutor, and any other
                        // function must appear in the SupportedTableFunctions list or error 393220
                        // is thrown.
                        if (table.wj()) {
                            bool native = config.dU("", false) || command.pR();

                            if (SqlHelpers.IsNativeQuery(table)) {
                                command.lw(command.pf().s().i(true).G());
                            } else if (!native) {
                                if (QMX.W(table)) {
                                    IDataSource chained = new ChainAwareExecutor(config, new QMX(config, config.Un()));
                                    return chained.ExecuteQuery(command, command.pI(), mode);
                                } else {
                                    string[] supported = config.dg(ConnectionFlag.SupportedTableFunctions, null);
                                    bool found = false;

                                    // The scan stops at the first matching name; a null list
                                    // leaves found false and so leads to the throw.
                                    for (int index = 0; supported != null && index < supported.Length && !found; index++) {
                                        string functionName = supported[index];
                                        found = IdentifierUtils.C(table.M(), functionName);
                                    }

                                    if (!found) {
                                        throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord(393220, "Table value function [" + table.M() + "] is not supported"));
                                    }
                                }
                            }
                        }

                        // When DefaultValues2.F holds for the table parts, a sourceless execution
                        // is tried first; a null result falls through to the normal path.
                        if (DefaultValues2.F(table.j(), table.L(), table.M())) {
                            DataReaderWrapper sourceless = connectionFactory.ExecuteWithoutSource(command, command.pI(), mode);

                            if (sourceless != null) {
                                return sourceless;
                            }
                        } 

                        // A bypass whose B() holds supplies the reader outright. Otherwise the
                        // query runs, and an existing bypass may replace the executed reader, with
                        // the executed one kept when the replacement is null.
                        snH bypass = ExecutionModel.FindBypassResult(command, sink);

                        if (bypass != null && bypass.B()) {
                            result = bypass.A();
                        } else {
                            DataReaderWrapper executed = executor.ExecuteQuery(command, command.pI(), mode);

                            if (bypass == null) {
                                result = executed;
                            } else {
                                DataReaderWrapper replaced = bypass.B(executed);
                                result = replaced == null ? executed : replaced;
                            }
                        }
                    }
                }
                
                return result;
            }
        }

        /// <summary>
        /// Wraps the select list and metadata in a reader that carries columns and no rows, with
        /// the config's QjK filter deciding which columns are skipped.
        /// </summary>
        private DataReaderWrapper CreateProjection(ConfigSource config, MappingSpec table, ColumnCollection<NamedReference> selectList, ColumnDescriptor[] metadata) {
            QjK filter = config.UX().HG();
            DataReaderWrapper projection = new ColumnProjection(table.v(), filter, selectList, metadata);

            return projection;
        }

        /// <summary>
        /// Builds a command for the slice tree with no parameters or data source and lets the
        /// statement context run it with the factory and its connection; a null result tells
        /// ExecuteSource that the slice failed.
        /// </summary>
        private DataReaderWrapper ExecuteSlice(CompositeNode slice, int mode, IQueryPlan plan, bool direct) {
            ISessionChannel command = connectionFactory.CreateExecutableStatement(plan.by().GetStatement(), new QueryDefinition(slice), null, null);
            DataReaderWrapper result = plan.by().GetContext().k(command, mode, connectionFactory, connectionFactory.GetConnection());

            return result;
        }

        /// <summary>
        /// Looks up the plan's sub-query holder for the source and, if there is one, binds it
        /// through E with plan.by(); returns null when the plan has none.
        /// </summary>
        private SubQueryHolder BindSubQueries(SourceItem source, IQueryPlan plan) {
            SubQueryHolder holder = plan.JZ(source);

            if (holder != null) {
                holder.E(plan.by());
            }

            return holder;
        }

        /// <summary>
        /// Same lookup as BindSubQueries, but binds the holder to the given rows through r.
        /// </summary>
        private SubQueryHolder BindSubQueriesToRows(SourceItem source, IQueryPlan plan, IRowList2 rows) {
            SubQueryHolder holder = plan.JZ(source);

            if (holder != null) {
                holder.r(rows);
            }

            return holder;
        }

        /// <summary>
        /// Exposes the column-size flag read at construction.
        /// </summary>
        protected bool IsFeatureActive() {
            return enforceColumnSize;
        }

        /// <summary>
        /// Executes a composed statement tree. When the base node uses hashing, sub-queries are
        /// bound, to the given rows if any, and the command runs recursively. An snl source whose
        /// x() holds and that passes IsMockable runs on innerModel with its parameters traced; for
        /// other snl sources, recursion follows the negation of M(). Other source types stay
        /// non-recursive.
        /// </summary>
        protected DataReaderWrapper ComposeSource(SourceItem source, IRowList2 rows, int mode, IQueryPlan plan) {
            ISessionChannel command = connectionFactory.CreateExecutableStatement(plan.by().GetStatement(), new QueryDefinition(source), null, null);
            bool recursive = false;

            if (UsesHashing()) {
                SubQueryHolder holder = rows == null ? BindSubQueries(source, plan) : BindSubQueriesToRows(source, plan, rows);

                if (holder != null) {
                    command.SetSubQueries(holder);
                }

                recursive = true;
            } else if (source is snl) {
                if (((snl)(object)source).x() && IsMockable(source)) {
                    ErrorSink sink = ExecutionModel.GetStatementState(command);
        
                    sink.WriteTraceMessage(TraceMessage.MockedQueryPushed.Append(source + ""), TraceSeverity.Info);
                    sink.WriteParameters(command);
        
                    // The caller's mode is not passed on; this path always runs with mode 0.
                    return this.innerModel.ExecuteQuery(command, command.pI(), 0);
                }
    
                recursive = !((snl)(object)source).M();
            }

            DataReaderWrapper result;

            // A non-recursive command is marked ExecutedFromTopOfChain and run through
            // ExecuteQuery unless the options' wv holds; in every other case ExecuteRecursive
            // receives it.
            if (!recursive && !connectionFactory.GetOptions().wv()) {
                command.pJ().i("ExecutedFromTopOfChain", true);
                result = connectionFactory.ExecuteQuery(command, command.pI(), mode);
            } else {
                result = connectionFactory.ExecuteRecursive(command, mode, recursive);
            }
    
            return result;
        }

        /// <summary>
        /// A source counts as mockable unless a select item is an ExistsPredicate whose inner
        /// source identifier starts with a hash per StartsWithHash, or is a RoutineReference with a
        /// non-null name. An empty select list counts as mockable.
        /// </summary>
        private bool IsMockable(SourceItem source) {
            ListEnumerator<NamedReference> enumerator = source.GetDefinitionColumns().N();

            try {
                while (enumerator.MoveNext()) {
                    NamedReference item = enumerator.get_Current();

                    if ( (object)item is ExistsPredicate) {
                        // The parent of an ExistsPredicate must be a ColumnReference, otherwise
                        // this cast throws InvalidCastException.
                        ColumnReference reference = (ColumnReference)(object)item.GetParentNode();
                        SourceItem inner = reference.i();

                        if (inner.GetIdentifier() != null && SqlHelpers.StartsWithHash(inner.GetIdentifier().M())) {
                            return false;
                        }
                    }

                    if ( (object)item is RoutineReference) {
                        if (((RoutineReference)(object)item).GetName() != null) {
                            return false;
                        }
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// The reader must be non-null, unlike in ReleaseState; hasRows is re-armed here so that
        /// FetchRow reads again.
        /// </summary>
        protected override void DisposeState(DataReaderWrapper reader) {
            reader.lp(snQ.V);
            hasRows = true;
        }

        /// <summary>
        /// Appends one ConstantCell per column to the caller's row and returns that same row, so a
        /// reader with three columns adds three cells. It returns null and clears hasRows when the
        /// reader is null, hasRows is false, or the reader's pV is false.
        /// </summary>
        protected override IRowList2 FetchRow(DataReaderWrapper reader, IRowList2 row) {
            if (reader == null || !hasRows || !reader.pV()) {
                hasRows = false;
                return null;
            }

            ColumnDescriptor[] columns = reader.pd();

            for (int index = 0; index < columns.Length; index++) {
                row.AddFlattened(new ConstantCell(reader.ln(index), columns[index].GetColumnSize(), enforceColumnSize));
            }

            return row;
        }

        /// <summary>
        /// The reader is cast to IBitSet, so every reader passed here must implement it; -1 stands
        /// for no position.
        /// </summary>
        protected override int GetPagePosition(DataReaderWrapper reader) {
            if (((IBitSet)(object)reader).IsNoLimit(-1)) {
                return ((IBitSet)(object)reader).GetPosition();
            } else {
                return -1;
            }
        }

        /// <summary>
        /// Besides returning the position, an open reader with no limit re-arms hasRows for
        /// FetchRow; any other reader gives -1.
        /// </summary>
        protected override int GetPageTotal(DataReaderWrapper reader) {
            if (((IBitSet)(object)reader).IsOpen() && ((IBitSet)(object)reader).IsNoLimit(-1)) {
                hasRows = true;

                return ((IBitSet)(object)reader).GetPosition();
            } else {
                return -1;
            }
        }

        protected override void SetProjection(DataReaderWrapper reader, IHashSink sink) {
            reader.lg(sink);
        }

        /// <summary>
        /// Reader with column descriptors and no rows: values come back null, the count is the
        /// column count, and the state members report false or do nothing. The constructor matches
        /// select items against the table's metadata, and null metadata gives an empty column
        /// array.
        /// </summary>
        private sealed class ColumnProjection : DataReaderWrapper {
            private ColumnDescriptor[] columns;

            public ColumnProjection(string tableName, QjK filter, ColumnCollection<NamedReference> selectList, ColumnDescriptor[] metadata) {
                this.columns = metadata;

                if (metadata == null) {
                    this.columns = new ColumnDescriptor[0];
                } else {
                    ValueList<ColumnDescriptor> matched = new ValueList<ColumnDescriptor>();
                    int ordinal = 0;

                    for (int index = 0; index < selectList.j(); index++) {
                        NamedReference item = selectList.N(index);
                        ColumnDescriptor[] candidates = metadata;

                        for (int position = 0; position < candidates.Length; position++) {
                            ColumnDescriptor column = candidates[position];

                            // A column for which IdentifierUtils.o holds is skipped when the
                            // filter's N rejects its schema and name.
                            if (IdentifierUtils.o(column) && !filter.N(column.GetSchemaName(), column.GetNativeTypeName())) {
                                continue;
                            }

                            // A named item takes the first matching column under the item's alias
                            // and stops, while a computed or "*" item takes every column that
                            // passes the filter under its own name. With select list [id, *] and
                            // metadata [id, name], the output is id, id, name with ordinals 0, 1
                            // and 2. A name with no match adds nothing.
                            if (IdentifierUtils.C(column.GetNativeTypeName(), item.GetName())) {
                                ErrorInfo info = ErrorInfo.FromErrorData(ordinal++, column.GetSchemaName(), tableName, column.GetNativeTypeName(), item.GetAlias(), column);

                                matched.Add(info);
                                break;
                            } else if ( (object)item is ComputedColumn || IdentifierUtils.C("*", item.GetName())) {
                                ErrorInfo info = ErrorInfo.FromErrorData(ordinal++, column.GetSchemaName(), tableName, column.GetNativeTypeName(), column.GetNativeTypeName(), column);

                                matched.Add(info);
                            }
                        }
                    }

                    // The matched list replaces the raw metadata only when this guard holds;
                    // otherwise the full metadata is kept.
                    if (matched.lK() <= this.columns.Length) {
                        this.columns = matched.D(typeof(ColumnDescriptor));
                    }
                }
            }

            /// <summary>
            /// These members report no state and hold no data, so a consumer sees only the column
            /// list.
            /// </summary>
            public bool IsComplete() {
                return false;
            }

            public bool HasChildren() {
                return false;
            }

            public bool TryApply(int position) {
                return false;
            }

            public void Release() {
            }

            public ColumnDescriptor[] GetItems() {
                return this.columns;
            }

            public object GetValue(int index) {
                return null;
            }

            public object GetValueAt(int index, int length) {
                return null;
            }

            public int GetCount() {
                return this.columns.Length;
            }

            public int GetOffset() {
                return 0;
            }

            public void Bind(IHashSink sink) {
            }
        }

        /// <summary>
        /// Carries CreateState's inputs across the TraceInvoker delegate boundary; owner lets
        /// Execute call the composer's private execution methods.
        /// </summary>
        private sealed class QueryExecutionState {
            public QueryComposer owner;

            public ErrorSink target;

            public string queryText;

            public bool isJoin;

            public SourceItem source;

            public MappingSpec query;

            public IRowList2 parameters;

            /// <summary>
            /// Holds the mode passed in by CreateState, where 2 means schema-only.
            /// </summary>
            public int depth;

            public IQueryPlan context;

            public DataReaderWrapper Execute() {
                DataReaderWrapper result;

                // Without a query only the message is posted. With one, the query is written with
                // the message, enabled through isJoin, which is true only in the pivot or unpivot
                // branch.
                if (source == null) {
                    target.Notify(TraceCategory.EmptyLevelTwo.WithDescription(queryText));
                } else {
                    target.WriteCategoryQuery(source, TraceCategory.EmptyLevelTwo.WithDescription(queryText).WithEnabled(isJoin));
                }

                // Statement trees of the three listed node types are composed and pushed; anything
                // else, including a null query, runs as a mapped table through ExecuteSource.
                result = source != null && (source is SelectStatement2 || source is BinaryOperatorNode || source is CompositeNode) ? this.owner.ComposeSource(source, this.parameters, this.depth, this.context) : this.owner.ExecuteSource(query, this.context, this.depth);

                return result;
            }
        }
    }
}
