/*
 * Exposes the node lists held by a block as a RowList.
 */
namespace DataProviderSettings {
    internal interface IBlockIndex {
        RowList<INodeList> GetLists();
    }
}
