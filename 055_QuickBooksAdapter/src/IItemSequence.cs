/*
 * Enumerable cursor over IStringStore records. It offers current and next access, positioning by
 * index, a reset, the first item, emptiness and count, a RequestContext and an error slot. Paging
 * controls cover page size, offset and limit, and the limit has a setter but no getter.
 */
using System.Collections.Generic;

namespace QuickBooksAdapter {
    interface IItemSequence : IEnumerable<IStringStore>, System.Collections.IEnumerable {
        bool HasNext();
        bool MoveTo(int index);
        IStringStore GetCurrent();
        IStringStore GetNext();
        void SetContext(RequestContext context);
        void Reset();
        void SetError(QbException error);
        IStringStore GetFirst();
        bool IsEmpty();
        int CountItems();
        void SetPageSize(int size);
        int GetPageSize();
        void SetOffset(int offset);
        int GetOffset();
        void SetLimit(int limit);
    }
}
