/*
 * Forward cursor over a query executed into a ChainPlan. Open wraps the tree in an ExecRequest and
 * builds the plan in two visits of one plan root. First a DirectDispatcher collects the result
 * target; then a ChainDispatcher turns that target into the plan. Advance walks the rows already
 * buffered in the plan's record set before asking the plan for more through FetchNext. Values are
 * read at the current position and converted to the requested type.
 */
namespace Archiving {
    
    
    internal class ResultSetCursor : CacheReader, IRowBuffer {
        
        private ChainPlan plan;
        
        private QueryContext context;
        
        private BaseExecModel execModel;
        
        /// <summary>
        /// Row index into the buffered records; it is NoPosition before the first Advance.
        /// </summary>
        private int position = 0;
        
        /// <summary>
        /// True until the first FetchNext after Open or a reset; the flag is passed as the argument
        /// to the plan's xN.
        /// </summary>
        private bool firstFetch = true;
        
        internal ResultSetCursor(BaseExecModel execModel) {
            this.execModel = execModel;
        }
        
        private DirectDispatcher CreateDirectDispatcher() {
            DirectDispatcher dispatcher = new DirectDispatcher(this.context);
            return dispatcher;
        }
        
        private ChainDispatcher CreateChainDispatcher(IResultTarget target, bool limited) {
            ChainDispatcher dispatcher;
            if(limited) {
                dispatcher = new RowBoundsProvider(this.context, this.execModel, target);
            }
            else {
                dispatcher = new ChainDispatcher(this.context, this.execModel, target);
            }
		return dispatcher;
        }
        
        private TableNode CreateTableNode(QueryContext queryContext, SqlStatement2 statement) {
            TableNode node = new TableNode(queryContext, this.execModel, statement, null);
            return node;
        }
        
        private UnionProjectionBuilder CreateUnionBuilder(QueryContext queryContext, SqlStatement2 statement) {
            UnionProjectionBuilder builder = new UnionProjectionBuilder(queryContext, this.execModel, statement, null);
            return builder;
        }
        
        /// <summary>
        /// Reads the cell at the current position from the buffered records; null when no plan is
        /// open.
        /// </summary>
        private object GetCellValue(int column) {
            object value;
            if((this.plan == null)) {
                value = null;
            }
            else {
                value = this.plan.CB().CS()[this.position].Qo(column).QF();
            }
		return value;
        }
        
        private void Prepare() {
        }
        
        /// <summary>
        /// The plan is released with xS(true) and dropped, so later Advance calls return false.
        /// </summary>
        private void ReleasePlan() {
            if((this.plan != null)) {
                this.plan.xS(true);
            }
            this.plan = null;
        }

        /// <summary>
        /// The plan and position are set only if execution succeeds; exceptions pass through
        /// unchanged.
        /// </summary>
        internal void Open(QueryTree tree, int mode, AggregateStep step) {
            try {
                QueryContext queryContext = new ExecRequest(tree, mode, step);
                this.plan = this.ExecuteQuery(queryContext);
                this.ResetPosition();
            }
            catch(System.Exception) {
                throw;
            }
        }
        
        /// <summary>
        /// The direct pass must come first, because its result, with any ColumnSet arguments added,
        /// is the target the chain dispatcher builds on. A LimitNode block selects the
        /// RowBoundsProvider dispatcher, matching the union builder that CreatePlanRoot picks.
        /// </summary>
        protected ChainPlan ExecuteQuery(QueryContext queryContext) {
            this.context = queryContext;
            this.Prepare();
            DirectDispatcher direct = this.CreateDirectDispatcher();
            PlanNode<QueryContext> root = this.CreatePlanRoot(queryContext);
            root.xz<IResultTarget>(direct);
            QueryBlock block = queryContext.JJ().kk().O().I();
            ChainDispatcher chain;
            if((block is ColumnSet)) {
                direct.GetResult().Jp(((ColumnSet)(block)).GetArguments());
            }
            chain = this.CreateChainDispatcher(direct.GetResult(), (block is LimitNode));
            root.xz<ChainPlan>(chain);
            ChainPlan result = chain.GetResult();
            return result;
        }
        
        /// <summary>
        /// A LimitNode block gets a UnionProjectionBuilder root; any other block gets a TableNode.
        /// </summary>
        private PlanNode<QueryContext> CreatePlanRoot(QueryContext queryContext) {
            QueryBlock block = queryContext.JJ().kk().O().I();
            PlanNode<QueryContext> root;
            if((block is LimitNode)) {
                root = this.CreateUnionBuilder(queryContext, block);
            }
            else {
                root = this.CreateTableNode(queryContext, block);
            }
		return root;
        }
        
        /// <summary>
        /// Returns false and leaves position unchanged when there is no plan.
        /// </summary>
        private bool ResetPosition() {
            bool reset;
            if((this.plan == null)) {
                reset = false;
            }
            else {
                this.position = NoPosition;
                this.firstFetch = true;
                reset = true;
            }
		return reset;
        }

        /// <summary>
        /// Converts only when needed. Null stays null, target type -99 returns the value unchanged,
        /// and a target equal to the column's precision also skips conversion. Otherwise Wv
        /// converts using the column's Rank.
        /// </summary>
        internal static object ConvertValue(object value, int column, int targetType, ColumnDefinition[] columns, ValueConverter converter) {
            int sourceType;
            object result;
            if((value == null)) {
                result = null;
            }
            else {
                if((targetType == -99)) {
                    result = value;
                }
                else {
                    sourceType = columns[column].Precision();
                    {
                        result = ((targetType == sourceType) ? (value) : (converter.Wv(value, targetType, columns[column].Rank(), null)));
                    }
                }
            }
		return result;
        }

        /// <summary>
        /// Counts the rows currently buffered in the plan's record set, not the query's total.
        /// </summary>
        public int GetRowCount() {
            RecordSet records;
            if((this.plan == null)) {
                records = null;
            }
            else {
                records = this.plan.CB();
            }
            int count;
            if((records == null)) {
                count = 0;
            }
            else {
                count = records.CS().lY();
            }
		return count;
        }
        
        /// <summary>
        /// Sets position to 0, so reading after xN starts at the first row of the record set. Only
        /// the first call after a reset passes true.
        /// </summary>
        private bool FetchNext() {
            this.position = (NoPosition + 1);
            bool first = this.firstFetch;
            this.firstFetch = false;
            bool fetched = this.plan.xN(first);
            return fetched;
        }

        /// <summary>
        /// Example with 3 buffered rows after Open: calls 1 to 3 move position from -1 to 0, 1 and
        /// 2 and succeed from the buffer. The 4th call reaches 3, which is not below 3, so
        /// FetchNext runs. The log line shows the 1-based number of the row being moved to.
        /// </summary>
        public bool Advance() {
            ConnectionLogger logger = this.context.Jx().hi();
            if((logger != null)) {
                int rowCount = this.GetRowCount();
                ExecRequest.H((("ExecRS.Cursor: " + ((this.position + 1) + (" of " + rowCount)))), logger);
            }
            bool hasRow;
            if((this.plan == null)) {
                hasRow = false;
            }
            else {
                int count = this.plan.CB().CS().lY();
                this.position = (this.position + 1);
                {
                    hasRow = ((this.position < count) || this.FetchNext());
                }
            }
		return hasRow;
        }

        public bool HasBufferedRows() {
            bool buffered = false;
            return buffered;
        }

        public ColumnDefinition[] GetColumns() {
            ColumnMetadata[] metadata = this.plan.Cu();
            ColumnDefinition[] columns = metadata;
            return columns;
        }
        
        public void Close() {
            this.ReleasePlan();
        }

        public int GetMaxRows() {
            int maxRows = -1;
            return maxRows;
        }

        /// <summary>
        /// Only a reset to NoPosition is supported, and only while a plan is open.
        /// </summary>
        public bool TryResetTo(int target) {
            bool reset = ((target == NoPosition) 
                        && this.ResetPosition());
            return reset;
        }

        public int GetStatus() {
            int status = this.plan.CE();
            int result = status;
            return result;
        }

        /// <summary>
        /// Asks for the column's own type, so ConvertValue returns the raw cell value.
        /// </summary>
        public object GetValue(int column) {
            object value = this.GetTypedValue(column, this.GetColumns()[column].Precision());
            return value;
        }

        public object GetTypedValue(int column, int targetType) {
            object value = ResultSetCursor.ConvertValue(this.GetCellValue(column), column, targetType, this.GetColumns(), this.context.YF(true));
            return value;
        }

        public void Notify(CreateProvider provider) {
            this.plan.xE(provider);
        }
        
        public static int NoPosition = -1;
    }
}
