/*
 * Declares a single Complete callback with no arguments or result.
 */
namespace QueryEngine {
internal interface ICompletable {
void Complete();
}
}
