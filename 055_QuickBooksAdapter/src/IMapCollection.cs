/*
 * Map from IRangeList keys to IEntityList values. It adds add, find, an emptiness test and bulk
 * removal by a list of keys.
 */
namespace QuickBooksAdapter {
    interface IMapCollection : IKeyValueMap<IRangeList,IEntityList> {
        void Add(IRangeList key, IEntityList list);
        IEntityList Find(IRangeList key);
        bool IsEmpty();
        void RemoveAll(JsonFragmentList<IRangeList> keys);
    }
}
