/*
 * Sets metadataBuilder to new Dataverse settings first. It then throws a 500 error when
 * IsChangeTrackingEnabled holds for the context, filling the message's table slot from the query
 * command. Otherwise it runs the inherited PickListQuery Execute.
 */
using System;

namespace DataProvider.Metadata
{
	internal class ChangeTrackingGuard : PickListQuery, ICommand
	{
		#region Interface Implementations
		public void Execute(ExecutionContext scanContext)
		{
			metadataBuilder = new DataverseConnectionSettings();

			if (DataverseConnectionSettings.IsChangeTrackingEnabled(scanContext))
			{
				string errorCode = "500";
				string errorMessage = "The change tracking feature is not supported for the [{0}] table.";
				object[] errorMessageArgs = new Object[] {((QueryCommand)scanContext.RG("query")).qK().S()};

				throw ErrorFactory.CreateError(errorCode, errorMessage, errorMessageArgs);
			}

			base.Execute(scanContext);
		}
		#endregion
	}
}
