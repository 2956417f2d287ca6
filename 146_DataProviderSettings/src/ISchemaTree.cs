/*
 * Dictionary from node sets to link nodes, with link add and get, emptiness and bulk removal.
 */
namespace DataProviderSettings {
    internal interface ISchemaTree : IDictionaryBase<INodeSet, ILinkNode> {
        void AddLink(INodeSet key, ILinkNode link);
        ILinkNode GetLink(INodeSet k);
        bool IsEmpty();
        void RemoveAll(RowList<INodeSet> keys);
    }
}
