/*
 * Inserts a task into a Google Tasks list and copies the created task's fields onto the request.
 * oC requires tasklistid and title, adds parent and previous as query parameters when given, and
 * builds a JSON body from title, notes and due through GSM.O. It posts the body with the token
 * from l and GSM.E, and turns a failure into SKO through GSM.R. It then loads the reply into a new
 * yh in K and writes each field under /json/ as an output.
 */
using System;

namespace dlo150T {
    internal class GSt : GSM, yU {
        public GSt() {
        }

        public void oC(SaO request) {
            if (SKh.m()) {
                SKh.Fs(request, null);
            }

            this.C = request;

            String authToken = l(request, GSM.T);
            String url = GSM.a + "lists/";
            String taskListId = request.ph("tasklistid");
            if (SKh.KO(taskListId)) {
                throw new SKO("The 'tasklistid' parameter must be specified.");
            }
            url = url + taskListId + "/tasks";

            String parent = request.ph("parent");
            String previous = request.ph("previous");
            // Example: parent P and previous Q give lists/L1/tasks?parent=P&previous=Q; previous
            // alone gives lists/L1/tasks?previous=Q.
            if (!SKh.KO(parent)) {
                url += "?parent=" + parent;
            }

            if (!SKh.KO(previous)) {
                // IndexOf("?") > 0 chooses '&' only when a parent query was already appended.
                url += (url.IndexOf("?") > 0 ? "&" : "?") + "previous=" + previous;
            }

            String title = request.ph("title");
            // The title check comes after the URL is built but before any call, so a missing title
            // sends no request.
            if (SKh.KO(title)) {
                throw new SKO("The 'title' parameter must be specified.");
            }

            SJC fields = new SJC();
            // title always goes into the body; notes and due are added only when present, so an
            // empty one is omitted from the JSON.
            fields.e("title", title);

            String notes = request.ph("notes");
            if (!SKh.KO(notes)) {
                fields.e("notes", notes);
            }

            String due = request.ph("due");
            if (!SKh.KO(due)) {
                fields.e("due", due);
            }
            String body = this.O(fields);

            String response = "";
            try {
                // N receives SNM.y, the JSON body, the token, the URL, two nulls and GSM.E, which
                // is 'application/json'.
                response = N(SNM.y, body, authToken, url, null, null, GSM.E);
            } catch (Sah e) {
                if (!SKh.KO(response)) {
                    throw new SKO(response);
                }
                // GSM.R always throws, so the parsing below runs only after N returns.
                this.R(e);
            }

            // A new yh replaces K and is filled from the reply the same way as in GSC.
            this.K = new yh();
            this.K.a(true);
            this.K.y("CacheContent=true");
            this.K.y("ReturnRawString=false");
            this.K.l(response);
            this.K.B("/json/");
            int count = this.K.i();

            // Each field the service returns for the new task, such as id and etag, becomes an
            // output with its own name.
            for (int i = 0; i < count; i++) {
                String value = this.K.U(i);
                request.EA(this.K.H(i), value);
            }

            // The message uses the title input, not the title in the reply.
            request.EC("Insert List " + title, null);
        }

        public String uQ() {
            SID n = new SID();
            n.Xp("<rsb:info desc='Insert a task in a Google account.'>");
            n.Xp(SNM.V);
            n.Xp(SNM.m);
            n.Xp(SNM.T);
            n.Xp(SNM.csw);
            n.Xp(SNM.cta);
            n.Xp(SNM.G);
            n.Xp(SNM.L);
            n.Xp("<input name=tasklistid      desc='The task list identifier.' required='true'/>");
            n.Xp("<input name=title           desc='The task list title.' required='true'/>");
            n.Xp("<input name=notes           desc='The notes describing the task.'/>");
            n.Xp("<input name=due             desc='The due date of the task (as an RFC 3339 timestamp). For instance: 2010-10-15T11:03:47.681Z'/>");
            n.Xp("<input name=parent          desc='The parent task identifier. If the task is created at the top level, this parameter is omitted.'/>");
            n.Xp("<input name=previous        desc='The previous sibling task identifier. If the task is created at the first position among its siblings, this parameter is omitted.'/>");
            n.Xp("<output name=kind           desc='The type of the resource.'/>");
            n.Xp("<output name=id             desc='The task identifier.'/>");
            n.Xp("<output name=etag           desc='The ETag of the resource.'/>");
            n.Xp("<output name=title          desc='The title of the task.'/>");
            n.Xp("<output name=updated        desc='The last modification time of the task.'/>");
            n.Xp("<output name=selflink       desc='The URL pointing to this task. Used to retrieve, update, or delete this task.'/>");
            n.Xp("<output name=parent         desc='The parent task identifier. This field is omitted if it is a top-level task. This field is read-only.'/>");
            n.Xp("<output name=position       desc='String indicating the position of the task among its sibling tasks under the same parent task or at the top level.'/>");
            n.Xp("<output name=notes          desc='Notes describing the task.'/>");
            n.Xp("<output name=status         desc='Status of the task. This is either needsAction or completed.'/>");
            n.Xp("<output name=due            desc='Due date of the task (as an RFC 3339 timestamp).'/>");
            n.Xp("<output name=completed      desc='Completion date of the task (as an RFC 3339 timestamp).'/>");
            n.Xp("<output name=deleted        desc='Flag indicating whether the task has been deleted. The default is False.'/>");
            n.Xp("<output name=hidden         desc='Flag indicating whether the task is hidden.'/>");
            n.Xp("</rsb:info>");
            return n.ToString();
        }
    }
}
