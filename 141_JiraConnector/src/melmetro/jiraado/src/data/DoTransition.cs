/*
 * Runs a workflow transition on one issue by POSTing the transition id to the issue's transitions
 * endpoint, then returns a single row with Success set to true.
 */
using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class DoTransition : IProcedure
	{
		public string GetDescription()
		{
			return null;
		}

		public void Execute(ProcedureContext context)
		{
			string transitionId = context.GetInput("TransitionId");
			string issueIdOrKey;
			// IssueId wins when both are given, and a call with neither fails before any request
			// is made.
			if (!Utils.IsNullOrEmpty(context.GetInput("IssueId")))
			{
				issueIdOrKey = context.GetInput("IssueId");
			}
			else if (!Utils.IsNullOrEmpty(context.GetInput("IssueKey")))
			{
				issueIdOrKey = context.GetInput("IssueKey");
			}
			else
			{
				throw new ProviderException("500", "IssueId/IssueKey is required in order to perform this operation.");
			}

			JsonTemplate body = new JsonTemplate();
			// The transition id is written as a JSON number, not a string.
			body.Set("/json/transition/id", transitionId, JsonTypes<JsonKind>.Number);
			string url = Utils.Format(context.GetInput("BaseApiUrl") + "issue/{0}/transitions", issueIdOrKey);

			JIRAHttpClient client = new JIRAHttpClient(context);
			client.SetRequest(body.ToString(), url);
			client.ExecuteRequest("post");

			// All input columns are removed, so Success is the only output value.
			context.GetOutputItem().RemoveAttribute("*");
			context.SetOutput("Success", "true");
			context.Push();
		}
	}
}
