/*
 * Key lookup whose left operand is a subquery IN criteria. It always reports it can join, and
 * accepts every operand except the left-only case guarded by schema.q(). CreateOutput continues
 * only when the left criteria yields exactly one value row. It then either asks the condition for
 * a predicate set over a virtual index descriptor, with fetch-all disabled meanwhile, or falls
 * back to SQL text prefixed with the code of an array built from that row. With no text it resets
 * the lookup result and emits FALSE. Otherwise, if the table has a lookup and the criteria has
 * exactly one argument row, that row and the right columns become the keys.
 */
using System;

namespace QueryRewriting
{

    sealed class IndexKeyLookup : KeyLookup
    {

        internal IndexKeyLookup(ColumnExpression expression, MappingSpec table, ScopedMap scope, IExecutionContext executionContext, bool outer, bool reverse) : 
                           base(expression, table, scope, executionContext, outer, reverse ) {}

        protected override bool Accepts(IFieldValue left, bool lhsOnly )
        {
            if( lhsOnly && schema.q() )
            {
                condition.JK(ThreeValuedBool.True);
                return false;
            }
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
            var criteria = (SubqueryInCriteria)left;
            String text = null;
            var rows = criteria.GetValueRowsFromArgs(sink, false);
            // With zero or several value rows, text stays null and the output falls through to
            // FALSE.
            if( rows != null && rows.lK() == 1)
            {
                // second test
                if( schema.s() )
                {
                    ((KeyListCriteria)right).DisableFetchAll();
                    try { 
                        var apply = ((KeyListCriteria)right).GetValueRows(usefilter);
                        // A virtual descriptor is built here instead of calling FindIndexKey, so
                        // no schema index is required.
                        PredicateSet output = condition.f(source, new IndexDescriptor(IndexDescriptor.fd.Virtual, -1), rows.RX(0), null, apply, null, uniqueScan, this.GetLookupResult(), context);
                        if( output != null )
                        {
                            return output;       // no additional process required
                        }
                        usefilter = false;  // cannot be done condition needs to be applied as a final expression vs. the table
                    } 
                    finally {
                        ((KeyListCriteria)right).EnableFetchAll();
                    }
                    // Built after fetch-all is re-enabled. usefilter is false if the index attempt
                    // returned null.
                    text = ((KeyListCriteria)right).BuildSqlText(usefilter);
                }
                else
                {
                      text = ((KeyListCriteria)right).BuildSqlText(usefilter);
                }
                if( text != null )
                {
                    var builder = new TextBuilder();
                    var code = CodeContext.N();
                    builder.ZT(code.bJ(new ArrayExpression(rows.RX(0))));
                    builder.ZT(" ").ZT(text);
                    text = builder.ToString();
                }
            }
            ConditionGroup keys = null;
            if( text == null )
            {
                ResetLookup();      // reset range marker, we could not reverse the final expression
                text = "FALSE";
            }
            else if( hasLookup )
            {
                var arguments = criteria.GetArguments(sink, false);
                // Keys are set only for exactly one argument row. Otherwise keys stay null while
                // the text is kept.
                if( arguments != null && arguments.lK()==1 )
                {
                    this.SetKeys(arguments.RX(0));
                    SetKeySets( ((KeyListCriteria)right).BuildSqlColumns(usefilter) );
                    keys = condition.C(source, sourceSet, context, GetKeys(), GetKeySets());
                }
            }
            return new PredicateSet(uniqueScan, text, this.GetLookupResult(), keys, context);
        }
    } // class IndexKeyLookup

}
