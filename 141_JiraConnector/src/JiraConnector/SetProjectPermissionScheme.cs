/*
 * Assigns a permission scheme to a project with a PUT of {id} to BaseApiUrl +
 * project/{project}/permissionscheme.
 */
namespace JiraConnector
{
    internal class SetProjectPermissionScheme : ExecutableOperation
    {
        public string GetDefaultValue()
        {
            string result = null;
            return result;
        }

        public void Execute(OperationRequest request)
        {
            string schemeId = request.NT("Id");
            string project;
            // ProjectId takes precedence over ProjectKey; with neither, error 393219 is thrown
            // before any request is built.
            if (!ConnectionStringParser.Kp(request.NT("ProjectId")))
            {
                project = request.NT("ProjectId");
            }
            else if (!ConnectionStringParser.Kp(request.NT("ProjectKey")))
            {
                project = request.NT("ProjectKey");
            }
            else
            {
                throw JiraErrors.CreateError(393219, "ProjectId/ProjectKey is required in order to perform this operation.", new object[0]);
            }
            gr body = new gr();
            body.U("/json/id", schemeId, ValueSet<BulkValue>.H);
            string template = request.NT("BaseApiUrl") + "project/{0}/permissionscheme";
            // VZ fills {0} in the template with the chosen project id or key.
            string url = ConnectionStringParser.VZ(template, new string[] { project });
            JiraRestRequest restRequest = new JiraRestRequest(request);
            restRequest.sd(body.ToString(), url);
            restRequest.S("put");
            // After the PUT, gI("*") is called on the result row, Success is set to true, and then
            // Tb runs.
            request.TM().gI("*");
            request.IO("Success", "true");
            request.Tb();
        }
    }
}
