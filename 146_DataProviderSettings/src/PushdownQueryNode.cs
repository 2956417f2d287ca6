/*
 * Produces the row reader for one query source by sending a statement to the planner, the stored
 * connection, or the planner's provider source. ExecuteQuery picks the route. QueryCommand,
 * ISelectStatement and ResultUnion statements go through ExecuteJoinSources, and everything else
 * goes through ExecutePushedQuery. ExecutePushedQuery may return an empty metadata-only result,
 * unite several statements in a SlicedResultReader, or run a single statement. Each route runs
 * inside an ExecModel context, which is labelled when tracing is on. After FlagReader sets
 * parametersPending, ReadParameters and AdvancePosition read reader rows back as parameter lists.
 */
namespace DataProviderSettings
{
    using System;
    using System.Data.Common;
    using System.Runtime.CompilerServices;

    internal class PushdownQueryNode : QueryNodeBase<IRowSet>
    {
        private ProviderContext connection;
        private IQueryPlanner planner;
        /// <summary>
        /// This is set only for JoinKind.Remote. It is passed to host.CF, and it makes non-planner
        /// single queries go to the planner's provider source instead of the connection.
        /// </summary>
        private bool useProviderSource;
        /// <summary>
        /// FlagReader and a successful AdvancePosition set this flag. ReadParameters clears it when
        /// no row is left, and that ends the parameter read.
        /// </summary>
        private bool parametersPending = false;

        internal PushdownQueryNode(ProviderContext connection, IQueryPlanner planner, ClientInfo source, JoinKind joinKind, QueryOptions options) : base(source, joinKind, options)
        {
            this.connection = connection;
            this.planner = planner;
            this.useProviderSource = joinKind == JoinKind.Remote;
        }

        protected override ColumnInfo[] ReadColumns(IRowSet reader, ISchemaHost host)
        {
            ColumnInfo[] columns = reader.GetColumns();
            return columns;
        }

        protected override void CloseReader(IRowSet reader)
        {
            // A null reader is accepted and ignored.
            bool flag = reader == null;
            if (!flag)
            {
                reader.CloseSource();
            }
        }

        protected override IRowSet ExecuteQuery(ISchemaHost host, ClientInfo source, ColumnInfo[] columns, int mode)
        {
            // The label stays empty when tracing is off, and the branches below replace it only
            // when tracing is on.
            string context = ExecModel.TracingEnabled ? ("Composing query to push into " + this.connection) : "";
            bool pushJoin = false;
            RestrictionBag statement = null;
            // A non-null source.M() starts the join checks. If the v() text makes StringUtil2.J
            // false and begins with the marker prefix, the source is pushed as is and statement
            // stays null. Otherwise, the select model of the first host.CF statement becomes the
            // statement to test below.
            bool flag = source.M() == null;
            if (!flag)
            {
                string joinText = source.v();
                flag = StringUtil2.J(joinText) || !joinText.StartsWith("mj1234567890");
                if (!flag)
                {
                    pushJoin = true;
                }
                else
                {
                    statement = host.CF(this.useProviderSource, source, this.planner.GetDatabase())[0].AsSelectModel();
                }
                flag = !ExecModel.TracingEnabled;
                if (!flag)
                {
                    context = pushJoin ? "*** Pushing join ***" : "*** Executing nested join ***";
                }
            }
            else
            {
                // Here the source's own h() statement is used. A null statement leads to
                // ExecutePushedQuery.
                statement = source.h();
                flag = (statement == null) || !ExecModel.TracingEnabled;
                if (!flag)
                {
                    context = "*** Executing sub-query ***";
                }
            }
            IRowSet result = null;
            Exception error = null;
            try
            {
                ExecModel.EnterContext(context);
                // Only these three statement types run through ExecuteJoinSources. The pushed-join
                // case and every other statement run as a pushed query built from the source.
                result = ((statement != null) && (((statement is QueryCommand) || (statement is ISelectStatement)) || (statement is ResultUnion))) ? this.ExecuteJoinSources(statement, mode, host) : this.ExecutePushedQuery(source, host, mode);
            }
            catch (Exception exception)
            {
                // The error is kept so that TraceResult in finally records either the failure or
                // the result. The bare throw rethrows the original exception unchanged.
                error = exception;
                throw;
            }
            finally
            {
                ExecModel.TraceResult(error, result);
            }
            return result;
        }

        private IRowSet ExecutePushedQuery(ClientInfo source, ISchemaHost host, int mode)
        {
            ISession session = this.planner.GetDatabase();
            ParsedStatement[] statements = host.CF(this.useProviderSource, source, session);
            ColumnInfo[] columns;
            // When host.He(source) is true, no query runs. Columns are read from the session for
            // the source and wrapped in an empty MaterializedResult, and the trace note differs
            // for one statement versus several.
            bool flag = !host.He(source);
            if (!flag)
            {
                columns = session.GetColumns(source.f(), source.R(), source.v());
                flag = !ExecModel.TracingEnabled;
                if (!flag)
                {
                    string message = (statements.Length <= 1) ? ("!!! Pushed query suppressed because the empty resultset is expected. Metadata request only !!! -> \n\t" + statements[0].AsSelectModel()) : "!!! Sliced pushed query suppressed because the empty resultset is expected. Metadata request only !!!";
                    ExecModel.TraceMessage(message);
                }
                return this.CreateEmptyResult(RowFactory2.b(columns));
            }
            ColumnBinder parameters = host.Hw(source);
            bool usePlanner = host.HQ(source);
            // More than one statement means a sliced query. Each statement's select model is
            // passed to union.y, and the union is read slice by slice through a
            // SlicedResultReader.
            flag = statements.Length <= 1;
            if (!flag)
            {
                ResultUnion union = new ResultUnion();
                flag = !ExecModel.TracingEnabled;
                if (!flag)
                {
                    ExecModel.TraceMessage("*** Sliced! Composing united resultset with ");
                }
                for (int index = 0; index < statements.Length; index++)
                {
                    ParsedStatement slice = statements[index];
                    flag = !ExecModel.TracingEnabled;
                    if (!flag)
                    {
                        // Slice text goes straight to Console.Out, not through
                        // ExecModel.TraceMessage.
                        Console.Out.WriteLine(("\t\tslice (" + index) + ") >>> " + slice.GetStatement());
                    }
                    union.y(slice.AsSelectModel());
                }
                return this.CreateSlicedResult(union, parameters, mode, host, usePlanner);
            }
            flag = !ExecModel.TracingEnabled;
            if (!flag)
            {
                ExecModel.TraceMessage("*** Pushed query " + ((mode == 2) ? "(metadata only)" : "") + "*** -> \n\t" + statements[0].AsSelectModel());
            }
            // A single statement is wrapped and logged first. The planner runs it when
            // host.HQ(source) was true; otherwise the provider source or the connection runs it,
            // depending on useProviderSource.
            IDocumentContext document = this.planner.WrapQuery(host.lr().Bm(), statements[0]);
            this.planner.LogQuery(document);
            if (usePlanner)
            {
                return this.planner.ExecuteQuery(document, parameters, mode);
            }
            ProviderContext target = this.useProviderSource ? this.planner.GetProviderSource() : this.connection;
            return target.ExecuteQuery(document, parameters, mode);
        }

        private IRowSet CreateEmptyResult(ColumnInfo[] columns)
        {
            return new MaterializedResult(columns);
        }

        private IRowSet CreateSlicedResult(ResultUnion union, ColumnBinder parameters, int mode, ISchemaHost host, bool usePlanner)
        {
            // StartFirstSlice runs before the reader is returned. By then the first slice's
            // statements have executed, its rows are buffered, and the columns that GetColumns
            // returns are set.
            SlicedResultReader reader = new SlicedResultReader(union.L(), this.connection, this.planner, parameters, mode, host, usePlanner);
            reader.StartFirstSlice();
            return reader;
        }

        protected IRowSet ExecuteJoinSources(RestrictionBag statement, int mode, ISchemaHost host)
        {
            // Parameters are built from the statement's values, each copied into a ColumnValue
            // from its L(), v() and d(). The statement must be a CommandBase, or the casts throw
            // InvalidCastException.
            ColumnBinder parameters = new ColumnBinder();
            using (RowValueEnumerator<ValueExpression> values = ((CommandBase)statement).J().M())
            {
                ValueExpression value;
                while (values.MoveNext())
                {
                    value = values.get_Current();
                    ColumnValue item = new ColumnValue(value.L(), value.v(), value.d());
                    parameters.Add(item);
                }
            }
            IDocumentContext document = this.planner.WrapQuery(host.lr().Bm(), new ParsedStatement((CommandBase)statement));
            bool pushed = false;
            // An IPushdownCapable statement whose G() is false runs on the connection with mode 0,
            // whatever mode was requested. When G() is true, it goes to the planner with pushed
            // set to true. Any other statement goes to the planner with pushed false.
            if (statement is IPushdownCapable)
            {
                if (!((IPushdownCapable)statement).G())
                {
                    return this.connection.ExecuteQuery(document, parameters, 0);
                }
                pushed = true;
            }
            return this.planner.Execute(document, parameters, mode, pushed, host.lt(), null);
        }

        protected override void FlagReader(IRowSet reader)
        {
            // The return value is discarded; the call is made only for its effect on the reader.
            // Parameter reading is then armed.
            reader.IsColumnNull(ReaderFlag.W);
            this.parametersPending = true;
        }

        protected override INodeList ReadParameters(IRowSet reader, INodeList parameters)
        {
            // While pending, each call consumes one reader row and appends one ParameterEntry per
            // column, pairing the value with the column's b() value. When no row is left, pending
            // is cleared and null is returned.
            if ((reader != null) && (this.parametersPending && reader.MoveNext()))
            {
                ColumnInfo[] columns = reader.GetColumns();
                for (int index = 0; index < columns.Length; index++)
                {
                    parameters.HU(new ParameterEntry(reader.GetValue(index), columns[index].b()));
                }
                return parameters;
            }
            this.parametersPending = false;
            return null;
        }

        protected override int GetPosition(IRowSet reader)
        {
            // The reader must implement IIndexer. -1 means no position and is returned whenever
            // xQ(-1) is false.
            return (((IIndexer) reader).xQ(-1) ? ((IIndexer) reader).UD() : -1);
        }

        protected override int AdvancePosition(IRowSet reader)
        {
            // Parameter reading is re-armed and UD() returned only when both Ue() and xQ(-1) hold;
            // otherwise the result is -1.
            if (((IIndexer) reader).Ue() && ((IIndexer) reader).xQ(-1))
            {
                this.parametersPending = true;
                return ((IIndexer) reader).UD();
            }
            return -1;
        }

        protected override void ApplyReadOptions(IRowSet reader, IWriterSink sink)
        {
            reader.SetState(sink);
        }

        /// <summary>
        /// A result with columns but no rows. MoveNext is false, values are null and the counts are
        /// zero, so GetColumns is the only informative member. A null column array becomes an empty
        /// one, and columns that pass the IsPseudoColumn test are left out.
        /// </summary>
        private sealed class MaterializedResult : IRowSet
        {
            private ColumnInfo[] columns;

            public MaterializedResult(ColumnInfo[] columns)
            {
                this.columns = columns;
                if (columns == null)
                {
                    this.columns = new ColumnInfo[0];
                }
                else
                {
                    RowList<ColumnInfo> visibleColumns = new RowList<ColumnInfo>();
                    ColumnInfo[] allColumns = columns;
                    for (int index = 0; index < allColumns.Length; index++)
                    {
                        ColumnInfo column = allColumns[index];
                        if (StringUtil2.S(column.sg("IsPseudoColumn"), "true"))
                        {
                            continue;
                        }
                        visibleColumns.Add(column);
                    }
                    if (visibleColumns.sB() < this.columns.Length)
                    {
                        this.columns = visibleColumns.R(typeof(ColumnInfo));
                    }
                }
            }

            public bool SupportsRewind()
            {
                bool result = false;
                return result;
            }

            public bool MoveNext()
            {
                bool result = false;
                return result;
            }

            public bool IsColumnNull(int index)
            {
                bool result = false;
                return result;
            }

            public void CloseSource()
            {
            }

            public ColumnInfo[] GetColumns()
            {
                ColumnInfo[] result = this.columns;
                return result;
            }

            public object GetValue(int index)
            {
                object result = null;
                return result;
            }

            public object GetValueAs(int index, int type)
            {
                object result = null;
                return result;
            }

            public int GetColumnCount()
            {
                int result = this.columns.Length;
                return result;
            }

            public int GetSourceRowCount()
            {
                int result = 0;
                return result;
            }

            public void SetState(IWriterSink sink)
            {
            }
        }
    }
}
