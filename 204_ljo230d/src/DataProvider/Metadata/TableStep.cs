/*
 * Runs the ListNavigationHandler request flow with new Dataverse connection settings, and
 * GetDefaultText returns an empty string.
 */
namespace DataProvider.Metadata
{
	internal class TableStep : ListNavigationHandler, ICommand
	{
		#region Interface Implementations

		public void Execute(ExecutionContext scanContext)
		{
			this.ProcessRequest(scanContext, new DataverseConnectionSettings());
		}

		public string GetDefaultText()
		{
			string qe = "";
			return qe;
		}
		#endregion
	}
}
