using System;
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>Matches rows of a join. Left and right rows are merged through the
    /// info holder and kept only if the controlling operation accepts them.</p>
    /// </summary>

    internal class RowMatcher : IProcessor
    {
        // Storage for context information
        private IInfoHolder info;
        // The operation that controls this object
        private ITreeNode owner;
        // Whether the last grouping produced a match
        private bool matched;

        /// <summary>
        /// <p>Creates an object with the given context information.</p>
        /// </summary>
        /// <param name="holder">The context information</param>

        internal RowMatcher(IInfoHolder holder)
        {
            info = holder;
        }

        protected IItemList Join(IItemList left, IItemList right)
        {
            return info.MergeItems(left, right);
        }

        protected JoinKind GetJoinType()
        {
            return info.GetInfo();
        }

        protected bool WasMatched()
        {
            return matched;
        }

        /// <summary>
        /// <p>Returns the value if the controlling operation accepts it,
        /// otherwise null.</p>
        /// </summary>

        protected virtual IItemList CheckMatch(IItemList left, IItemList right, IItemList value)
        {
            // With no owner every merged row is accepted; otherwise only a True result counts, and
            // False or unknown rejects the row.
            IItemList retVal = (owner == null
                || owner.FindItem(value).Equals(ThreeValuedBoolean.True))
                ? value : null;
            return retVal;
        }

        /// <summary>
        /// <p>Sets the operation that controls this matcher.</p>
        /// </summary>
        /// <param name="operation">The controlling operation</param>

        public void Apply(ITreeNode operation)
        {
            owner = operation;
        }

        /// <returns>true</returns>

        public virtual bool IsBusy()
        {
            return true;
        }

        /// <returns>true</returns>

        public virtual bool IsDone()
        {
            return true;
        }

        /// <summary>
        /// <p>Returns the next value from the info holder.</p>
        /// </summary>

        public virtual IItemList ProcessItem(IItemList current)
        {
            // The current argument is ignored; the next value always comes from the info holder.
            IItemList retVal = info.GetTarget();
            return retVal;
        }

        /// <summary>
        /// Merges the rows, records whether a match was kept for later SetFlagged calls, and adds
        /// the row to the result only on a match.
        /// </summary>
        public bool TryGroup(IItemList left, IItemList right, ResultList<IItemList> value)
        {
            IItemList change = CheckMatch(left, right, Join(left, right));
            matched = change != null;
            if (matched)
                value.Add(change);
            return matched;
        }

        /// <returns>false</returns>

        public virtual bool SetFlagged(bool flag)
        {
            bool retVal = false;
            return retVal;
        }

        public virtual void AddGroup(IItemList index, ResultList<IItemList> value)
        {

        }
    }
}
