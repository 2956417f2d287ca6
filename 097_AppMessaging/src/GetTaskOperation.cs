/*
 * Fetches a single task by list and task identifier and copies the entries of the JSON reply into
 * operation outputs. Execute follows the same steps as the delete operation up to the request,
 * sending with ConnectorBase.o instead. It then loads the reply into a new JsonReader held in the
 * inherited Reader field, walks the entries under /json/ and writes each one out. The title value
 * found during that walk names the task in the closing vI log line.
 */
namespace App.Messaging {

internal class GetTaskOperation : TasksApiBase, IOperation {

    public void Execute(OperationContext context) {

        // Reject using GAE for this operation because local file system is required
        if (FormatHelpers.Y()) {
            FormatHelpers.li(context, null);

        }
        base.cfh = context;

        // The token comes from base.i with TasksApiBase.ServiceName and is fetched before either
        // identifier is checked.
        string tasksAccessToken = base.i(context, TasksApiBase.ServiceName);

        // Generate REST call, based on https://developers.google.com/google-apps/tasks/v1/reference/tasks/get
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
            // Get tasks
            result = D(ConnectorBase.o,null, tasksAccessToken, path);
        } catch(ConnectorException2 e) {
            // Which exception surfaces depends on the jY check of result: a ConnectorException
            // carrying result, or the one ThrowApiError builds from e.
            if (!(FormatHelpers.jY(result))) {
                throw new ConnectorException(result);
            } else {
                ThrowApiError((System.Exception) e);
            }
        }

        // Create JSON data discovery object
        Reader = new JsonReader();
        Reader.b(true);
        Reader.D("CacheContent=true");
        Reader.D("ReturnRawString=false");

        // Feed JSON data discovery object with JSON responce
        Reader.T(result);

        // Compile and return the results
        Reader.i("/json/");
        int count = Reader.b();
        string taskTitle = "";

        // Each index writes an output named Reader.u(i) with value Reader.c(i). The entry named
        // exactly title is also kept for the log line; if no entry has that name, the log text
        // stays "Get Task " with nothing after it.
        for(int i = 0; i < count; i++) {
            string output = Reader.c(i);
            context.vL(Reader.u(i), output);
            if (Reader.u(i).Equals("title")) {
                taskTitle = output;
            }
        }

        context.vI("Get Task " + taskTitle, null as ITalkCallbacks);
    }

    // Creates the resource XML that describes this operation
    public string GetDescription() {
        XmlBuilder sb = new XmlBuilder();
        sb.wN("<rsb:info desc='Get a task in a Google account.'>");
        sb.wN(ConnectorBase.P);
        sb.wN(ConnectorBase.cfk);
        sb.wN(ConnectorBase.F);
        sb.wN(ConnectorBase.cfl);
        sb.wN(ConnectorBase.L);

        sb.wN(ConnectorBase.X);
        sb.wN(ConnectorBase.W);
        sb.wN("<input name=tasklistid      desc='The task list identifier.' required='true'/>");
        sb.wN("<input name=taskid          desc='The task identifier.' required='true'/>");

        sb.wN("<output name=kind           desc='The type of the resource.'/>");
        sb.wN("<output name=id             desc='The task identifier.'/>");
        sb.wN("<output name=etag           desc='The ETag of the resource.'/>");
        sb.wN("<output name=title          desc='The title of the task.'/>");
        sb.wN("<output name=updated        desc='The last modification time of the task.'/>");
        sb.wN("<output name=selflink       desc='The URL pointing to this task. Used to retrieve, update, or delete this task.'/>");
        sb.wN("<output name=parent         desc='The parent task identifier. This field is omitted if it is a top-level task. This field is read-only.'/>");
        sb.wN("<output name=position       desc='String indicating the position of the task among its sibling tasks under the same parent task or at the top level.'/>");
        sb.wN("<output name=notes          desc='Notes describing the task.'/>");
        sb.wN("<output name=status         desc='Status of the task. This is either needsAction or completed.'/>");
        sb.wN("<output name=due            desc='Due date of the task (as an RFC 3339 timestamp).'/>");
        sb.wN("<output name=completed      desc='Completion date of the task (as an RFC 3339 timestamp).'/>");
        sb.wN("<output name=deleted        desc='Flag indicating whether the task has been deleted. The default is False.'/>");
        sb.wN("<output name=hidden         desc='Flag indicating whether the task is hidden.'/>");

        sb.wN("</rsb:info>");
        return sb.ToString();
    }
}

}
