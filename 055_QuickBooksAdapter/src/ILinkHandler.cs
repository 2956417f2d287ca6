/*
 * Handles a single KOl value.
 */
namespace QuickBooksAdapter {
    interface ILinkHandler {
        void Handle(KOl link);
    }
}
