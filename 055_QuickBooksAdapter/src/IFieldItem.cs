/*
 * Field node in a node tree. It combines selectable, node, value-holder and element behavior with
 * a table, name, filter, condition, grouping and hidden flags, an index and column binding. It
 * also supports copying, an EBG.Fw.FP function with its own index, and WriteTo, which writes into
 * a QbXmlBuffer and returns one.
 */
namespace QuickBooksAdapter {
    interface IFieldItem : ISelectable, INodeBase, IValueHolder, IElement {
        TableMeta GetTable();
        void SetTable(TableMeta table);
        string GetName();
        FilterNode GetFilter();
        FilterNode GetCondition();
        bool IsGrouped();
        void SetIndex(int index);
        int GetIndex();
        void SetColumn(int index, ColumnInfo column);
        void SetNode(INodeBase node);
        void CopyFrom(IFieldItem other);
        void SetHidden(bool hidden);
        IFieldItem GetOriginal();
        IFieldItem WithFunction(int index, EBG.Fw.FP function);
        int GetFunctionIndex();
        EBG.Fw.FP GetFunction();
        QbXmlBuffer WriteTo(QbXmlBuffer buffer);
    }
}
