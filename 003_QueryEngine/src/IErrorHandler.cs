/*
 * Declares a single method that handles an error for a page context and keyword entry.
 */
namespace QueryEngine {
internal interface IErrorHandler {
void HandleError(PageContext context, KeywordEntry entry);
}
}
