/*
 * Extends ExpressionList3 with a sorted flag and a link to a parent ISortedItemList; Reverse only
 * clears the flag, and GetSortedCopy returns the parent rather than a new copy.
 */
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>Implements ordinal expressions for expressions within expressions.</p>
    /// </summary>

    internal class FlaggedList : ExpressionList3, ISortedList, IItemList
    {
        // Ordinal controller
        private bool sorted;
        // Parent expression
        private ISortedItemList parent;

        public FlaggedList(int capacity, bool isSorted, ISortedItemList parentList)
            : base(capacity)
        {
            sorted = isSorted;
            parent = parentList;
        }

        /// <summary>
        /// CloneList uses this constructor, so a clone keeps the flag and the same parent
        /// reference.
        /// </summary>
        private FlaggedList(FlaggedList source) : base((IItemList)source)
        {
            sorted = source.sorted;
            parent = source.parent;
        }

        public bool IsSorted() { return sorted; }

        public void Reverse() { sorted = false; }

        public ISortedItemList GetSortedCopy() { return parent; }

        protected override ExpressionList3 CloneList()
        {
            return new FlaggedList(this);
        }
    }
}
