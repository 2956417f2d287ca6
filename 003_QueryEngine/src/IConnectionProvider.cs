/*
 * Declares getting and setting a table-store connection and opening a row source for an expression
 * context.
 */
namespace QueryEngine {
internal interface IConnectionProvider {
IRowSource GetSession(ExpressionContext context);

ITableStore GetConnection();

void SetConnection(ITableStore connection);
}
}
