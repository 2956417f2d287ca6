/*
 * Updates the time tracking options with a PUT to BaseApiUrl + configuration/timetracking/options.
 * workingHoursPerDay and workingDaysPerWeek are written with ValueSet H, timeFormat and
 * defaultUnit with t. Success true is then written and Tb runs.
 */
namespace JiraConnector
{
    internal class SetTimeTrackingOptions : ExecutableOperation
    {
        public void Execute(OperationRequest request)
        {
            BulkBody body = new BulkBody();
            body.Q("/json/workingHoursPerDay", request.NT("workingHoursPerDay"), ValueSet<BulkValue>.H);
            body.Q("/json/workingDaysPerWeek", request.NT("workingDaysPerWeek"), ValueSet<BulkValue>.H);
            body.Q("/json/timeFormat", request.NT("timeFormat"), ValueSet<BulkValue>.t);
            body.Q("/json/defaultUnit", request.NT("defaultUnit"), ValueSet<BulkValue>.t);
            string text = request.NT("BaseApiUrl") + "configuration/timetracking/options";
            // A null reader is passed, because only the Success row is reported.
            JiraRestRequest restRequest = new JiraRestRequest(request, null);
            restRequest.sd(body.ToString(), text);
            restRequest.S("put");
            request.TM().gI("*");
            request.IO("Success", "true");
            request.Tb();
        }

        public string GetDefaultValue()
        {
            string result = "";
            return result;
        }
    }
}
