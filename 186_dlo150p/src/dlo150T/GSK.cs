/*
 * Deletes one task from a Google Tasks list and reports whether the service answered with 204 No
 * Content. oC builds the task address from the GSM base, tasklistid and taskid, sends it with
 * SNM.ctb and the token from l, and turns a failure into SKO through GSM.R. It reads no reply
 * body; success comes from the inherited ctd status text.
 */
using System;

namespace dlo150T {
    internal class GSK : GSM, yU {
        public GSK() {
        }

        public void oC(SaO request) {
            if (SKh.m()) {
                SKh.Fs(request, null);
            }

            this.C = request;

            String authToken = l(request, GSM.T);
            String url = GSM.a + "lists/";
            String taskListId = request.ph("tasklistid");
            String taskId = request.ph("taskid");
            // Both identifiers form the path, so either one failing the SKh.KO test throws SKO
            // before any call is made.
            if (SKh.KO(taskListId) || SKh.KO(taskId)) {
                throw new SKO("The 'tasklistid' and 'taskid' parameter must be specified.");
            }
            url = url + taskListId + "/tasks/" + taskId;
            String response = "";
            try {
                response = g(SNM.ctb, null, authToken, url);
            } catch (Sah e) {
                if (!SKh.KO(response)) {
                    throw new SKO(response);
                }
                this.R(e);
            }
            // success is true only when ctd equals 'HTTP/1.1 204 No Content' exactly; any other
            // status line, including another 2xx code, gives false.
            request.EA("success", SKh.Ka(ctd.Equals("HTTP/1.1 204 No Content")));
            // The message uses the taskid input because this operation reads no title from the
            // service.
            request.EC("Delete Task " + taskId, null);
        }

        public String uQ() {
            SID n = new SID();
            n.Xp("<rsb:info desc='Delete a task in a Google account.'>");
            n.Xp(SNM.V);
            n.Xp(SNM.m);
            n.Xp(SNM.T);
            n.Xp(SNM.csw);
            n.Xp(SNM.cta);
            n.Xp(SNM.G);
            n.Xp(SNM.L);
            n.Xp("<input name=taskid          desc='The task identifier.' required='true'/>");
            n.Xp("<input name=tasklistid      desc='The task list identifier.' required='true'/>");
            n.Xp("<output name=success        desc='Delete task success or not.'/>");
            n.Xp("</rsb:info>");
            return n.ToString();
        }
    }
}
