/*
 * Exposes the result of an executed query as a row cursor over a document node built in two
 * passes. Open wraps the command in a QueryContext3. Prepare then runs a select or union builder
 * first into a translator and then into a plan builder; the children of the resulting document's
 * owner are the rows of the current batch. HasRows moves the row index forward and asks the
 * document for another batch when the current one runs out, while the value getters read the row
 * at that index and convert it on request. Close makes the document visible again and drops it.
 */
namespace QueryEngine
{
    internal class ExecutionCursor : DataReader, IHasSession
    {
        private IDocumentNode2 document;
        private IQueryContext context;
        private BuildContext buildContext;
        private bool cancelled;
        private int rowIndex = 0;
        /// <summary>
        /// True until the first batch fetch, so only the first SetFlag call receives true;
        /// ResetPosition sets it back.
        /// </summary>
        private bool firstBatch = true;
        internal ExecutionCursor(BuildContext buildContext)
        {
            this.buildContext = buildContext;
            // Reads option ej from the build configuration, defaulting to false.
            cancelled = buildContext.GetConfig().GetOptionBool(ConnectionOption.ej, false);
        }

        private SingleResultTranslator CreateTranslator()
        {
            SingleResultTranslator translator = new SingleResultTranslator(context);
            return translator;
        }

        private PlanBuilder CreatePlanBuilder(IDocumentModel model, bool isUnion)
        {
            PlanBuilder builder = isUnion ? new UnionBounds(context, buildContext, model) : new PlanBuilder(context, buildContext, model);
            return builder;
        }

        private SelectPlanBuilder CreateSelectBuilder(IQueryContext queryContext, DbObject statement)
        {
            SelectPlanBuilder builder = new SelectPlanBuilder(queryContext, buildContext, statement, null);
            return builder;
        }

        private UnionQuery CreateUnionBuilder(IQueryContext queryContext, DbObject statement)
        {
            UnionQuery builder = new UnionQuery(queryContext, buildContext, statement, null);
            return builder;
        }

        private object GetCurrentValue(int column)
        {
            // Reads the cell at the current row index, or null with no document; the index must
            // lie within the current batch.
            object value = document == null ? null : document.GetOwner().GetChildren2()[rowIndex].GetAt(column).GetValue();
            return value;
        }

        private void ResetState()
        {
        }

        private void CloseDocument()
        {
            bool noDocument = document == null;
            if (!noDocument) 
            {
                // The document is made visible before the reference is dropped; with no document
                // this only clears the field.
                document.SetVisible(true);
            }

            document = null;
        }

        public static int NoPosition = -1;
        internal void Open(ExecutableCommand command, int mode, QueryPlan2 plan)
        {
            try
            {
                IQueryContext queryContext = new QueryContext3(command, mode, plan);
                document = this.Prepare(queryContext);
                // The index is rewound so that the first HasRows call lands on row 0.
                ResetPosition();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        protected IDocumentNode2 Prepare(IQueryContext queryContext)
        {
            // The context must be stored before the translator and builders are created, because
            // they are handed it.
            context = queryContext;
            ResetState();
            SingleResultTranslator translator = CreateTranslator();
            SelectBuilderBase<IQueryContext> builder = CreateBuilder(queryContext);
            // First pass: the chosen builder fills the translator's document model.
            builder.Xi<IDocumentModel>(translator);
            ColumnSet statement = queryContext.GetRequest().qX().C().S();
            bool notScoped = !(statement is ScopedNode);
            if (!notScoped) 
            {
                // A ScopedNode statement hands its parts to the model before the second pass.
                translator.GetResult().Apply(((ScopedNode)statement).GetParts());
            }

            // IAliasedSource statements get UnionBounds here and a union builder in CreateBuilder,
            // so both passes agree on the union form.
            PlanBuilder planBuilder = CreatePlanBuilder(translator.GetResult(), statement is IAliasedSource);
            builder.Xi<IDocumentNode2>(planBuilder);
            IDocumentNode2 result = planBuilder.GetResult();
            return result;
        }

        private SelectBuilderBase<IQueryContext> CreateBuilder(IQueryContext queryContext)
        {
            ColumnSet statement = queryContext.GetRequest().qX().C().S();
            SelectBuilderBase<IQueryContext> builder = statement is IAliasedSource ? (SelectBuilderBase<IQueryContext>)CreateUnionBuilder(queryContext, statement) : CreateSelectBuilder(queryContext, statement);
            return builder;
        }

        private bool ResetPosition()
        {
            bool reset;
            bool hasDocument = !(document == null);
            if (!hasDocument) 
            {
                reset = false;
            }
            else 
            {
                rowIndex = NoPosition;
                firstBatch = true;
                reset = true;
            }

            return reset;
        }

        private int CountRows()
        {
            IChildSource owner = document == null ? null : document.GetOwner();
            int count = owner == null ? 0 : owner.GetChildren2().Count;
            return count;
        }

        private bool FetchNextBatch()
        {
            // The new batch is read from index 0, since NoPosition + 1 is 0.
            rowIndex = NoPosition + 1;
            bool first = firstBatch;
            firstBatch = false;
            // first is true only for the first fetch after a reset.
            bool fetched = document.SetFlag(first);
            return fetched;
        }

        public bool HasRows()
        {
            // The session must be an IResultSource here, or the cast throws.
            ILogSink2 logger = ((IResultSource)context.GetSession()).GetLogger();
            {
                bool logging = logger != null;
                if (logging) 
                {
                    int count = CountRows();
                    // The logged position is one-based: before the first row the index is -1 and 0
                    // is printed.
                    QueryContext3.LogWarning("ExecRS.Cursor: " + (rowIndex + 1) + " of " + count, logger);
                }

                bool noDocument = document == null;
                if (!noDocument) 
                {
                    int total = document.GetOwner().GetChildren2().Count;
                    rowIndex++;
                    // For example, right after Open the index goes from -1 to 0; with 5 rows in
                    // the batch this returns true, and once the index reaches 5 a new batch is
                    // fetched, restarting at 0.
                    return rowIndex < total || FetchNextBatch();
                }

                return false;
            }
        }

        public bool Read()
        {
            bool result = false;
            return result;
        }

        public IColumnInfo[] GetColumns()
        {
            IColumnInfo[] columns = document.GetValues();
            IColumnInfo[] result = columns;
            return result;
        }

        public void Close()
        {
            CloseDocument();
        }

        public int RowCount()
        {
            int count = -1;
            return count;
        }

        public bool IsNull(int column)
        {
            bool result;
            // Passing NoPosition rewinds the cursor and reports whether a document exists; every
            // other column gives false.
            bool notStart = !(column == NoPosition);
            if (!notStart) 
            {
                result = ResetPosition();
            }
            else 
            {
                result = false;
            }

            return result;
        }

        public int FieldCount()
        {
            int depth = document.GetDepth();
            int result = depth;
            return result;
        }

        public object GetValue(int column)
        {
            // The target type is the column's own mm() code, so GetMappedValue returns the raw
            // value for it.
            object value = GetMappedValue(column, GetColumns()[column].mm());
            return value;
        }

        public object GetMappedValue(int column, int targetType)
        {
            object value = GetCurrentValue(column);
            {
                bool isNull = value == null;
                if (isNull) 
                {
                    return value;
                }

                // Checks run in order: a null value, target code -99 and a target equal to the
                // source type all return the raw value unconverted.
                bool isUnmapped = targetType == -99;
                if (isUnmapped) 
                {
                    return value;
                }

                IColumnInfo[] columns = GetColumns();
                int sourceType = columns[column].mm();
                bool isSameType = targetType == sourceType;
                if (isSameType) 
                {
                    return value;
                }

                string text;
                // Source type 17 values are formatted with a time pattern that includes
                // milliseconds only when their fractional part is above zero.
                bool isTime = sourceType == 17;
                if (!isTime) 
                {
                    text = context.CreateCursor(true).CG(value);
                }
                else 
                {
                    string format = null;
                    bool isBoxed = value is TimeValueBox;
                    if (!isBoxed) 
                    {
                        format = ((TimeValue)value).Milliseconds() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss";
                    }
                    else 
                    {
                        format = ((TimeValueBox)value).JW() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss";
                    }

                    text = context.CreateCursor(true).g(value, format);
                }

                // Target 16 takes the formatted text as is; any other target is parsed back from
                // the text using the column's mG() size.
                bool isString = targetType == 16;
                if (isString) 
                {
                    return text;
                }

                int size = columns[column].mG();
                object converted = context.CreateCursor(true).V(text, targetType, size);
                return converted;
            }
        }

        public void ApplyFilter(IVisitor2 visitor)
        {
            // Requires an open document; the visitor is handed straight to it.
            document.Accept(visitor);
        }

        public ILengthReader GetSession()
        {
            ILengthReader session = document.vD();
            return session;
        }
    }
}
