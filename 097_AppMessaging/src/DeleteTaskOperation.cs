/*
 * Deletes one task from a task list through the Tasks REST API. Execute stores the context in the
 * inherited cfh field and gets an access token from base.i using ServiceName. It then builds the
 * task URL from the two required identifiers and sends it with D. It reports success by comparing
 * the response status line held in cft against a 204 reply.
 */
namespace App.Messaging {

internal class DeleteTaskOperation : TasksApiBase, IOperation {

    public void Execute(OperationContext context) {

        // Reject using GAE for this operation because local file system is required
        if (FormatHelpers.Y()) {
            FormatHelpers.li(context, null);

        }
        base.cfh = context;

        string tasksAccessToken = base.i(context, TasksApiBase.ServiceName);

        // Generate REST call, based on https://developers.google.com/google-apps/tasks/v1/reference/tasks/delete
        string path = TasksApiBase.TasksBaseUrl + "lists/";

        string tasklistid = context.we("tasklistid");
        string taskid = context.we("taskid");

        if (FormatHelpers.jY(tasklistid) || FormatHelpers.jY(taskid)) {
            throw new ConnectorException("The 'tasklistid' and 'taskid' parameter must be specified.");
        }

        path = path + tasklistid + "/tasks/" + taskid;

        // Execute Request
        string result = "";
        try {
            // Delete task
            result = D(ConnectorBase.A,null, tasksAccessToken, path);
        } catch(ConnectorException2 e) {
            // Which exception the caller sees depends on the jY check of result: either a
            // ConnectorException carrying result, or whatever ThrowApiError builds from e.
            if (!(FormatHelpers.jY(result))) {
                throw new ConnectorException(result);
            } else {
                ThrowApiError((System.Exception) e);
            }
        }
        // The reply body is not read here; success depends only on cft matching the exact HTTP/1.1
        // 204 No Content status line. A 204 reply carries no body, so the status line is the only
        // signal checked.
        context.vL("success", FormatHelpers.jj(cft.Equals("HTTP/1.1 204 No Content")));
        context.vI("Delete Task " + taskid, null as ITalkCallbacks);
    }

    // Creates the resource XML that describes this operation
    public string GetDescription() {
        XmlBuilder sb = new XmlBuilder();
        sb.wN("<rsb:info desc='Delete a task in a Google account.'>");
        sb.wN(ConnectorBase.P);
        sb.wN(ConnectorBase.cfk);
        sb.wN(ConnectorBase.F);
        sb.wN(ConnectorBase.cfl);
        sb.wN(ConnectorBase.L);

        sb.wN(ConnectorBase.X);
        sb.wN(ConnectorBase.W);
        sb.wN("<input name=taskid          desc='The task identifier.' required='true'/>");
        sb.wN("<input name=tasklistid      desc='The task list identifier.' required='true'/>");

        sb.wN("<output name=success        desc='Delete task success or not.'/>");
        sb.wN("</rsb:info>");
        return sb.ToString();
    }
}

}
