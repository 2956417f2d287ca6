/*
 * Entity collection of groups. It wraps an inner item collection that can be read and replaced,
 * and adds Reset, a group count and a redeclared GetHashCode.
 */
using System.Collections.Generic;

namespace QuickBooksAdapter {
    interface IGroupList : IEntityCollection, IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, System.Collections.IEnumerable {
        void Reset();
        IEntityCollection GetItems();
        void SetItems(IEntityCollection items);
        int GetHashCode();
        int GetGroupCount();
    }
}
