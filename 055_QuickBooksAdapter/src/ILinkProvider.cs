/*
 * Supplies a Kwl value through GetLink.
 */
namespace QuickBooksAdapter {
    interface ILinkProvider {
        Kwl GetLink();
    }
}
