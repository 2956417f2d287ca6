/*
 * Reads the time tracking options with a GET to BaseApiUrl + configuration/timetracking/options;
 * the reply is handled by JiraRestRequest.
 */
namespace JiraConnector
{
    internal class GetTimeTrackingOptions : ExecutableOperation
    {
        public void Execute(OperationRequest request)
        {
            string text = request.NT("BaseApiUrl") + "configuration/timetracking/options";
            JiraRestRequest restRequest = new JiraRestRequest(request);
            restRequest.sd(null, text);
            restRequest.D("get");
        }

        public string GetDefaultValue()
        {
            string result = "";
            return result;
        }
    }
}
