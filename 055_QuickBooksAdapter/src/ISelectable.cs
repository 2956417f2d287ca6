/*
 * Node that adds visible and enabled flags.
 */
namespace QuickBooksAdapter {
    interface ISelectable : INodeBase, IValueHolder, IElement {
        bool IsVisible();
        bool IsEnabled();
    }
}
