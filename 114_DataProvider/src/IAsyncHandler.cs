/*
 * One-method contract processing an ExecutionContext together with a CacheTable; IResponseWriter
 * extends it.
 */
namespace DataProvider
{
	internal interface IAsyncHandler
	{
		void Process(ExecutionContext context, CacheTable table);
	}
}
