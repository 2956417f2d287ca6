/*
 * Node that can be marked against a row and index with a selection flag. It reports its mark, its
 * selection and its parent row.
 */
namespace QuickBooksAdapter {
    interface IMarkedNode : ISelectable, INodeBase, IValueHolder, IElement {
        void Mark(IEntityCollection row, int index, bool selected);
        bool IsMarked();
        bool IsSelected();
        IEntityCollection GetParent();
    }
}
