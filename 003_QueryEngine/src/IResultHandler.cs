/*
 * Declares a single callback taking a result parameter set, implemented by SelectCommand.
 */
namespace QueryEngine {
internal interface IResultHandler {
void ApplyResult(IRequestParameters result);
}
}
