/*
 * Declares access to a batch's rows, its row items by name and a classifier status.
 */
namespace QueryEngine {
internal interface IResultBatch {
ResultList<QueryParameter> GetRows();

ResultList<IRowItem> GetRowsByName(string name);

ExpressionClassifier GetStatus();
}
}
