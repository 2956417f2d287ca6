/*
 * Multi-column form of the IN-list filter: each subquery row becomes one tuple key in an
 * UnorderedKeySet. Keys are returned only as parameter rows, since text rendering is refused. It
 * reuses the base fetch steps TryPrepare, ShouldContinueFetch and SetInner, so limits and pending
 * cursors behave the same way.
 */
namespace Archiving {

    
    
    internal class InListGroupedFilter : InListFilter {
        /// <summary>
        /// Expected column count, passed on to every operator that CreateOperator builds.
        /// </summary>
        private int columnCount;
        
        internal InListGroupedFilter(ColumnInfoSource source, string name, IOperatorNode node, bool flag, BaseExecModel execModel, QueryContext context, int columnCount) : 
                base(source, name, node, flag, execModel, context) {
            this.columnCount = columnCount;
        }
        
        protected override FilterBase CreateOperator(ColumnInfoSource source, string name, IOperatorNode node, bool flag, BaseExecModel execModel, QueryContext context) {
            FilterBase filter = new InListGroupedFilter(source, name, node, flag, execModel, context, this.columnCount);
            return filter;
        }
        
        /// <summary>
        /// The reader's status must equal columnCount, for example 2 for a two-column IN.
        /// </summary>
        protected override bool IsValidResult(CacheReader result) {
            bool valid = (result.GetStatus() == this.columnCount);
            return valid;
        }
        
        /// <summary>
        /// Unlike the single-column filter, this advances the cursor before the row is stored. Only
        /// rows with at least one non-null column are added and counted, so an all-null row neither
        /// enters the set nor uses up the fetch limit. A duplicate row is still counted. Each
        /// column keeps its own precision.
        /// </summary>
        protected override IValue MaterializeResult(CacheReader result) {
            IValue keys;
            if((result == null)) {
                keys = null;
            }
            else {
                UnorderedKeySet set = new UnorderedKeySet(((SubqueryExpression)(this)).GetContext());
                ColumnDefinition[] columns = result.GetColumns();
                int count = 0;
                bool hasRow = this.TryPrepare(result);
                while((hasRow && this.ShouldContinueFetch(count))) {
                    bool allNull = true;
                    MapKey row = new RowList();
                    int column = 0;
                    while((column < columns.Length)) {
                        object value = result.GetValue(column);
                        allNull = (allNull && (value == null));
                        row.Jg(new ConstantValue(value, columns[column].Precision(), ((SubqueryExpression)(this)).GetContext().xm()));
                        column = (column + 1);
                    }
                    hasRow = result.Advance();
                    if(!allNull) {
                        set.TryAdd(row);
                        count = (count + 1);
                    }
                }
                keys = set;
                this.SetInner(hasRow, result);
            }
		return keys;
        }
        
        /// <summary>
        /// Always throws a NotSupported error, so BuildInClause cannot be used for grouped keys.
        /// </summary>
        protected override string BuildInText(bool refresh) {
            throw ExceptionFactory.CreateMessageError(new ErrorReport(ErrorCode.NotSupported, 0, "Method not supported"));
        }
        
        /// <summary>
        /// Emits one row per tuple, with one parameter per column. A null column becomes a NULL
        /// value of kind Null; any other value becomes its text form as a string. Keys come in
        /// comparer order, and native order is not applied here.
        /// </summary>
        protected override ItemList2<ItemList2<Expression>> BuildRows(IValue keys) {
            UnorderedKeySet set = ((UnorderedKeySet)(keys));
            ItemList2<ItemList2<Expression>> rows = new ItemList2<ItemList2<Expression>>();
            using(System.Collections.Generic.SortedDictionary<IValue, object>.KeyCollection.Enumerator keyEnumerator = set.Keys.GetEnumerator()) {
                while (keyEnumerator.MoveNext()) {
                    IValue key = keyEnumerator.Current;
                    NullKeyBase tuple = ((NullKeyBase)(key));
                    ItemList2<Expression> row = new ItemList2<Expression>();
                    ItemEnumerator<IValue> enumerator = tuple.q();
                    try {
                        while(enumerator.MoveNext()) {
                            IValue value = enumerator.Current;
                            if(value.IsNull()) {
                                row.Add(new ParameterExpression(new AggregateCall(ValueKind.Null, "NULL")));
                            }
                            else {
                                string text = ((SubqueryExpression)(this)).GetContext().Ya(false).BC(value.GetRawValue());
                                row.Add(new ParameterExpression(new AggregateCall(ValueKind.String, text)));
                            }
                        }
                    }
                    finally {
                        if((enumerator != null)) {
                            ((System.IDisposable)(enumerator)).Dispose();
                        }
                    }
                    rows.Add(row);
                }
            }
            ItemList2<ItemList2<Expression>> result = rows;
            return result;
        }
    }
}
