/*
 * Creates a task in a task list. Execute validates tasklistid and title and builds a URL with
 * optional parent and previous query parameters. It turns title, notes and due into a JSON body
 * with SerializeJson and sends it with JsonContentType. The reply is read with a fresh JsonReader
 * stored in the shared Reader field, and each entry under /json/ becomes an output. The caller
 * therefore receives the reply's fields, such as the id listed in GetDescription.
 */
namespace App.Messaging {

internal class InsertTaskOperation : TasksApiBase, IOperation {

    public void Execute(OperationContext context) {

        // Reject using GAE for this operation because local file system is required
        if (FormatHelpers.Y()) {
            FormatHelpers.li(context, null);
        }
        base.cfh = context;

        // The access token from base.i is fetched before any input is checked, so it is requested
        // even when validation later fails.
        string tasksAccessToken = base.i(context, TasksApiBase.ServiceName);

        // Generate REST call, based on https://developers.google.com/google-apps/tasks/v1/reference/tasks/insert
        string path = TasksApiBase.TasksBaseUrl + "lists/";

        string tasklistid = context.we("tasklistid");

        if (FormatHelpers.jY(tasklistid)) {
            throw new ConnectorException("The 'tasklistid' parameter must be specified.");
        }

        path = path + tasklistid + "/tasks";

        string parent = context.we("parent");
        string previous = context.we("previous");

        // parent is appended first, so when present it is the one that opens the query string with
        // a question mark.
        if (!FormatHelpers.jY(parent)) {
            path = path + "?parent=" + parent;
        }

        if (!FormatHelpers.jY(previous)) {
            // previous joins with & when parent already added a ?, otherwise it opens the query
            // string. Parent P with previous Q gives .../tasks?parent=P&previous=Q; previous Q
            // alone gives .../tasks?previous=Q. The > 0 test works because the base URL holds no ?
            // of its own, so any ? found was added just above.
            path = path + (path.IndexOf("?") > 0 ? "&" : "?") + "previous=" + previous;
        }

        // Construct post data
        string title = context.we("title");

        // title is checked after the URL is built but still before the insert request is sent.
        if (FormatHelpers.jY(title)) {
            throw new ConnectorException("The 'title' parameter must be specified.");
        }

        QueryParameters postData = new QueryParameters();
        // title always goes into the body. notes and due are added only when !jY holds for them;
        // otherwise their keys do not appear in the JSON at all.
        postData.D("title", title);

        string notes = context.we("notes");

        if (!FormatHelpers.jY(notes)) {
            postData.D("notes", notes);
        }

        string due = context.we("due");

        if (!FormatHelpers.jY(due)) {
            postData.D("due", due);
        }

        // With only title set, SerializeJson produces { then je("title"), a colon and je(title),
        // then }.
        string postString = SerializeJson(postData);

        // Execute Request
        string result = "";
        try {
            // Insert a task
            result = a(ConnectorBase.cfn, postString, tasksAccessToken, path, null, null, TasksApiBase.JsonContentType);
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

        // Each index writes an output named Reader.u(i) with value Reader.c(i); no entry is
        // singled out. The log line below uses the title input rather than the reply.
        for(int i = 0; i < count; i++) {
            string output = Reader.c(i);
            context.vL(Reader.u(i), output);
        }

        context.vI("Insert List " + title, null as ITalkCallbacks);
    }

    // Creates the resource XML that describes this operation
    public string GetDescription() {
        XmlBuilder sb = new XmlBuilder();
        sb.wN("<rsb:info desc='Insert a task in a Google account.'>");
        sb.wN(ConnectorBase.P);
        sb.wN(ConnectorBase.cfk);
        sb.wN(ConnectorBase.F);
        sb.wN(ConnectorBase.cfl);
        sb.wN(ConnectorBase.L);

        sb.wN(ConnectorBase.X);
        sb.wN(ConnectorBase.W);
        sb.wN("<input name=tasklistid      desc='The task list identifier.' required='true'/>");
        sb.wN("<input name=title           desc='The task list title.' required='true'/>");
        sb.wN("<input name=notes           desc='The notes describing the task.'/>");
        sb.wN("<input name=due             desc='The due date of the task (as an RFC 3339 timestamp). For instance: 2010-10-15T11:03:47.681Z'/>");
        sb.wN("<input name=parent          desc='The parent task identifier. If the task is created at the top level, this parameter is omitted.'/>");
        sb.wN("<input name=previous        desc='The previous sibling task identifier. If the task is created at the first position among its siblings, this parameter is omitted.'/>");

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
