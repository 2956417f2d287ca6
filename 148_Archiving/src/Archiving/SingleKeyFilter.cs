/*
 * Scalar subquery filter. It accepts a reader with status 1 and at most one row, and turns the
 * first row's first column into a single constant key, or EmptyKey.y when there is no row. The
 * column metadata built while materializing is cached and later returned by BuildNodeSafe.
 */
namespace Archiving {

    
    
    internal class SingleKeyFilter : SubqueryExpression {
        
        private ColumnMetadata column;
        
        internal SingleKeyFilter(ColumnInfoSource source, string name, IOperatorNode node, bool flag, BaseExecModel execModel, QueryContext context) : 
                base(source, name, node, flag, true, execModel, context) {
        }
        
        protected override FilterBase CreateOperator(ColumnInfoSource source, string name, IOperatorNode node, bool flag, BaseExecModel execModel, QueryContext context) {
            FilterBase filter = new SingleKeyFilter(source, name, node, flag, execModel, context);
            return filter;
        }
        
        protected override bool IsValidResult(CacheReader result) {
            bool valid = ((result.GetStatus() == 1) 
                        && (result.GetMaxRows() <= 1));
            return valid;
        }
        
        /// <summary>
        /// Reads at most one row, fetching the value typed to the column's precision.
        /// </summary>
        protected override IValue MaterializeResult(CacheReader result) {
            ColumnDefinition definition = result.GetColumns()[0];
            this.column = this.BuildNode(0, definition);
            int dataType = definition.Precision();
            IValue key;
            bool hasRow = result.Advance();
            if(hasRow) {
                key = new ConstantValue(result.GetTypedValue(0, dataType), dataType, this.GetContext().xm());
            }
            else {
                key = EmptyKey.y;
            }
            return key;
        }
        
        /// <summary>
        /// Instead of storing the context, this evaluates the result right away.
        /// </summary>
        public override void SetContext(QueryContext context) {
            this.GetResult(false);
        }
        
        /// <summary>
        /// Until a result has been materialized, the base implementation supplies the metadata.
        /// </summary>
        public override ColumnMetadata BuildNodeSafe(int index, int type) {
            ColumnMetadata result;
            if((this.column != null)) {
                result = this.column;
            }
            else {
                result = base.BuildNodeSafe(index, type);
            }
		return result;
        }
    }
}
