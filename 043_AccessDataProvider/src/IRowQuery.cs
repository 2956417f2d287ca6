/*
 * Adds index-based lookup to a row collection (find, seek, exact seek, containment and lookup),
 * each taking key values as params.
 */
using System.Collections;
using System.Collections.Generic;

namespace AccessDataProvider {
    internal interface IRowQuery : IRowCollection, IEnumerable<IDataRecord>, IEnumerable {
        IDataTable GetIndex();
        IDataRecord Find(params object[] keys);
        bool Seek(params object[] keys);
        /// <summary>
        /// SeekWithOption puts exact before the keys because a params array must come last.
        /// </summary>
        bool SeekWithOption(bool exact, params object[] keys);
        bool Contains(params object[] keys);
        RowLookup Lookup(params object[] keys);
    }
}
