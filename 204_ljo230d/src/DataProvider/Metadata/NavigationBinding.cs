/*
 * Runs the SettingsAwareHandler request flow after dqu and dqv both take
 * connection.dM("BindOnNavigations", true). GetNavigationName returns the base result unchanged.
 */
namespace DataProvider.Metadata
{
	internal class NavigationBinding : SettingsAwareHandler, ICommand
	{
		#region Interface Implementations

		public void Execute(ExecutionContext scanContext)
		{
			global::ConnectionSettings connection = (global::ConnectionSettings)scanContext.RG("connection");
			dqu = connection.dM("BindOnNavigations", true);
			dqv = dqu;
			this.ProcessRequest(scanContext, new DataverseConnectionSettings());
		}

		#endregion

		#region Protected Methods

		protected internal override string GetNavigationName()
		{
			string tableName = base.GetNavigationName();

			return tableName;
		}

		#endregion

	}
}
