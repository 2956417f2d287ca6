/*
 * Accepts an IRowVisitor, in the usual visitor double dispatch.
 */
namespace QuickBooksAdapter {
    interface IVisitable {
        void Accept(IRowVisitor visitor);
    }
}
