/*
 * Expression list that carries a flag and an owning row list. The flag starts from the constructor
 * argument and can only be cleared afterwards.
 */
namespace QueryRewriting
{
    class FlaggedRow : ExpressionList, IRowCollection
    {
        private bool flagged;
        private IRowList owner;

        public FlaggedRow(int size, bool isFlagged, IRowList rowOwner) : base(size) { flagged = isFlagged; owner = rowOwner; }
        private FlaggedRow(FlaggedRow other) : base((IRowList2)other) { this.flagged = other.flagged; this.owner=other.owner; }
        public bool IsFlagged()
        {
            return flagged;
        }
        public void ClearFlag()
        {
            this.flagged=false;
        }
        public IRowList GetOwner()
        {
           return owner;
        }
        // copy keeps the flag and the owner
        protected override ExpressionList CloneList()
        {
          return new FlaggedRow(this);
        }

    } // class FlaggedRow

}
