/*
 * Exposes a bound query result as a forward-only row cursor for key collection. Open builds a
 * query context, then Initialize has a model builder and a limit binder visit the same select or
 * union criteria group to produce the collection node. IsReadOnly is the advance call: it steps
 * through the current batch and asks the collection for the next batch at its end. GetItemAt reads
 * cells of the current row, and GetRevisionNumber reports the current batch size, which
 * KeySliceSource.CountRows uses.
 */
using System;
namespace QueryRewriting
{
    internal class ResultCursor : IItemCollection, IRevisionCounter
    {
        /// <summary>
        /// Index into the current batch; -1 (NoPosition) before the first advance.
        /// </summary>
        private int position = 0;
        public static int NoPosition = -1;
        /// <summary>
        /// Tells the collection, on the next batch request, whether it is the first one.
        /// </summary>
        private bool firstFetch = true;
        private ICollectionNode collection;
        private IWriterCursor cursor;
        private readonly IJsonSession session;
        internal ResultCursor(IJsonSession session)
        {
            this.session = session;
        }
        private ModelBuilder CreateModelBuilder()
        {
            ModelBuilder builder = new ModelBuilder(this.cursor);
            return builder;
        }
        private LimitBinderBase CreateLimitBinder(IWorkspaceModel model, bool isJoin)
        {
            LimitBinderBase binder = isJoin ? new UnionLimitBinder(this.cursor, this.session, model) : new LimitBinderBase(this.cursor, this.session, model);
            return binder;
        }
        private SelectBinder CreateSelectBinder(IWriterCursor writer, QueryNode node)
        {
            SelectBinder binder = new SelectBinder(writer, this.session, node, null);
            return binder;
        }
        private UnionQueryBinder CreateUnionBinder(IWriterCursor writer, QueryNode node)
        {
            UnionQueryBinder binder = new UnionQueryBinder(writer, this.session, node, null);
            return binder;
        }
        private object GetCellValue(int index)
        {
            // Null when no collection is bound; otherwise the held object of the given cell in the
            // current row.
            object value = this.collection == null ? null : this.collection.GetEnumerator2().GetItemAt(this.position).GetItemAt(index).GetHeldObject();
            return value;
        }
        private void Prepare()
        {
        }
        private void ReleaseCollection()
        {
            bool noCollection = this.collection == null;
            if (!noCollection)
            {
                // Re-enables the collection before dropping it; ClearItems, which
                // KeySliceSource.ReleaseCursor calls, ends here.
                this.collection.SetEnabled(true);
            }
            this.collection = null;
        }
        internal void Open(IStateNode state, int mode, QueryPlanner planner)
        {
            try
            {
                IWriterCursor writer = new QueryContext2(state, mode, planner);
                this.collection = this.Initialize(writer);
                this.ResetPosition();
            }
            catch (Exception)
            {
                throw;
            }
        }
        protected ICollectionNode Initialize(IWriterCursor writer)
        {
            this.cursor = writer;
            this.Prepare();
            ModelBuilder builder = this.CreateModelBuilder();
            CriteriaGroup<IWriterCursor> group = this.CreateCriteriaGroup(writer);
            // The model builder visits the criteria group first, because the limit binder below is
            // built from its finished model.
            group.Accept<IWorkspaceModel>(builder);
            ColumnSetNode root = writer.GetRoot().GetWorkspaceOptions().GetQuery().GetRootNode();
            bool notDerived = !((object)root is DerivedQueryBuilder);
            // A derived query root also supplies its expressions to the model.
            if (!notDerived)
            {
                builder.GetModel().SetModelQuery(((DerivedQueryBuilder)(object)root).GetExpressions());
            }
            // A join root gets the union limit binder here and the union query binder in
            // CreateCriteriaGroup; any other root is treated as a plain QueryNode.
            LimitBinderBase binder = this.CreateLimitBinder(builder.GetModel(), (object)root is JoinNode);
            group.Accept<ICollectionNode>(binder);
            ICollectionNode result = binder.GetResult();
            return result;
        }
        private CriteriaGroup<IWriterCursor> CreateCriteriaGroup(IWriterCursor writer)
        {
            ColumnSetNode root = writer.GetRoot().GetWorkspaceOptions().GetQuery().GetRootNode();
            CriteriaGroup<IWriterCursor> group = (object)root is JoinNode ? (CriteriaGroup<IWriterCursor>)this.CreateUnionBinder(writer, root) : this.CreateSelectBinder(writer, (QueryNode)root);
            return group;
        }
        private bool ResetPosition()
        {
            bool result;
            bool hasCollection = !(this.collection == null);
            if (!hasCollection)
            {
                result = false;
            }
            else
            {
                // Rewinds to before the first row and makes the next batch request count as the
                // first; returns false when nothing is bound.
                this.position = ResultCursor.NoPosition;
                this.firstFetch = true;
                result = true;
            }
            return result;
        }
        internal static object ConvertValue(object value, int index, int targetType, ColumnInfo2[] columns, IValueConverter2 converter)
        {
            object result;
            bool hasValue = !(value == null);
            if (!hasValue)
            {
                result = null;
            }
            else
            {
                // A target type of -99 returns the value unconverted, and a matching source type
                // also skips conversion. Otherwise the converter uses the column's precision.
                bool convert = !(targetType == -99);
                if (!convert)
                {
                    result = value;
                }
                else
                {
                    int sourceType = columns[index].GetDataType();
                    result = targetType == sourceType ? value : converter.ConvertWithDefault(value, targetType, columns[index].GetPrecision(), null);
                }
            }
            return result;
        }
        public int GetRevisionNumber()
        {
            ICapacityInfo info = this.collection == null ? null : this.collection.GetEnumerator2();
            int count = info == null ? 0 : info.GetCapacity();
            return count;
        }
        private bool FetchNextBatch()
        {
            // Restarts at index 0 of the new batch; ValidateFlag decides whether another batch
            // exists.
            this.position = ResultCursor.NoPosition + 1;
            bool first = this.firstFetch;
            this.firstFetch = false;
            bool result = this.collection.ValidateFlag(first);
            return result;
        }
        public bool IsReadOnly()
        {
            IOutputSink sink = this.cursor.GetCurrent().GetOutputSink();
            bool noSink = sink == null;
            if (!noSink)
            {
                int total = this.GetRevisionNumber();
                // Logs the current position plus one against the batch size before advancing.
                QueryContext2.LogInfo("ExecRS.Cursor: " + (this.position + 1) + " of " + total, sink);
            }
            int capacity;
            bool hasCollection = !(this.collection == null);
            bool result;
            if (!hasCollection)
            {
                result = false;
            }
            else
            {
                capacity = this.collection.GetEnumerator2().GetCapacity();
                this.position++;
                // Example: with a 3-row batch, the first three calls move position to 0, 1 and 2
                // and return true. The fourth reaches 3, requests the next batch and returns that
                // result with position at 0.
                result = this.position < capacity || this.FetchNextBatch();
            }
            return result;
        }
        public bool IsEmpty()
        {
            bool result = false;
            return result;
        }
        public ColumnInfo2[] GetAllItems()
        {
            ColumnInfo3[] items = this.collection.GetSlots();
            return items;
        }
        public void ClearItems()
        {
            this.ReleaseCollection();
        }
        public int GetItemCapacity()
        {
            int result = -1;
            return result;
        }
        public bool ContainsIndex(int index)
        {
            // Only -1 is accepted, and it rewinds the cursor; any other index gives false.
            bool result = index == ResultCursor.NoPosition && this.ResetPosition();
            return result;
        }
        public int GetItemCount()
        {
            int size = this.collection.GetSize();
            int result = size;
            return result;
        }
        public object GetItemAt(int index)
        {
            // Asks for the column's own data type, so ConvertValue returns the value unconverted.
            object value = this.GetItemPair(index, this.GetAllItems()[index].GetDataType());
            return value;
        }
        public object GetItemPair(int index, int targetType)
        {
            object value = ResultCursor.ConvertValue(this.GetCellValue(index), index, targetType, this.GetAllItems(), this.cursor.Pop(true));
            return value;
        }
        public void AddItem(IMessageSink sink)
        {
            this.collection.Bind(sink);
        }
    }
}
