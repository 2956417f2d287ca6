/*
 * Contract for a component that takes its whole content as one string through Load.
 */
namespace QuickBooksAdapter {
    interface ContentProvider {
        void Load(string content);
    }
}
