/*
 * Expression tree node with a label, key and category, a root and children, and in-place
 * replacement of a child. It offers kind tests, level and position numbers, column lookup, binding
 * to an ITableModel, evaluation against a row, ancestor listing and containment tests, and a
 * stored result.
 */
namespace QuickBooksAdapter {
    interface INodeBase : IValueHolder {
        string Label();
        INodeBase GetRoot();
        void Replace(ISelectable oldNode, ISelectable newNode);
        JsonFragmentList<ISelectable> Children();
        bool IsLeaf();
        bool IsConstant();
        bool IsColumn();
        bool IsFunction();
        bool IsAggregate();
        bool IsParameter();
        bool IsNull();
        bool IsLiteral();
        void Collect(IMapCollection map);
        string Key();
        string Category();
        int Level();
        void SetLevel(int level);
        int GetPosition();
        void SetPosition(int position);
        ColumnInfo GetColumn(int index, int mode);
        void Bind(ITableModel model);
        /// <summary>
        /// Evaluate and EvaluateDefault both take a row as an IEntityCollection and return an
        /// IElement. SetResult and Last store and return an IElement of the same type.
        /// </summary>
        IElement Evaluate(IEntityCollection row);
        IElement EvaluateDefault(IEntityCollection row);
        INodeBase[] Ancestors();
        bool Contains(INodeBase node);
        void SetResult(IElement result);
        IElement Last();
    }
}
