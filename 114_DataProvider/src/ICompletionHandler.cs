/*
 * Single Complete call receiving the ExecutionContext.
 */
namespace DataProvider
{
	internal interface ICompletionHandler
	{
		void Complete(ExecutionContext context);
	}
}
