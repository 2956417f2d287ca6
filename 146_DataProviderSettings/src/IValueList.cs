/*
 * Enumerable cursor over value trees with move, skip, current, first and last, reset, tree
 * binding, an error slot, and count, offset and limit settings.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataProviderSettings {
    internal interface IValueList : IEnumerable<IValueTree>, System.Collections.IEnumerable {
        bool MoveNext();
        bool Skip(int count);
        IValueTree GetCurrent();
        IValueTree GetFirst();
        void SetTree(IEntryTree tree);
        void Reset();
        void SetError(ProviderException error);
        IValueTree GetLast();
        bool HasError();
        int GetCount();
        void SetCount(int count);
        int GetOffset();
        void SetOffset(int offset);
        int GetLimit();
        void SetLimit(int limit);
    }
}
