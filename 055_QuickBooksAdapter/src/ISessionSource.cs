/*
 * Supplies an ISessionState.
 */
namespace QuickBooksAdapter {
    interface ISessionSource {
        ISessionState GetSession();
    }
}
