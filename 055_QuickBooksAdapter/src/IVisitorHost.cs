/*
 * Visits an IVisitable item of type T and returns an int.
 */
namespace QuickBooksAdapter {
    interface IVisitorHost<T> where T:IVisitable {
        int Visit(T item);
    }
}
