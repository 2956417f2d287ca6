/*
 * Key lookup where the left operand is a table column. It accepts only columns of the looked-up
 * table and can join only when an index key is found. CreateOutput first tries to get a predicate
 * set from the condition over that index, with fetch-all disabled on the right criteria and
 * re-enabled afterwards. If that yields nothing, it falls back to SQL text prefixed with the
 * column's code, or to the literal FALSE when no text is built. When text exists and the table has
 * a lookup, the left column and the right criteria's columns are recorded as keys for the
 * condition group.
 */
using System;

namespace QueryRewriting
{
    sealed class ExactKeyLookup : KeyLookup
    {

        internal ExactKeyLookup(ColumnExpression expression, MappingSpec table, ScopedMap scope, IExecutionContext executionContext, bool outer, bool reverse) : 
                           base(expression, table, scope, executionContext, outer, reverse ) {}

        protected override bool Accepts(IFieldValue left, bool lhsOnly)
        {
            // the column must belong to the looked up table
            bool sameTable = IdentifierUtils.C(((ITableRow)left).bm().v(), source.v());
            if( sameTable == false ) return false;
            // In the left-only case, when schema.q() holds, the condition is given
            // ThreeValuedBool.True and the lookup is declined.
            if( lhsOnly && schema.q() )
            {
                condition.JK(ThreeValuedBool.True);
                return false;
            }
            return true;
        }
        protected override bool CanJoin()
        {
            return this.FindIndexKey() != null;
        }
        protected override PredicateSet CreateOutput(IFieldValue left, IFieldValue right, bool usefilter, bool uniqueScan )
        {
            var column = ((ComparisonExpression)condition.GetTarget()).D();
            String text = null;
            var index = FindIndexKey();
            if( index != null )
            {
                ((KeyListCriteria)right).DisableFetchAll();
                try { 
                    SchemaNode[] columns = {column};
                    ValueList<SchemaNode[]> apply = ((KeyListCriteria)right).GetValueRows(usefilter);
                    // The single column comes from the comparison target. A non-null result is
                    // returned directly.
                    PredicateSet output = condition.f(source, index, columns, null, apply, null, uniqueScan, this.GetLookupResult(), context);
                    if( output != null )
                    {
                        return output;       // no additional process required
                    }
                    usefilter = false;  // cannot be done condition needs to be applied as a final expression vs. the table
                } 
                finally {
                    ((KeyListCriteria)right).EnableFetchAll();
                }
                // Built after the finally block, so fetch-all is enabled again. usefilter is false
                // here if the index attempt returned null.
                text = ((KeyListCriteria)right).BuildSqlText(usefilter);
            }
            else
            {
                text = ((KeyListCriteria)right).BuildSqlText(usefilter);
            }
            if( text != null )
            {
                // Example: column code C and right text T combine to "C T".
                var builder = new TextBuilder();
                var code = CodeContext.N();
                builder.ZT(code.bJ(column));
                builder.ZT(" ").ZT(text);
                text = builder.ToString();
            }
            ConditionGroup keys = null;
            if( text == null )
            {
                ResetLookup();      // reset range marker, we could not reverse the final expression
                text = "FALSE";
            }
            else if( hasLookup )
            {
                // Only the left column becomes the master key. The right criteria supplies the
                // key-set columns built with the same usefilter value.
                SetKeys( new ITableRow[] { (ITableRow)left } );
                SetKeySets( ((KeyListCriteria)right).BuildSqlColumns(usefilter) );
                keys = condition.C(source, sourceSet, context, GetKeys(), GetKeySets());
            }
            return new PredicateSet(uniqueScan, text, this.GetLookupResult(), keys, context);
        }
    } // class ExactKeyLookup

}
