/*
 * OptionSetStep runs the ReportHandler request flow with new Dataverse connection settings, and
 * GetDefaultText returns an empty string.
 */
namespace DataProvider.Metadata
{
	internal class OptionSetStep : ReportHandler, ICommand
	{
		#region Interface Implementations
		public void Execute(ExecutionContext scanContext)
		{
			this.ProcessRequest(scanContext, new DataverseConnectionSettings());
		}
		#endregion

		#region OData Overrides
		public string GetDefaultText()
		{
			string qe = "";
			return qe;
		}
		#endregion
	}
}
