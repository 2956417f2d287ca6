/*
 * Moves an issue through a workflow transition by POSTing {transition:{id}} to BaseApiUrl +
 * issue/{issue}/transitions, then reports Success as true.
 */
namespace JiraConnector
{
    internal class TransitionIssue : ExecutableOperation
    {
        public string GetDefaultValue()
        {
            string result = null;
            return result;
        }

        public void Execute(OperationRequest request)
        {
            string transitionId = request.NT("TransitionId");
            string issue;
            // IssueId takes precedence over IssueKey; with neither, error 393219 is thrown before
            // any request is built.
            if (!ConnectionStringParser.Kp(request.NT("IssueId")))
            {
                issue = request.NT("IssueId");
            }
            else if (!ConnectionStringParser.Kp(request.NT("IssueKey")))
            {
                issue = request.NT("IssueKey");
            }
            else
            {
                throw JiraErrors.CreateError(393219, "IssueId/IssueKey is required in order to perform this operation.", new object[0]);
            }
            gr body = new gr();
            body.U("/json/transition/id", transitionId, ValueSet<BulkValue>.H);
            string template = request.NT("BaseApiUrl") + "issue/{0}/transitions";
            // VZ fills {0} in the template with the chosen issue id or key.
            string url = ConnectionStringParser.VZ(template, new string[] { issue });
            JiraRestRequest restRequest = new JiraRestRequest(request);
            restRequest.sd(body.ToString(), url);
            restRequest.D("post");
            request.TM().gI("*");
            request.IO("Success", "true");
            request.Tb();
        }
    }
}
