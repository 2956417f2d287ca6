/*
 * Prepared with an ExecutionContext and executed against an IExecutionScope.
 */
namespace DataProvider
{
	internal interface IInfoKeyword
	{
		void Prepare(ExecutionContext context);
		void Execute(IExecutionScope scope);
	}
}
