/*
 * Extends IErrorHandler with start, failure and end callbacks for a page context.
 */
namespace QueryEngine {
internal interface IFailureHandler :  IErrorHandler {
void OnStart(PageContext context);

void OnFailure(PageContext context, MetadataException error);

void OnEnd(PageContext context);
}
}
