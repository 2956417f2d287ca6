/*
 * Manages items that belong to rows. They are read by row id or integer key and changed one at a
 * time or as ranges; single Add and Update return a CounterValueBase, and deletes return nothing.
 */
using System.Collections.Generic;

namespace AccessDataProvider {
    internal interface IItemCollection {
        IItemStore GetStore();
        int GetCount(int rowId);
        ResultList<IDataRecord> GetRows(int rowId);

        /// <summary>
        /// This GetRows overload takes a collection of column names to restrict the records it
        /// returns.
        /// </summary>
        ResultList<IDataRecord> GetRows(int rowId,
                    ICollection<string> columns);

        ResultList<IComparableItem> GetItems(IntegerValueBase key);
        /// <summary>
        /// Add accepts either a raw name-to-value dictionary or a prepared item.
        /// </summary>
        CounterValueBase Add(IDictionary<string, object> values);
        CounterValueBase Add(IComparableItem item);
        void AddRange(ICollection<IComparableItem> items);
        CounterValueBase Update(IDataRecord record);
        CounterValueBase Update(IComparableItem item);
        void UpdateRange(ICollection<IComparableItem> items);
        void Delete(IDataRecord record);
        void Delete(IComparableItem item);
        void DeleteRange(ICollection<IComparableItem> items);
        /// <summary>
        /// DeleteAll clears by row id or by integer key, matching the two lookup forms.
        /// </summary>
        void DeleteAll(int rowId);
        void DeleteAll(IntegerValueBase key);
    }
}
