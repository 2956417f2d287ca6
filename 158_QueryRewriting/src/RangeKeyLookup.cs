/*
 * Lookup over two subquery IN criteria that always accepts and can always join. When the table has
 * a lookup, the left's single argument row becomes the keys, and the right argument list becomes
 * the key sets when its D() is false. If an index key exists, the single left value row and the
 * right value rows go to the condition. Any failure resets the lookup result and clears keys and
 * key sets. Null is returned whenever no predicate set is built.
 */
namespace QueryRewriting
{
    sealed class RangeKeyLookup : KeyLookup
    {

        internal RangeKeyLookup(ColumnExpression expression, MappingSpec table, ScopedMap scope, IExecutionContext executionContext, bool outer, bool reverse) : 
                           base(expression, table, scope, executionContext, outer, reverse ) {}

        protected override bool Accepts(IFieldValue left, bool lhsOnly)
        {
            return true;
        }
        protected override bool CanJoin()
        {
            return true;
        }
        protected override PredicateSet CreateOutput(IFieldValue left, IFieldValue right, bool usefilter, bool uniqueScan)
        {
            // get result column
            ErrorSink sink = this.schema.wv();
            var leftCriteria = (SubqueryInCriteria)left;
            var rightCriteria = (SubqueryInCriteria)right;
            if (this.hasLookup)
            {
                var apply = leftCriteria.GetArguments(sink, false);
                if( apply != null && apply.lK()==1)
                {
                    // Key sets are recorded only after a single left argument row has set the
                    // keys.
                    this.SetKeys(apply.RX(0));
                    var rightKeys = rightCriteria.GetArguments(sink, false);
                    if( rightKeys != null && !rightKeys.D())
                    {
                        SetKeySets(rightKeys);
                    }
                }
            }
            // second test
            var index = FindIndexKey();
            if( index != null )
            {
                var rows = leftCriteria.GetValueRowsFromArgs(sink, false);
                if( rows != null && rows.lK()==1)
                {
                    var rightRows = rightCriteria.GetValueRowsFromArgs(sink, false);
                    if( rightRows != null && ! rightRows.D())
                    {
                        // The keys and key sets recorded above are passed along with the current
                        // lookup result.
                        PredicateSet output = condition.f(source, index, rows.RX(0), this.GetKeys(), rightRows, GetKeySets(), uniqueScan, this.GetLookupResult(), context);
                        if( output != null )
                        {
                            return output;
                        }
                    }
                }
                ResetLookup();            // lookup could not be used
                this.SetKeys(null);
                SetKeySets(null);
            }
            // Without an index key, any keys set above stay in place and null is returned.
            return null;
        }
    } // class RangeKeyLookup

}
