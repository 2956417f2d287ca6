/*
 * Fetches one task from the Google Tasks service and copies its fields onto the request as
 * outputs. oC builds the task address from the GSM base, the tasklistid and the taskid, and sends
 * it through the inherited g call with the token from l. It then loads the JSON reply into a new
 * yh kept in the shared K field and writes each field under /json/ as a name/value pair. The title
 * field is also kept aside so the closing EC message can name the task, and uQ returns the
 * description of the inputs and outputs this operation declares.
 */
using System;

namespace dlo150T {
    internal class GSC : GSM, yU {
        public GSC() {
        }

        public void oC(SaO request) {
            if (SKh.m()) {
                SKh.Fs(request, null);
            }

            this.C = request;

            // l receives GSM.T, the same static value the other task operations here pass, and its
            // result is handed to g as the token for the HTTP call.
            String authToken = l(request, GSM.T);
            String url = GSM.a + "lists/";
            String taskListId = request.ph("tasklistid");
            String taskId = request.ph("taskid");
            // Both identifiers are part of the path, so if either fails the SKh.KO test the
            // operation throws SKO before any network call is made.
            if (SKh.KO(taskListId) || SKh.KO(taskId)) {
                throw new SKO("The 'tasklistid' and 'taskid' parameter must be specified.");
            }
            // Example: tasklistid 'L1' and taskid 'T9' give the GSM base followed by
            // lists/L1/tasks/T9.
            url = url + taskListId + "/tasks/" + taskId;
            String response = "";
            try {
                response = g(SNM.k, null, authToken, url);
            } catch (Sah e) {
                if (!SKh.KO(response)) {
                    throw new SKO(response);
                }
                // GSM.R always throws; it reports the service's error fields when the exception
                // message is a JSON object and otherwise wraps the exception in SKO.
                this.R(e);
            }
            // A new yh replaces whatever K held, so GSM.B and any later reads of K see this reply;
            // the two settings are applied before l loads the text.
            this.K = new yh();
            this.K.a(true);
            this.K.y("CacheContent=true");
            this.K.y("ReturnRawString=false");
            this.K.l(response);
            this.K.B("/json/");
            // The loop runs from 0 up to the count K reports once /json/ is selected, pairing
            // K.H(i) as the output name with K.U(i) as its value.
            int count = this.K.i();
            String title = "";
            for (int i = 0; i < count; i++) {
                String value = this.K.U(i);
                request.EA(this.K.H(i), value);

                // Only a field named exactly 'title' is captured; if the reply has none, the
                // message reads 'Get Task ' with nothing after it.
                if (this.K.H(i).Equals("title")) {
                    title = value;
                }
            }

            request.EC("Get Task " + title, null);
        }

        /// <summary>
        /// The shared SNM fragments come first, then the two required inputs and the task fields
        /// that oC can emit.
        /// </summary>
        public String uQ() {
            SID n = new SID();
            n.Xp("<rsb:info desc='Get a task in a Google account.'>");
            n.Xp(SNM.V);
            n.Xp(SNM.m);
            n.Xp(SNM.T);
            n.Xp(SNM.csw);
            n.Xp(SNM.cta);
            n.Xp(SNM.G);
            n.Xp(SNM.L);
            n.Xp("<input name=tasklistid      desc='The task list identifier.' required='true'/>");
            n.Xp("<input name=taskid          desc='The task identifier.' required='true'/>");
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
