/*
 * Runs the NavigationHandler request flow with new Dataverse connection settings, and
 * GetDefaultText returns an empty string.
 */
namespace DataProvider.Metadata
{
	internal class SchemaLoader : NavigationHandler, ICommand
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
