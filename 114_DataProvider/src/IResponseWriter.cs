/*
 * Extends IAsyncHandler, so implementers also provide Process alongside the body, error and finish
 * steps.
 */
namespace DataProvider
{
	internal interface IResponseWriter : IAsyncHandler
	{
		void WriteBody(ExecutionContext context);
		void WriteError(ExecutionContext context, DataAccessException error);
		void Finish(ExecutionContext context);
	}
}
