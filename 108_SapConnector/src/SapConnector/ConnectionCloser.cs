namespace SapConnector
{
	internal class ConnectionCloser : RfcConnector, IOperation
	{
		/**
		 * Return an xml string indicating how this object is configured.
		 * 
		 */
		public string Describe()
		{
			string info = "<rsb:info desc='Get columns and data from a table.'>" +
				 ConnectorBase.M +
				"<input name='ConnectionGuid#'    desc='A unique guid used to identify an individual connection to QuickBooks.'/>" + 
				"</rsb:info>";

			return info;
		}
		
		/**
     * Closes and removes each cached connection whose guid is passed in.
     */
		public void CloseCachedConnections(ActionContext context)
		{
			int count = context.Sj("ConnectionGuid");

			for (int i = 0;i < count;i++)
			{
				string guid = context.at("ConnectionGuid",i);

				if (RfcConnector.ConnectionCache.ContainsKey(guid))
				{
					RfcFunctionCall call = (RfcFunctionCall)RfcConnector.ConnectionCache.w(guid);
					DisposeCachedConnection(call,guid);
				}
			}
		}
	}
}
