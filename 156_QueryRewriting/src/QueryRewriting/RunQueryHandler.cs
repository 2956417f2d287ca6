/*
 * Defines a callback given RequestArgs over QueryResult and QueryError.
 */
namespace QueryRewriting
{
	internal delegate void RunQueryHandler(RequestArgs<QueryResult, QueryError> args);
}
