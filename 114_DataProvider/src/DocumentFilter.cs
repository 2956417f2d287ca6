/*
 * Delegate taking a DataAccessException and the execution context and returning a bool decision.
 */
namespace DataProvider
{
	internal delegate bool DocumentFilter(DataAccessException error, ExecutionContext context);
}
