/*
 * Updates Jira's time tracking options with one PUT request and then outputs Success as true. The
 * request body carries working hours per day, working days per week, the time format and the
 * default unit. No result parser is given, so only the Success value is returned.
 */
using System;

using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class SetTimeTrackingSettings : IProcedure
	{
		public void Execute(ProcedureContext context)
		{
			JsonBuilder body = new JsonBuilder();
			// The hours and days are typed as JSON numbers and the format and unit as strings, so
			// the input values must be numeric text for the first two.
			body.Set("/json/workingHoursPerDay", context.GetInput("workingHoursPerDay"), JsonTypes<JsonKind>.Number);
			body.Set("/json/workingDaysPerWeek", context.GetInput("workingDaysPerWeek"), JsonTypes<JsonKind>.Number);
			body.Set("/json/timeFormat", context.GetInput("timeFormat"), JsonTypes<JsonKind>.String);
			body.Set("/json/defaultUnit", context.GetInput("defaultUnit"), JsonTypes<JsonKind>.String);
			string url = context.GetInput("BaseApiUrl") + "configuration/timetracking/options";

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
