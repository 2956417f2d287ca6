/*
 * Entity collection that adds a dirty flag, a Refresh call and access to its IRangeList.
 */
using System.Collections.Generic;


namespace QuickBooksAdapter {
    interface IEntityList : IEntityCollection, IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, System.Collections.IEnumerable {
        bool IsDirty();
        void Refresh();
        IRangeList GetRangeList();
    }
}
