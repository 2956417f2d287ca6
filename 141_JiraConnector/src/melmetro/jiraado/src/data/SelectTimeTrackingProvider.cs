/*
 * Sends a PUT to Jira's time tracking configuration endpoint with the given Key in a JSON body. It
 * then outputs Success as true; the Jira response is not parsed.
 */
using System;

using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class SelectTimeTrackingProvider : IProcedure
	{
		public void Execute(ProcedureContext context)
		{
			string key = context.GetInput("Key");
			JsonBuilder body = new JsonBuilder();
			// The body carries only the key, as a JSON string, for example {"key": "..."}.
			body.Set("/json/key", key, JsonTypes<JsonKind>.String);
			string url = context.GetInput("BaseApiUrl") + "configuration/timetracking";

			JIRAHttpClient client = new JIRAHttpClient(context, null);
			client.SetRequest(body.ToString(), url);
			client.SendRequest("put");

			context.GetOutputItem().RemoveAttribute("*");
			context.SetOutput("Success", "true");
			context.Push();
		}

		public string GetDescription()
		{
			return "";
		}
	}
}
