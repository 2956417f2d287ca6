/*
 * Runs the ForwardingHandler request flow with a new DataverseConnectionSettings instance.
 */
namespace DataProvider.Metadata
{
	internal class ViewStep : ForwardingHandler, ICommand
	{
		#region Interface Implementations
		public void Execute(ExecutionContext scanContext)
		{
			this.ProcessRequest(scanContext, new DataverseConnectionSettings());
		}
		#endregion
	}
}
