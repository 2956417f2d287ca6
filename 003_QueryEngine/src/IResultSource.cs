/*
 * Declares a single getter returning a list of node lists.
 */
namespace QueryEngine {
internal interface IResultSource {
ResultList<INodeList> GetResults();
}
}
