/*
 * Declares a single Handle method taking a page context.
 */
namespace QueryEngine {
internal interface IDocumentHandler {
void Handle(PageContext context);
}
}
