/*
 * Element list that is itself an element. It has a method-form count, indexed access, append, and
 * a Merge that takes another sequence and returns an int.
 */
using System.Collections.Generic;

namespace QuickBooksAdapter {
    interface ISequence : IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, System.Collections.IEnumerable, IElement {
        int Count();
        IElement ItemAt(int index);
        void Append(IElement item);
        int Merge(ISequence other);
    }
}
