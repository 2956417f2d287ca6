/*
 * Default join strategy wrapping a join operator. NextRow pulls the operator's next result.
 * EmitMatch combines a left and right row, filters the result and appends survivors to the output
 * list, remembering whether this pair matched. IsPending reports that flag only for inner joins.
 * The virtual hooks let subclasses buffer, hold back or pad rows.
 */
using System;

namespace QueryRewriting
{

    class MergeCursor : IJoinStrategy {
 
        private IJoinOperator joinOperator;
        private IFieldSet condition;
        private bool matched;

        internal MergeCursor(IJoinOperator op)
        {
            this.joinOperator = op;
        }
        protected IRowList2 JoinRows(IRowList2 left, IRowList2 right)
        {
            return this.joinOperator.CombineRow(left,right);
        }
        protected JoinKind GetStatus()
        {
            return this.joinOperator.GetMode();
        }
        protected bool IsMatched()
        {
            return this.matched;
        }
        protected virtual IRowList2 FilterRow(IRowList2 left, IRowList2 right, IRowList2 joined )
        {
            // With no condition every combined row passes. Otherwise only a True evaluation
            // passes, so both False and Unknown reject the row.
            IRowList2 result = (this.condition == null || this.condition.JT(joined).Equals(ThreeValuedBool.True)) ? joined : null;
            return result;
        }
        // Interface implementation
        public void SetKey(IFieldSet a) {
            this.condition = a;
        }
        public virtual bool CanEmitEarly() {
            return true;
        }
        public virtual bool ConsumeFlag() {
            return true;
        }
        public virtual IRowList2 NextRow(IRowList2 a) {
            return joinOperator.NextResult();
        }
        public bool EmitMatch(IRowList2 left, IRowList2 right, ValueList<IRowList2> results)
        {
            IRowList2 row = FilterRow(left,right,this.JoinRows(left,right));                // an element tested successfully for the condition
            // matched is overwritten on every call and read later through IsMatched and IsPending.
            this.matched = row != null;
            if( this.matched )
            {
                results.Add(row);
            }
            return this.matched;
        }
        public virtual bool IsPending(bool a)
        {
            return this.GetStatus() == JoinKind.Inner && this.matched;
        }
        public virtual void OnRowEmitted(IRowList2 a, ValueList<IRowList2> results)
        {}

    } // class MergeCursor

}
