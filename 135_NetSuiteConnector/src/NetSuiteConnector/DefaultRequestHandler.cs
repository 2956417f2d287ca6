/*
 * Initializes the request, drops the cached column table for the connection's account id setting,
 * and then hands the config and record to Client.f.
 */
namespace NetSuiteConnector
{
	internal class DefaultRequestHandler : NetSuiteRequest, IRecordHandler
	{
		public void Execute(ConfigSource config)
		{
			Initialize(config);
			ColumnLister.RemoveCachedTable(Connection.DD(ProviderConstants2.AccountIdSetting));
			Client.f(config, Record);
		}

		public string GetDefaultText()
		{
			string text = null;
			return text;
		}
	}
}
