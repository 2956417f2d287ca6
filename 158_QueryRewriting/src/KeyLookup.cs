/*
 * Base for the key lookup variants. Evaluate runs CanApply and, if it agrees, calls the subclass
 * CreateOutput, passing the outer flag as usefilter and the reversed flag as uniqueScan. The
 * constructor, CanApply and SetReversed share the reversed flag and a tri-state lookup result:
 * setting reversed makes the result null, clearing it makes the result true, and subclasses call
 * ResetLookup to make it false. Subclasses store master keys and key sets here and read them back
 * when building predicate sets.
 */
using System;

namespace QueryRewriting
{

    abstract class KeyLookup
    {
        protected readonly ColumnExpression condition;
        protected readonly DatabaseSession schema;
        protected readonly MappingSpec source;
        protected readonly ScopedMap sourceSet;
        protected readonly IExecutionContext context;
        protected readonly bool isOuter;
        protected readonly bool hasLookup;
        private bool reversed;
        private bool? lookupResult = null;
        private ITableRow[] masterKeys;
        private ValueList<ITableRow[]> keySets;

        protected abstract bool Accepts(IFieldValue left, bool lhsOnly);
        protected abstract PredicateSet CreateOutput(IFieldValue left, IFieldValue right, bool usefilter, bool uniqueScan );
        protected abstract bool CanJoin();

        protected KeyLookup(ColumnExpression expression, MappingSpec table, ScopedMap scope, IExecutionContext executionContext, bool outer, bool reverse)
        {
            this.condition = expression;
            this.source = table;
            this.sourceSet = scope;
            this.context = executionContext;
            this.isOuter = outer;
            this.SetReversed(reverse);                   // default
            this.schema = executionContext.GetContext();
            // hasLookup is fixed at construction from the table, and later decides whether
            // subclasses record keys.
            this.hasLookup = this.schema.u(table);
        }
        private bool CanApply(IFieldValue left, IFieldValue right)
        {
            var columns = this.schema.v(QueryItem.ResultColumns);
            // If schema.s() is false and a join is possible, the lookup is never applied. reversed
            // is cleared only when the right operand or the condition refers to the result
            // columns.
            if( !this.schema.s() && this.CanJoin() )
            {
                if( this.ContainsTarget(right,columns) || this.condition.ba(columns) ) 
                {
                    this.SetReversed(false);
                }
                return false;
            }
            else if( this.Accepts(left, this.reversed) == false )
            {
                return false;
            }
            else if( this.condition.ba(columns) ) return false; 
            // Reaching here marks the lookup reversed, so its result is null until a subclass
            // resets it.
            SetReversed(true);
            return true;
        }
        private bool ContainsTarget(IFieldValue value, ValueList<Object> targets)
        {
            // A null target list matches nothing.
            if( targets == null )
            {
                return false;
            }
            // Subquery criteria are matched by reference against each target. Other values
            // delegate to their own ba check.
            if( value is SubqueryInCriteria)
            {
                Object target = ((SubqueryInCriteria)value).GetTargetValue();
                foreach(Object other in targets)
                {
                    if(other == target )
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return value.ba(targets);
            }
        }

        // exposed interface

        internal PredicateSet Evaluate(IFieldValue left, IFieldValue right)
        {
            if( CanApply(left,right) == false )
            {
                return null;
            }
            return this.CreateOutput(left,right,this.isOuter,this.reversed);
        }
        protected void ResetLookup()
        {
            this.lookupResult=false;
        }
        protected void SetKeys(ITableRow[] keys)
        {
              this.masterKeys = keys;
        }
        protected void SetKeySets(ValueList<ITableRow[]> sets)
        {
            this.keySets = sets;
        }
        internal bool IsForward()
        {
             // Returns the reversed flag itself.
             return this.reversed;
        }
        internal bool? GetLookupResult()
        {
            return this.lookupResult;
        }
        internal ITableRow[] GetKeys()
        {
            return this.masterKeys;
        }
        internal ValueList<ITableRow[]> GetKeySets()
        {
            return this.keySets;
        }
        protected IndexDescriptor FindIndexKey()
        {
            var found = this.schema.N(condition.GetTarget());
            // Only an index descriptor for which md() holds is returned; anything else gives null.
            IndexDescriptor index = found is IndexDescriptor && ((IndexDescriptor)found).md() ? (IndexDescriptor)found : null;
            return index;
        }
        private void SetReversed(bool value)
        {
             // Example: SetReversed(true) leaves the result unknown (null), SetReversed(false)
             // makes it true, and a later ResetLookup forces false.
             this.reversed = value;
             this.lookupResult = value ? (bool?)null : true; 
        }
    }

}
