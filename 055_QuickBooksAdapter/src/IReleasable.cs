/*
 * A single Release call. IHandlerRegistry stores its handlers as this type.
 */
namespace QuickBooksAdapter {
    interface IReleasable {
        void Release();
    }
}
