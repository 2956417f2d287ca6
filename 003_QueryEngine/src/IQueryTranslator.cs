/*
 * Declares a Quoter factory, parsing of a formatter into query or filter expressions, and
 * rendering of expressions back to text.
 */
namespace QueryEngine {
internal interface IQueryTranslator {
Quoter CreateContext();

ISqlExpression ParseQuery(AggregateFormatter formatter);

SqlExpression ParseFilter(AggregateFormatter formatter);

string RenderQuery(ISqlExpression expression);

string RenderFilter(SqlExpression expression);

string RenderExpression(AggregateFormatter formatter);
}
}
