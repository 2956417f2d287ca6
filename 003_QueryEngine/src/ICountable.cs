/*
 * Declares a single member that reports an integer count.
 */
namespace QueryEngine {
internal interface ICountable {
int GetCount();
}
}
