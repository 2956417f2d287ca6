namespace CrmConnector
{
	/// <summary>
	/// <para xml:lang="en">
	/// Provides the retrieve operation of the connector. The operation processes the 
	/// attributes of the connector context for operation specific variables, then uses the 
	/// data of the connection and the operation specific data to request the records.
	/// </para>
	/// </summary>
	internal class CrmRetrieveCommand : CrmRequestBuilder, IConnector
	{
		/// <summary>
		/// <para xml:lang="en">
		/// Retrieves the filter text of the operation.
		/// </para>
		/// </summary>
		/// <returns>
		/// <para xml:lang="en">
		/// An empty string.
		/// </para>
		/// </returns>
		public string GetFilterText()
		{
			string vbString = "";
	
			return vbString;
		}

		public void Execute(ConnectorContext i)
		{
			Initialize(i);
			// Must follow Initialize, which sets the deployment type the profile is built from.
			DeploymentProfile a = DeploymentProfile.Create(deploymentType);

			ApplySecurityContext(a);

			// The entity set is named with its configured case-sensitive spelling, or lowercased
			// when it has none.
			requestParams.Io("entityset", GetCaseSensitiveName(i.no("table")));

			((Dispatcher)i).aF(a.CreateTicketReader(), requestParams);
		}

		public CrmRetrieveCommand () {}
	}
}
