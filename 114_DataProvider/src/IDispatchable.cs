/*
 * Named unit that is initialized with a context and a reset flag, and dispatched to produce a
 * ContentResult.
 */
namespace DataProvider
{
	internal interface IDispatchable
	{
		void SetName(string name);
		void Initialize(ExecutionContext context, bool reset);
		ContentResult Dispatch(ExecutionContext context);
	}
}
