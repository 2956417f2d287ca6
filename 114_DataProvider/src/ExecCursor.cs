using System;

namespace DataProvider
{
    /**
     * A top-level result cursor, which takes a query, executes it
     * and exposes the results as rows.
     */
    internal class ExecCursor : IRecordCursor
    {
        /// <summary>
        /// Position of the cursor before the first row.
        /// </summary>
        public static int UnsetPosition = -1;

        /// <summary>
        /// The operator holding the rows that came from running the query.
        /// </summary>
        private IJoinOperator rows;
        private IDataSource dataSource;
        private ExecModelBase execModel;
        private QueryParameters parameters;
        int position = 0;
        bool firstFetch = true;

        /**
         * Constructs the cursor.
         * @param conn the data source
         * @param dCols the execution model
         * @param qexecfactory the query parameters
         */
        internal ExecCursor(IDataSource conn, ExecModelBase dCols, QueryParameters qexecfactory)
        {
            dataSource = conn;
            execModel = dCols;
            parameters = qexecfactory;
        }

        /**
         * Creates the tree context.
         */
        private QueryContext2 CreateContext()
        {
            QueryContext2 context = new QueryContext2(dataSource);
            return context;
        }

        /**
         * Returns a scalar or a plain row filter.
         */
        private RowFilter CreateFilter(ITreeContext sq, bool ssc)
        {
            RowFilter filter = ssc ? new ScalarRowFilter(dataSource, execModel, sq) : new RowFilter(dataSource, execModel, sq);
            // A BinaryExpression query gets the scalar filter, and every other query gets the
            // plain row filter.
            return filter;
        }

        /**
         * Builds the source node for a select statement.
         */
        private SelectResolver CreateSelectResolver(SourceNode2 query)
        {
            // The query is cast by way of object. Any node that is not a BinaryExpression is
            // treated as a SelectStatement, and a cast failure throws here.
            SelectResolver resolver = new SelectResolver(dataSource, execModel, (SelectStatement)(object)query, null);
            return resolver;
        }

        /**
         * Builds the source node for a binary expression.
         */
        private SourceNodeBuilder CreateBuilder(SourceNode2 query)
        {
            SourceNodeBuilder builder = new SourceNodeBuilder(dataSource, execModel, (BinaryExpression)(object)query, null);
            return builder;
        }

        /**
         * Returns an Object from the current row.
         */
        private object ReadRawValue(int incol)
        {
            // The value is read from the operator's current result list at the cursor position.
            // Calling this while position is -1 indexes out of range.
            object res = rows == null ? null : rows.AsOperator().GetResults()[position]
                .iJ(incol).GetRawValue();
            return res;
        }

        private void Prepare()
        {
        }

        /**
         * Releases the rows.
         */
        private void Release()
        {
            if (rows != null)
            {
                // The operator is reset before the reference is dropped, so a later Close does
                // nothing.
                rows.ResetOperator(true);
            }
            rows = null;
        }

        /**
         * Initializes the rows from the query.
         */
        internal void Open(SourceNode2 spq, ExpressionGroups tz, LockedQueryCache spvv)
        {
            try
            {
                // The cursor is placed before the first row only after the results are built. If
                // building fails, the cursor is not reset.
                rows = BuildResult(spq, parameters, tz, spvv);
                ResetCursor();
            }
            catch (System.Exception sq)
            {
                throw sq;
            }
        }

        protected virtual IJoinOperator BuildResult(SourceNode2 q, QueryParameters qefact, ExpressionGroups tz, LockedQueryCache pqqp)
        {
            IJoinOperator recordSet = null;
            Prepare();
            QueryContext2 context = this.CreateContext();
            SourceNode<IDataSource> node = CreateSourceNode(q);
            // The context visit has to finish before Initialize, and Initialize before filtering,
            // because the filter reads the context's tree.
            node.Visit<ITreeContext>(context);
            context.cy().Initialize(qefact, tz, pqqp);
            RowFilter filter = CreateFilter(context.cy(), q is BinaryExpression);
            node.Visit<IJoinOperator>(filter);
            recordSet = filter.cy();
            IJoinOperator res = recordSet;
            return res;
        }

        /**
         * Returns the source node for the query.
         */
        private SourceNode<IDataSource> CreateSourceNode(SourceNode2 q)
        {
            SourceNode<IDataSource> res = q is BinaryExpression ? (SourceNode<IDataSource>)CreateBuilder(q) : CreateSelectResolver(q);
            return res;
        }


        /**
         * Moves the cursor before the first row.
         */
        private bool ResetCursor()
        {
            bool res;
            if (rows == null)
            {
                res = false;
            }
            else
            {
                // Setting firstFetch again makes the next fetch ask for the first batch.
                position = UnsetPosition;
                firstFetch = true;
                res = true;
            }
            return res;
        }

        /**
         * Returns the number of rows from a query.
         */
        private int GetRowCount()
        {
            IResultSetInfo thing = rows == null ?
                null :
                    rows.AsOperator();
            int count = thing == null ? 0 : thing.GetResults().Count;
            return count;
        }

        /**
         * Fetches further rows.
         */
        private bool FetchMore()
        {
            // The position goes back to 0 because the operator refills the results with the next
            // batch, which is read from its start.
            position = UnsetPosition + 1;
            bool first = firstFetch;
            firstFetch = false;
            // The first call tells the operator it is the initial fetch. Every later call asks for
            // the next batch.
            bool res = rows.HasMoreRows(first);
            return res;
        }

        /**
         * Navigates to the next row.
         */
        public bool MoveNext()
        {
            if (QueryContext.IsLoggingEnabled())
            {
                int len = GetRowCount();
                QueryContext.LogInformation("ExecRS.Cursor: " + (position + 1) + " of " + len);
            }
            bool res;
            if (rows == null)
            {
                res = false;
            }
            else
            {
                int count = rows.AsOperator().GetResults().Count;
                position++;
                // Once the buffered rows run out, the next batch is fetched. Its result decides
                // whether a row is available at position 0.
                res = position < count || FetchMore();
            }
            return res;
        }

        /**
         * Always returns false.
         */
        public bool MovePrevious()
        {
            bool lasts = false;
            return lasts;
        }

        /**
         * Returns meta data about the columns.
         */
        public ColumnInfo[] GetColumns()
        {
            // This throws if the cursor is closed or was never opened, because rows is used
            // without a null check.
            ColumnInfo[] columns = rows.GetOutputColumns();
            return columns;
        }

        public void Close()
        {
            Release();
        }

        /**
         * Returns the number of results.
         */
        public int GetResultIndex()
        {
            int count = rows.GetResultCount();
            return count;
        }

        /**
         * Navigates to a specific row; only the position before the first row is supported.
         */
        public bool MoveAbsolute(int yvyv)
        {
            bool res;
            if (yvyv == UnsetPosition)
            {
                // Only -1 is accepted, and it succeeds only while rows are open.
                res = ResetCursor();
            }
            else
            {
                res = false;
            }
            return res;
        }

        /**
         * Returns the number of columns.
         */
        public int GetColumnCount()
        {
            int res = rows.GetColumnCount();
            return res;
        }

        /**
         * Returns the object at the given index; 0-based, in the column's own type.
         */
        public object GetValue(int incol)
        {
            object res = this.GetTypedValue(incol, this.GetColumns()[incol].p());
            return res;
        }


        /**
         * Returns the object at the given index, converted to the requested type.
         */
        public object GetTypedValue(int incol, int rpatty)
        {
            object value;
            value = ReadRawValue(incol);
            if (value == null)
            {
                return value;
            }
            ColumnInfo[] columns = this.GetColumns();
            int columnType = columns[incol].p();
            if (rpatty == columnType)
            { // same type?
                if (value is System.DateTime)
                {
                    return new DateFormatter((System.DateTime)value);
                }
                return value;
            }
            // A requested type of -99 returns the raw value without converting it.
            if (rpatty == -99)
            {
                return value;
            }
            if (rpatty == 16)
            {
                if (value is System.DateTime)
                {
                    value = new DateFormatter((System.DateTime)value);
                }
                // For columns of type 17, milliseconds are included only when the formatter's tY
                // value is above 0, for example 10:15:30.250 against 10:15:30.
                if (columnType == 17)
                {
                    // This cast assumes that a type-17 column always holds a DateTime or
                    // DateFormatter value at this point.
                    DateFormatter time = (DateFormatter)value;
                    return QueryContext.GetConfig(true).K(value, time.tY() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss");
                }
                return QueryContext.GetConfig(true).j(value);
            }
            // Any other requested type goes through the value's string form and the column length.
            int length = columns[incol].v();
            string res = System.Convert.ToString(value, QueryContext.GetConfig(true).G());
            return QueryContext.GetConfig(true).C(res, rpatty, length);
        }

        public void SetOptions(FilterSpec q)
        {
            rows.SetFilter(q);
        }
    }
}
