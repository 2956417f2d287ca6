/*
 * Extends IExecutionContext with Execute, which runs an expression with paging, table and cursor
 * options into a batch processor, and with Run for a query target.
 */
namespace QueryEngine {
internal interface IQueryExecutor :  IExecutionContext,INode {
IBatchProcessor Execute(ISqlExpression expression, bool distinct, int offset, int limit, int start, int count, TableReference2 table, int flags, CursorOptions options);

IRowSet Run(IQueryTarget target, ResultList<QueryParameter> parameters, int maxRows, ExpressionClassifier classifier);
}
}
