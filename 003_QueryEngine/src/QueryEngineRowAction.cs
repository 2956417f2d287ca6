/*
 * Declares an action that takes a page context and returns nothing.
 */
namespace QueryEngine {
internal delegate void RowAction(PageContext context);
}
