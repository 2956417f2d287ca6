/*
 * Untyped state object that job steps and job listeners receive.
 */
namespace QuickBooksAdapter {
    interface IContextHolder {
        object GetState();
        void SetState(object state);
    }
}
