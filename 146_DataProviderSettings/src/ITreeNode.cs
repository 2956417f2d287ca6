/*
 * Node bound to a client table and alias, with source and target entity links, an outer flag,
 * depth, per-index columns, a parent and a joined node. CreateJoin builds a join from an index and
 * a JoinGraph edge direction, which the node reports back through GetJoinIndex and
 * GetJoinDirection. AppendTo writes the node into a string buffer.
 */
namespace DataProviderSettings {
    internal interface ITreeNode : INode, IParentNode, ISortable, ILeaf {
        ClientInfo GetTable();
        void SetTable(ClientInfo table);
        string GetTableAlias();
        EntityLink GetSourceLink();
        EntityLink GetTargetLink();
        bool IsOuter();
        void SetDepth(int depth);
        int GetDepth();
        void SetColumn(int index, ColumnInfo column);
        void SetParentNode(IParentNode parent);
        void SetJoinedNode(ITreeNode node);
        ITreeNode GetJoinedNode();
        ITreeNode CreateJoin(int index, JoinGraph.Edge.Direction direction);
        int GetJoinIndex();
        JoinGraph.Edge.Direction GetJoinDirection();
        StringBuffer AppendTo(StringBuffer buffer);
    }
}
