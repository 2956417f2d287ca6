/*
 * Copies connection settings onto the parameters of an outgoing request. It reads the "connection"
 * setting from the host context as an ITableStore and lets IntParser.AddDefaults apply its
 * defaults first. It then sets Version, ApiKey and a test-file parameter, each only when its
 * setting is non-empty.
 */
using System;

namespace QueryEngine
{
	///<summary>Adds the connection settings to the parameters of a request.</summary>
	internal class ConnectionParams
	{
		private ConnectionParams()
		{
		}

		public static void AddConnectionParams(IHostContext context, IRequestParameters parameters)
		{
			ITableStore connection = (ITableStore)context.GetSetting("connection");
			IntParser.AddDefaults(parameters, connection);

			// When a setting is empty or missing, no call is made, so any value already in
			// parameters, including one from AddDefaults, stays as it was.
			if (!MetadataHelper.IsNullOrEmpty(connection.GetStringSetting("Version")))
			{
				parameters.SetParameter("Version", connection.GetStringSetting("Version"));
			}

			if (!MetadataHelper.IsNullOrEmpty(connection.GetStringSetting("ApiKey")))
			{
				parameters.SetParameter("ApiKey", connection.GetStringSetting("ApiKey"));
			}

			if (!MetadataHelper.IsNullOrEmpty(connection.GetStringSetting("")))
			{
				parameters.SetParameter("__httptestfile", connection.GetStringSetting(""));
			}
		}
	}
}
