/*
 * Delegate that receives an ExecutionContext and returns nothing.
 */
namespace DataProvider
{
	internal delegate void DocumentHandler(ExecutionContext context);
}
