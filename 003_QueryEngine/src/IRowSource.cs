/*
 * Declares getters for rows, a schema context and a list of values.
 */
namespace QueryEngine {
internal interface IRowSource {
QueryMode GetRows();

ExpressionContext GetSchema();

ResultList<object> GetValues();
}
}
