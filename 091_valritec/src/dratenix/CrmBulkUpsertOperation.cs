using dratenix;

namespace dratenix
{
	/// <summary>
	/// CrmBulkUpsertOperation - Bulk Insert/Update operation for DynamicsCRM
	/// </summary>
	internal class CrmBulkUpsertOperation : CrmExecuteOperation, JC
	{
		//
		// methods
		//


		/// <summary>
		/// Returns an empty string.
		/// </summary>
		/// <returns>
		/// The string returned from the process call.
		/// </returns>
		public string bj()
		{
			// This operation produces no process output, so it always returns an empty string.
			string result = "";

			return result;
		}


		/// <summary>
		/// This method implements bulk insert/update.
		/// </summary>
		/// <param name="server">
		/// The server object
		/// </param>
		public void Mq(HMb server)
		{

			// The order matters: Initialize sets CrmVersion and Request, which the
			// version-specific operations and authentication need.
			this.Initialize(server);

			HCo operations = HCo.g(this.CrmVersion);

			this.Authenticate(operations);
			// The target table name is resolved to its configured spelling, or lower case, before
			// the bulk call is sent.
			this.Request.SetAttr("entityset", this.ResolveTableName(server.NM("table")));

			((HMf)(object)server).hq(operations.NW(), this.Request);
		}
	}
}
