/*
 * Exposes a built query plan as a forward-only result cursor. Open creates a QueryContext, binds
 * the statement in two passes (a source pass, then an aggregate pass over its result) and resets
 * the position. MoveNextRow steps through the buffered rows and asks the query for another batch
 * when they run out. Values are read from the current buffered row and converted on request,
 * through the full value formatter when types differ.
 */
using System;

namespace QueryEngine
{
    internal class ResultSetCursor2 : DbConnection2, IQueryTarget
    {
        internal ResultSetCursor2(ExecModelBase model)
        {
            this.model = model;
            this.featureEnabled = model.GetConnectionSettings().GetBoolean(SettingKey.QueryEngineOptimization, false);
        }

        private SourceBinder CreateSourceBinder()
        {
            return new SourceBinder(this.context);
        }

        private AggregateBinder CreateAggregateBinder(ExecutionContext executionContext, bool wrapped)
        {
            AggregateBinder result = wrapped ? new WrappedAggregateBinder(this.context, this.model, executionContext) : new AggregateBinder(this.context, this.model, executionContext);
            return result;
        }

        private QueryBinder CreateQueryBinder(ComparerSource queryContext, IQueryNode node)
        {
            return new QueryBinder(queryContext, this.model, node, null);
        }

        private UnionPlanBuilder CreateUnionPlanBuilder(ComparerSource queryContext, IQueryNode node)
        {
            return new UnionPlanBuilder(queryContext, this.model, node, null);
        }

        /// <summary>
        /// Reads column col of the current buffered row; rowIndex must point into the buffer, as it
        /// does after MoveNextRow returned true.
        /// </summary>
        private object GetRawValue(int col)
        {
            return (this.query == null) ? null : this.query.GetRowSource().GetRows()[this.rowIndex].GetAt(col).GetValue();
        }

        private void Prepare()
        {
        }

        /// <summary>
        /// After release the field is null, so MoveNextRow returns false and GetRawValue returns
        /// null.
        /// </summary>
        private void ReleaseQuery()
        {
            bool flag = this.query != null;
            if (flag)
            {
                this.query.Release(true);
            }
            this.query = null;
        }

        internal void Open(ConnectionHandle command, DataValueCollection parameters, int parameterCount, Resolver resolver)
        {
            try
            {
                ComparerSource queryContext = new QueryContext(command, parameters, parameterCount, resolver);
                this.query = this.BuildResultSet(queryContext);
                this.ResetPosition();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// context must be set first because CreateSourceBinder reads it. The source pass yields an
        /// ExecutionContext that seeds the aggregate pass, whose result is the final query. A
        /// SubqueryNode also hands its items to that context, and a WrappedQuery selects the
        /// wrapped aggregate binder.
        /// </summary>
        protected IChildQuery BuildResultSet(ComparerSource queryContext)
        {
            this.context = queryContext;
            this.Prepare();
            SourceBinder sourceBinder = this.CreateSourceBinder();
            ExpressionBase2<ComparerSource> binder = this.CreateBinder(queryContext);
            binder.Accept<ExecutionContext>(sourceBinder);
            ColumnSource source = queryContext.GetSource().GetCommand().GetStatement().GetQuery();
            bool flag = source is SubqueryNode;
            if (flag)
            {
                sourceBinder.BuildResult().SetItems(((SubqueryNode)source).GetItems());
            }
            AggregateBinder aggregateBinder = this.CreateAggregateBinder(sourceBinder.BuildResult(), source is WrappedQuery);
            binder.Accept<IChildQuery>(aggregateBinder);
            return aggregateBinder.BuildResult();
        }

        private ExpressionBase2<ComparerSource> CreateBinder(ComparerSource queryContext)
        {
            ColumnSource source = queryContext.GetSource().GetCommand().GetStatement().GetQuery();
            // A WrappedQuery is planned with UnionPlanBuilder, any other query with QueryBinder.
            return (source is WrappedQuery) ? this.CreateUnionPlanBuilder(queryContext, (IQueryNode)source) : this.CreateQueryBinder(queryContext, source);
        }

        /// <summary>
        /// Returns false without a query. Otherwise rowIndex goes to NoPosition so the first
        /// MoveNextRow lands on row 0, and firstFetch marks the next batch as the first.
        /// </summary>
        private bool ResetPosition()
        {
            bool result;
            bool flag = this.query == null;
            if (flag)
            {
                result = false;
            }
            else
            {
                this.rowIndex = ResultSetCursor2.NoPosition;
                this.firstFetch = true;
                result = true;
            }
            return result;
        }

        private int GetBufferedRowCount()
        {
            IRowSource rowSource = (this.query == null) ? null : this.query.GetRowSource();
            return (rowSource == null) ? 0 : rowSource.GetRows().Count;
        }

        /// <summary>
        /// Points at row 0 of the new batch and passes true to FetchNext only on the first fetch
        /// after a reset.
        /// </summary>
        private bool FetchNextBatch()
        {
            this.rowIndex = ResultSetCursor2.NoPosition + 1;
            bool first = this.firstFetch;
            this.firstFetch = false;
            return this.query.FetchNext(first);
        }

        /// <summary>
        /// Logs the position when a log sink exists, before the query check. With 3 buffered rows,
        /// rowIndex goes from -1 to 0, 1 and 2, each returning true. The step to 3 triggers
        /// FetchNextBatch, which resets it to 0 and returns whether more rows came.
        /// </summary>
        public bool MoveNextRow()
        {
            ILogSink host = ((AdapterOptions)this.context.GetOptions()).GetLogSink();
            bool flag = host != null;
            if (flag)
            {
                int num = this.GetBufferedRowCount();
                QueryContext.LogError("ExecRS.Cursor: " + (this.rowIndex + 1) + " of " + num, host);
            }
            bool flag2 = this.query == null;
            bool result;
            if (flag2)
            {
                result = false;
            }
            else
            {
                int num2 = this.query.GetRowSource().GetRows().Count;
                this.rowIndex++;
                result = (this.rowIndex < num2 || this.FetchNextBatch());
            }
            return result;
        }

        public bool IsScrollable()
        {
            return false;
        }

        public ColumnMetadata[] GetColumns()
        {
            return this.query.GetColumns();
        }

        public void Close()
        {
            this.ReleaseQuery();
        }

        public int GetRowsAffected()
        {
            return -1;
        }

        /// <summary>
        /// Only a rewind to NoPosition is supported, and only while a query is open.
        /// </summary>
        public bool TryRewind(int rx)
        {
            return rx == ResultSetCursor2.NoPosition && this.ResetPosition();
        }

        public int GetTotalRows()
        {
            return this.query.GetTotalRows();
        }

        /// <summary>
        /// Passes the column's own precision, so ConvertValue returns the value unconverted apart
        /// from wrapping DateTime values.
        /// </summary>
        public object GetValue(int col)
        {
            return this.ConvertValue(col, this.GetColumns()[col].GetPrecision());
        }

        /// <summary>
        /// Null stays null, and a DateTime is wrapped in DateTimeValue with time flags from the
        /// column precision. The value is returned as is when dbType is -99 or equals the column
        /// precision. Otherwise it is formatted to text and returned as that text for dbType 16, or
        /// converted from the text to dbType using the column's store index.
        /// </summary>
        public object ConvertValue(int col, int dbType)
        {
            object obj = this.GetRawValue(col);
            bool flag = obj == null;
            object result;
            if (flag)
            {
                result = obj;
            }
            else
            {
                bool flag2 = obj is DateTime;
                bool flag3 = flag2;
                if (flag3)
                {
                    obj = new DateTimeValue((DateTime)obj);
                }
                bool flag4 = dbType == -99;
                if (flag4)
                {
                    bool flag5 = flag2;
                    if (flag5)
                    {
                        ValueBase.ApplyTimeFlags((DateTimeValue)obj, this.GetColumns()[col].GetPrecision());
                    }
                    result = obj;
                }
                else
                {
                    ColumnMetadata[] array = this.GetColumns();
                    int num = array[col].GetPrecision();
                    bool flag6 = flag2;
                    if (flag6)
                    {
                        ValueBase.ApplyTimeFlags((DateTimeValue)obj, num);
                    }
                    bool flag7 = dbType == num;
                    if (flag7)
                    {
                        result = obj;
                    }
                    else
                    {
                        // For precision 17 the value is printed with an hour-minute-second
                        // pattern, with milliseconds only when above zero. A value that is not a
                        // DateTimeValue must be a TimeValue here, or the cast throws.
                        bool flag8 = num == 17;
                        string str;
                        if (flag8)
                        {
                            string format = null;
                            bool flag9 = obj is DateTimeValue;
                            if (flag9)
                            {
                                format = ((((DateTimeValue)obj).GetMilliseconds() > 0) ? "HH:mm:ss.fff" : "HH:mm:ss");
                            }
                            else
                            {
                                format = ((((TimeValue)obj).GetMilliseconds() > 0) ? "HH:mm:ss.fff" : "HH:mm:ss");
                            }
                            str = this.context.GetValueFormatter(true).FormatWithPattern(obj, format);
                        }
                        else
                        {
                            str = this.context.GetValueFormatter(true).FormatValue(obj);
                        }
                        bool flag10 = dbType == 16;
                        if (flag10)
                        {
                            result = str;
                        }
                        else
                        {
                            int num2 = array[col].GetStoreIndex();
                            result = this.context.GetValueFormatter(true).ConvertValue(str, dbType, num2);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike Close(), this only passes obj to SaveState and leaves the query field set.
        /// </summary>
        public void Close(IStateSink obj)
        {
            this.query.SaveState(obj);
        }

        public IProfileCounters GetCursorInfo()
        {
            return this.query.GetCursorInfo();
        }

        /// <summary>
        /// Position before the first row, used by ResetPosition and TryRewind.
        /// </summary>
        public static int NoPosition = -1;

        private IChildQuery query;

        private ComparerSource context;

        /// <summary>
        /// Index into the current buffered batch; Open resets it to NoPosition.
        /// </summary>
        private int rowIndex = 0;

        private bool firstFetch = true;

        private ExecModelBase model;

        private bool featureEnabled;
    }
}
