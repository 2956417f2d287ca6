/*
 * A value sequence that carries a pending flag and an entry-list cookie, both set at construction.
 * Seal clears the flag, and copies share their source's cookie.
 */
namespace DataProvider {
    internal class ColumnGroup
     : ValueSequence
     , IChildBucket
     , IChildCollection
     , System.Collections.Generic.IList<IElement>
     , System.Collections.Generic.ICollection<IElement>
     , System.Collections.Generic.IEnumerable<IElement>
     , System.Collections.IEnumerable
     {
        private bool pending;

        private IEntryList
        cookie;
        public ColumnGroup(int capacity, bool pending, IEntryList cookie) : base(capacity)
        {
            this.pending = pending;
            this.cookie = cookie;
        }

        private ColumnGroup(ColumnGroup other) : base((IChildCollection)other)
        {
            this.pending = other.pending;
            // The cookie is shared by reference, not duplicated, so the copy and its source hold
            // the same entry list.
            this.cookie = other.cookie;
        }

        public bool IsSealed()
        {
            // Returns the pending flag itself. It is true from construction when pending was
            // passed as true, and false after Seal.
            bool result = this.pending;
            return result;
        }

        public void Seal()
        {
            this.pending = false;
        }

        public IEntryList
        GetCookie()
        {
            IEntryList result = this.cookie;
            return result;
        }

        protected override ValueSequence CreateCopy()
        {
            ValueSequence copy = new ColumnGroup(this);
            return copy;
        }
    }
}
