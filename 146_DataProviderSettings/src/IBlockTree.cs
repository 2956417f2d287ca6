/*
 * Declares a tree of blocks that is initialized with a schema host, a depth and columns, then
 * merged, advanced, filtered, transformed and closed. It reports its node lists, size, depth,
 * columns, sorted and closed state, and whether it supports a list of join kinds.
 */
namespace DataProviderSettings {
    internal interface IBlockTree {
        void SetBounds(int start, int end, int min, int max);
        IBlockIndex GetIndex();
        int GetSize();
        void Initialize(ISchemaHost host, int depth, ColumnInfo[] columns);
        void SetSorted(bool sorted);
        void Merge(IBlockTree other);
        bool Advance(bool force);
        RowList<INodeList> Filter(RowList<INodeList> lists);
        RowList<INodeList> GetLists();
        int GetDepth();
        ColumnInfo[] GetColumns();
        bool Close(bool force);
        bool IsSorted();
        bool IsClosed();
        void SetWriter(IWriterSink writer);
        INodeList Transform(INodeList list);
        bool SupportsJoins(RowList<JoinKind> mcsL);
        string GetDescription();
    }
}
