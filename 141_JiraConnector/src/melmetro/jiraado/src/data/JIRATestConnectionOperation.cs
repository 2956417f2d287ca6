/*
 * Checks a connection by reading the "myself" endpoint, flagging the request as a test connection
 * for error handling.
 */
using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class JIRATestConnectionOperation : ReadOperation
	{
		public override void SetupRequest()
		{
			m_url = m_baseUrl + "myself";
			// With IsTestConnection set, JIRAHttpClient.OnError does not turn a 404 into
			// RowNotFoundException.
			m_item.SetAttribute("IsTestConnection", "true");
		}
	}
}
