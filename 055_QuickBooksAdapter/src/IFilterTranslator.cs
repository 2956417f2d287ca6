/*
 * Translates a FilterNode into a Kvj value.
 */
namespace QuickBooksAdapter {
    interface IFilterTranslator {
        Kvj Translate(FilterNode filter);
    }
}
