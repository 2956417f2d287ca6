/*
 * Reads Jira's time tracking options with a GET request; the client's default result parser turns
 * the response into the procedure's output.
 */
using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class GetTimeTrackingSettings : IProcedure
	{
		public void Execute(ProcedureContext context)
		{
			string url = context.GetInput("BaseApiUrl") + "configuration/timetracking/options";
			JIRAHttpClient client = new JIRAHttpClient(context);
			client.SetRequest(null, url);
			client.ExecuteRequest("get");
		}

		public string GetDescription()
		{
			return "";
		}
	}
}
