/*
 * Node that exposes an FAF index and its FAz index type.
 */
namespace QuickBooksAdapter {
    interface IIndexNode : ISelectable, INodeBase, IValueHolder, IElement {
        FAF GetIndex();
        FAz GetIndexType();
    }
}
