/*
 * Lookup where the left operand is a column of the looked-up table and the right is a subquery IN
 * criteria. It joins only when an index key exists. With a table lookup, CreateOutput records the
 * left column as the key and the right's arguments as key sets. With an index, it asks the
 * condition for a predicate set over the left column and the right's value rows. Failure resets
 * the lookup result and clears keys; null is returned whenever no predicate set results.
 */
namespace QueryRewriting
{
    sealed class ReverseKeyLookup : KeyLookup
    {

        internal ReverseKeyLookup(ColumnExpression expression, MappingSpec table, ScopedMap scope, IExecutionContext executionContext, bool outer, bool reverse) : 
                           base(expression, table, scope, executionContext, outer, reverse ) {}

        protected override bool Accepts(IFieldValue left, bool lhsOnly)
        {
            // the column must belong to the looked up table
            bool sameTable = IdentifierUtils.C(((ITableRow)left).bm().v(), source.v());
            // Unlike the exact variant, no left-only check is made here.
            return sameTable;
        }
        protected override bool CanJoin()
        {
            return this.FindIndexKey() != null;
        }
        protected override PredicateSet CreateOutput(IFieldValue left, IFieldValue right, bool usefilter, bool uniqueScan)
        {
            // get result column
            ErrorSink sink = this.schema.wv();
            var criteria = (SubqueryInCriteria)right;
            if( this.hasLookup )
            {
                var apply = criteria.GetArguments(sink, true);
                if( apply != null && !apply.D())
                {
                    SetKeys( new ITableRow[] { (ITableRow)left } );
                    SetKeySets(apply);
                }
            }
            // second test
            var index = FindIndexKey();
            if( index != null )
            {
                // The single index column is taken from the left operand.
                SchemaNode[] columns = { ((ITableRow)left).bX() };
                var rows = criteria.GetValueRowsFromArgs(sink, true);
                if( rows != null && ! rows.D())
                {
                    PredicateSet output = condition.f(source, index, columns, this.GetKeys(), rows, GetKeySets(), uniqueScan, this.GetLookupResult(), context);
                    if( output != null )
                    {
                        return output;
                    }
                }
                ResetLookup();            // lookup could not be used
                this.SetKeys(null);
                SetKeySets(null);
            }
            return null;
        }
    } // class ReverseKeyLookup

}
