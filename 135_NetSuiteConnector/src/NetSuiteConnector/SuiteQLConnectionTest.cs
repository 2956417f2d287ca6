/*
 * Checks a connection by sending a fixed SuiteQL query for customer ids and reading the reply
 * synchronously with a QueryResponseReader.
 */
namespace NetSuiteConnector {
	internal class SuiteQLConnectionTest : NetSuiteRequest, IRecordHandler {

		public string GetLabel() {
			string text = "";
			return text;
		}

		public void RunConnectionTest(ConfigSource config) {
			Initialize(config);
			// The body is a JSON object with a single q member, and the SQL text passes through Om
			// before it is spliced in.
			string text = "{\"q\":" + StringUtil.Om("SELECT id FROM customer") + "}";
			QueryHelpers.ConfigureRequest(Record, Connection, text);
			Record.qB("url", QueryHelpers.BuildSuiteQlUrl(Connection.DD(ProviderConstants2.AccountIdSetting), 1, 0));
			QueryResponseReader reader = new QueryResponseReader();
			ExecuteSync(reader, config, Record, null);
		}
	}
}
