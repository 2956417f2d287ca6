/*
 * Exposes an integer version number.
 */
namespace QuickBooksAdapter {
    interface IVersioned {
        int GetVersion();
    }
}
