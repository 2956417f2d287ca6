/*
 * Sequence that is also an element. It has an unbounded test and a Trim that takes a removeEmpty
 * flag and returns a range list.
 */
using System.Collections.Generic;

namespace QuickBooksAdapter {
    interface IRangeList : ISequence, IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, System.Collections.IEnumerable, IElement {
        bool IsUnbounded();
        IRangeList Trim(bool removeEmpty);
    }
}
