/*
 * Node of a query tree with a name, alias, description, parent, children, id, level and leaf. It
 * reports its kind through root, leaf, join, filter, projection, aggregate, sort and distinct
 * checks, can replace a child, and takes a schema tree and schema host. GetColumn looks up by
 * table and column index, and GetFirst and GetLast pick leaves from a node list.
 */
namespace DataProviderSettings {
    internal interface IParentNode : ISortable {
        string GetName();
        IParentNode GetParent();
        void Replace(INode oldNode, INode newNode);
        RowList<INode> GetChildren();
        bool IsRoot();
        bool IsLeaf();
        bool IsJoin();
        bool IsFilter();
        bool IsProjection();
        bool IsAggregate();
        bool IsSort();
        bool IsDistinct();
        void SetSchemaTree(ISchemaTree tree);
        string GetAlias();
        string GetDescription();
        int GetLevel();
        void SetLevel(int level);
        int GetId();
        void SetId(int id);
        ColumnInfo GetColumn(int table, int column);
        void SetSchemaHost(ISchemaHost host);
        ILeaf GetFirst(INodeList list);
        ILeaf GetLast(INodeList list);
        IParentNode[] GetParents();
        bool Contains(IParentNode node);
        void SetLeaf(ILeaf leaf);
        ILeaf GetLeaf();
    }
}
