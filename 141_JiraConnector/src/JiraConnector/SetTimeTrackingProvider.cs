/*
 * Selects the time tracking provider by PUTting {key}, taken from the Key input, to BaseApiUrl +
 * configuration/timetracking, then reports Success as true.
 */
namespace JiraConnector
{
    internal class SetTimeTrackingProvider : ExecutableOperation
    {
        public void Execute(OperationRequest request)
        {
            string text = request.NT("Key");
            BulkBody body = new BulkBody();
            body.Q("/json/key", text, ValueSet<BulkValue>.t);
            string text2 = request.NT("BaseApiUrl") + "configuration/timetracking";
            JiraRestRequest restRequest = new JiraRestRequest(request, null);
            restRequest.sd(body.ToString(), text2);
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
