/*
 * Each class here pairs an oC method, which runs one Google Tasks call on task lists or tasks,
 * with a uQ method, which returns an rsb:info descriptor string naming that call's inputs and
 * outputs. Every oC follows the same sequence: a guarded SKh.Fs call, storing the SaO context in
 * the inherited field C, getting an authorization value from l, building a URL on GSM.a, and,
 * where an id or title is required, throwing SKO when SKh.KO reports it. It then sends the request
 * through g or N and handles Sah. All classes except the delete class then load the reply into a
 * new yh held in K, pass its fields to context.EA, and make one context.EC call per record with a
 * label. The keys given to context.ph are the lowercase input names that uQ lists.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;

namespace dlo150T {
    /// <summary>
    /// GSq lists the tasks of one task list. Its URL always carries the three show flags and adds
    /// each optional filter only when one is given. Each returned item becomes one record, and each
    /// record also carries the page token.
    /// </summary>
    internal class GSq : GSM, yU {
        public void oC(SaO context) {
            string authorization, url, taskListId, maxResults, pageToken, completedMax, completedMin, dueMax, dueMin, updatedMin;
            bool showCompleted, showDeleted, showHidden;
            string response, nextPageToken;
            int itemCount, index, field;
            string value;
            // check holds the negation, so this if body runs only when SKh.m() returns true. The
            // same inverted pattern, check = !X followed by if (!check), is used throughout this
            // code, so each such if body runs when X is true.
            bool check = !SKh.m();
            if (!check) {
                SKh.Fs(context, null);
            }
            // The context is stored in the inherited field C before l, g or B is called; every
            // class here keeps this order.
            C = context;
            authorization = l(context, GSM.T);
            url = GSM.a + "lists/";
            taskListId = context.ph("tasklistid");
            // The throw happens when SKh.KO(taskListId) is true, and the tasks URL cannot be built
            // without the list id. Example: an id of "abc" gives GSM.a + "lists/abc/tasks".
            check = !SKh.KO(taskListId);
            if (!check) {
                throw new SKO("The 'tasklistid' parameter must be specified.");
            }
            url = url + taskListId + "/tasks";
            maxResults = context.ph("maxresults");
            pageToken = context.ph("pagetoken");
            completedMax = context.ph("completedmax");
            completedMin = context.ph("completedmin");
            dueMax = context.ph("duemax");
            dueMin = context.ph("duemin");
            updatedMin = context.ph("updatedmin");
            // The second arguments here, true, false and false, match the defaults that uQ states
            // for showcompleted, showdeleted and showhidden.
            showCompleted = SKh.P(context.ph("showcompleted"), true);
            showDeleted = SKh.P(context.ph("showdeleted"), false);
            showHidden = SKh.P(context.ph("showhidden"), false);
            // These three flags are always appended, and the first one opens the query with '?'.
            // Because of that, every optional filter below begins with '&'.
            url = url + "?showCompleted=" + SKh.Ka(showCompleted);
            url = url + "&showDeleted=" + SKh.Ka(showDeleted);
            url = url + "&showHidden=" + SKh.Ka(showHidden);
            // Each optional filter is appended only when SKh.KO is false for it. Values are
            // inserted as given, in the fixed order maxResults, pageToken, completedMax,
            // completedMin, dueMax, dueMin, updatedMin. Example: with only maxresults=5, the URL
            // ends "...&showHidden=...&maxResults=5".
            check = SKh.KO(maxResults);
            if (!check) {
                url = url + "&maxResults=" + maxResults;
            }
            check = SKh.KO(pageToken);
            if (!check) {
                url = url + "&pageToken=" + pageToken;
            }
            check = SKh.KO(completedMax);
            if (!check) {
                url = url + "&completedMax=" + completedMax;
            }
            check = SKh.KO(completedMin);
            if (!check) {
                url = url + "&completedMin=" + completedMin;
            }
            check = SKh.KO(dueMax);
            if (!check) {
                url = url + "&dueMax=" + dueMax;
            }
            check = SKh.KO(dueMin);
            if (!check) {
                url = url + "&dueMin=" + dueMin;
            }
            check = SKh.KO(updatedMin);
            if (!check) {
                url = url + "&updatedMin=" + updatedMin;
            }
            // response is set before the try so that it is definitely assigned in the catch block
            // and at K.l. If g throws, the assignment never completes, so response keeps this
            // value.
            response = "";
            try {
                response = g(SNM.k, null, authorization, url);
            } catch (Sah ex) {
                check = SKh.KO(response);
                if (!check) {
                    throw new SKO(response);
                }
                this.R(ex);
            }
            // A new yh replaces whatever K held from an earlier call on this instance. The two
            // option strings are set before l receives the response.
            this.K = new yh();
            this.K.a(true);
            this.K.y("CacheContent=true");
            this.K.y("ReturnRawString=false");
            this.K.l(response);
            // The page token is read once, before K moves to the items path. It is then added to
            // every item record, so all records from one page carry the same nextpagetoken value.
            nextPageToken = B("/json/nextPageToken/");
            this.K.B("/json/items");
            itemCount = this.K.i();
            // Item paths are 1-based. With three items, the loop selects "/json/items/[1]", "[2]"
            // and "[3]". If K.i() gives 0 after "/json/items" is selected, the body never runs and
            // no records are produced.
            for (index = 1; index <= itemCount; index++) {
                this.K.B("/json/items/[" + index + "]");
                // The bound K.i() is evaluated again on each pass while K stays on the item path
                // selected above. Field indexes here are 0-based, unlike the item index, and each
                // name from K.H paired with the value from K.U goes to context.EA.
                for (field = 0; field < this.K.i(); field++) {
                    value = this.K.U(field);
                    context.EA(this.K.H(field), value);
                }
                context.EA("nextpagetoken", nextPageToken);
                // One EC call is made per item, after that item's fields and token. Its label is
                // "Task " plus the 1-based index, e.g. "Task 2" for the second item.
                context.EC("Task " + index, null);
                this.K.B("/json/items/[" + index + "]");
            }
        }
        /// <summary>
        /// The descriptor begins with an rsb:info element whose desc text describes the operation.
        /// Then come seven shared SNM values, the inputs oC reads, and the fields expected in each
        /// record; b.ToString() is the returned string.
        /// </summary>
        public string uQ() {
            SID b = new SID();
            b.Xp("<rsb:info desc='List all tasks in a Google account.'>");
            // Every uQ here appends these same SNM values in the same order, V, m, T, csw, cta, G,
            // L. They go after the opening tag and before the class's own input elements.
            b.Xp(SNM.V);
            b.Xp(SNM.m);
            b.Xp(SNM.T);
            b.Xp(SNM.csw);
            b.Xp(SNM.cta);
            b.Xp(SNM.G);
            b.Xp(SNM.L);
            b.Xp("<input name=tasklistid      desc='The task list identifier.' required='true'/>");
            b.Xp("<input name=maxresults      desc='The maximum number of elements to return with this request.'/>");
            b.Xp("<input name=pagetoken       desc='Token specifying the result page to return.'/>");
            b.Xp("<input name=completedmax    desc='Upper bound for a task&apos;s completion date (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
            b.Xp("<input name=completedmin    desc='Lower bound for a task&apos;s completion date (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
            b.Xp("<input name=dueMax          desc='Upper bound for a task&apos;s due date (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
            b.Xp("<input name=dueMin          desc='Lower bound for a task&apos;s due date (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
            b.Xp("<input name=showcompleted   desc='Flag indicating whether completed tasks are returned in the result. Optional. The default is True.' />");
            b.Xp("<input name=showdeleted     desc='Flag indicating whether deleted tasks are returned in the result. Optional. The default is False.' />");
            b.Xp("<input name=showhidden      desc='Flag indicating whether hidden tasks are returned in the result. Optional. The default is False.' />");
            b.Xp("<input name=updatedmin      desc='Lower bound for a task&apos;s last modification time (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
            b.Xp("<output name=kind           desc='The type of the resource.'/>");
            b.Xp("<output name=id             desc='The task identifier.'/>");
            b.Xp("<output name=etag           desc='The ETag of the resource.'/>");
            b.Xp("<output name=title          desc='The title of the task.'/>");
            b.Xp("<output name=updated        desc='The last modification time of the task.'/>");
            b.Xp("<output name=selflink       desc='The URL pointing to this task. Used to retrieve, update, or delete this task.'/>");
            b.Xp("<output name=parent         desc='The parent task identifier. This field is omitted if it is a top-level task. This field is read-only.'/>");
            b.Xp("<output name=position       desc='String indicating the position of the task among its sibling tasks under the same parent task or at the top level.'/>");
            b.Xp("<output name=notes          desc='Notes describing the task.'/>");
            b.Xp("<output name=status         desc='Status of the task. This is either needsAction or completed.'/>");
            b.Xp("<output name=due            desc='Due date of the task (as an RFC 3339 timestamp).'/>");
            b.Xp("<output name=completed      desc='Completion date of the task (as an RFC 3339 timestamp).'/>");
            b.Xp("<output name=deleted        desc='Flag indicating whether the task has been deleted. The default is False.'/>");
            b.Xp("<output name=hidden         desc='Flag indicating whether the task is hidden.'/>");
            // nextpagetoken is listed as an output because oC adds it to every item record, not
            // just once per page.
            b.Xp("<output name=nextpagetoken  desc='The token that can be used to request the next page of this result.'/>");
            b.Xp("</rsb:info>");
            string n = b.ToString();
            return n;
        }
    }
    /// <summary>
    /// GSp deletes the task list named by id. Unlike the other classes it parses no JSON reply: it
    /// sets a single "success" value and makes one EC call labelled "Delete List " plus the id.
    /// </summary>
    internal class GSp : GSM, yU {
        public void oC(SaO context) {
            string authorization, url, listId, response;
            GGh result;
            bool check = !SKh.m();
            if (!check) {
                SKh.Fs(context, null);
            }
            C = context;
            authorization = l(context, GSM.T);
            // The single-list path is GSM.a + "users/@me/lists/" + id; GSy and GSL use the same
            // form. Example: an id of "xyz" gives ".../users/@me/lists/xyz".
            url = GSM.a + "users/@me/lists/";
            listId = context.ph("id");
            check = !SKh.KO(listId);
            if (!check) {
                throw new SKO("The 'id' parameter must be specified.");
            }
            url += listId;
            response = "";
            try {
                // g is called here with SNM.ctb, whereas the reading classes pass SNM.k. Errors
                // follow the same Sah handling as in every other class.
                response = g(SNM.ctb, null, authorization, url);
            } catch (Sah ex) {
                check = SKh.KO(response);
                if (!check) {
                    throw new SKO(response);
                }
                this.R(ex);
            }
            result = new GGh();
            // "success" is the SKh.Ka form of whether result.i(), taken from a newly created GGh,
            // equals the status-line text "HTTP/1.1 204 No Content".
            context.EA("success", SKh.Ka(result.i().Equals("HTTP/1.1 204 No Content")));
            context.EC("Delete List " + listId, null);
        }
        public string uQ() {
            SID b = new SID();
            b.Xp("<rsb:info desc='Delete a task list in a Google account.'>");
            b.Xp(SNM.V);
            b.Xp(SNM.m);
            b.Xp(SNM.T);
            b.Xp(SNM.csw);
            b.Xp(SNM.cta);
            b.Xp(SNM.G);
            b.Xp(SNM.L);
            b.Xp("<input name=id              desc='The task list identifier.' required='true'/>");
            b.Xp("<output name=success        desc='Delete task list success or not.'/>");
            b.Xp("</rsb:info>");
            string n = b.ToString();
            return n;
        }
    }
    /// <summary>
    /// GSy fetches one task list by id. It copies every top-level field of the reply to the context
    /// and uses the reply's title, if there is one, in the record label.
    /// </summary>
    internal class GSy : GSM, yU {
        public void oC(SaO context) {
            string authorization, url, listId, response;
            int fieldCount;
            string title;
            int field;
            string value;
            bool check = !SKh.m();
            if (!check) {
                SKh.Fs(context, null);
            }
            C = context;
            authorization = l(context, GSM.T);
            url = GSM.a + "users/@me/lists/";
            listId = context.ph("id");
            check = !SKh.KO(listId);
            if (!check) {
                throw new SKO("The 'id' parameter must be specified.");
            }
            url += listId;
            response = "";
            try {
                response = g(SNM.k, null, authorization, url);
            } catch (Sah ex) {
                check = SKh.KO(response);
                if (!check) {
                    throw new SKO(response);
                }
                this.R(ex);
            }
            this.K = new yh();
            this.K.a(true);
            this.K.y("CacheContent=true");
            this.K.y("ReturnRawString=false");
            this.K.l(response);
            // "/json/" selects the top-level object. fieldCount is read once, before the loop,
            // rather than on each pass.
            this.K.B("/json/");
            fieldCount = this.K.i();
            // title starts empty, so the label is just "Get List " when no field is named exactly
            // "title". string.Equals is ordinal and case-sensitive, and if several fields matched,
            // the last one would win.
            title = "";
            for (field = 0; field < fieldCount; field++) {
                value = this.K.U(field);
                context.EA(this.K.H(field), value);
                check = !this.K.H(field).Equals("title");
                if (!check) {
                    title = value;
                }
            }
            context.EC("Get List " + title, null);
        }
        public string uQ() {
            SID b = new SID();
            b.Xp("<rsb:info desc='Get a task list in a Google account.'>");
            b.Xp(SNM.V);
            b.Xp(SNM.m);
            b.Xp(SNM.T);
            b.Xp(SNM.csw);
            b.Xp(SNM.cta);
            b.Xp(SNM.G);
            b.Xp(SNM.L);
            b.Xp("<input name=id              desc='The task list identifier.' required='true'/>");
            b.Xp("<output name=kind           desc='The type of the resource.'/>");
            b.Xp("<output name=id             desc='The task list identifier.'/>");
            b.Xp("<output name=title          desc='The title of the task list.'/>");
            b.Xp("<output name=updated        desc='The last modification time of the task list.'/>");
            b.Xp("<output name=selflink       desc='The URL pointing to this task list. Used to retrieve, update, or delete this task list.'/>");
            b.Xp("<output name=etag           desc='The ETag of the resource.'/>");
            b.Xp("</rsb:info>");
            string n = b.ToString();
            return n;
        }
    }
    /// <summary>
    /// GSU creates a task list from a required title. The JSON body holds only that title and is
    /// sent through N with SNM.y to the collection path, which has no id. Every top-level field of
    /// the reply is copied to the context.
    /// </summary>
    internal class GSU : GSM, yU {
        public void oC(SaO context) {
            string authorization, url, title;
            SJC body;
            string json, response;
            int fieldCount, field;
            string value;
            bool check = !SKh.m();
            if (!check) {
                SKh.Fs(context, null);
            }
            C = context;
            authorization = l(context, GSM.T);
            url = GSM.a + "users/@me/lists/";
            title = context.ph("title");
            check = !SKh.KO(title);
            if (!check) {
                throw new SKO("The 'title' parameter must be specified.");
            }
            body = new SJC();
            body.e("title", title);
            // json, built from body by this.O, is the second argument to N. GSL and GSN make the
            // same N call shape, with null, null and GSM.E as the last three arguments.
            json = this.O(body);
            response = "";
            try {
                response = N(SNM.y, json, authorization, url, null, null, GSM.E);
            } catch (Sah ex) {
                check = SKh.KO(response);
                if (!check) {
                    throw new SKO(response);
                }
                this.R(ex);
            }
            this.K = new yh();
            this.K.a(true);
            this.K.y("CacheContent=true");
            this.K.y("ReturnRawString=false");
            this.K.l(response);
            this.K.B("/json/");
            fieldCount = this.K.i();
            for (field = 0; field < fieldCount; field++) {
                value = this.K.U(field);
                context.EA(this.K.H(field), value);
            }
            // The label uses the input title, not the title read from the reply as in GSy, GSL and
            // GSN.
            context.EC("Insert List " + title, null);
        }
        public string uQ() {
            SID b = new SID();
            b.Xp("<rsb:info desc='Insert a task list in a Google account.'>");
            b.Xp(SNM.V);
            b.Xp(SNM.m);
            b.Xp(SNM.T);
            b.Xp(SNM.csw);
            b.Xp(SNM.cta);
            b.Xp(SNM.G);
            b.Xp(SNM.L);
            b.Xp("<input name=title           desc='The task list title.' required='true'/>");
            b.Xp("<output name=kind           desc='The type of the resource.'/>");
            b.Xp("<output name=id             desc='The task list identifier.'/>");
            b.Xp("<output name=title          desc='The title of the task list.'/>");
            b.Xp("<output name=updated        desc='The last modification time of the task list.'/>");
            b.Xp("<output name=selflink       desc='The URL pointing to this task list. Used to retrieve, update, or delete this task list.'/>");
            b.Xp("<output name=etag           desc='The ETag of the resource.'/>");
            b.Xp("</rsb:info>");
            string n = b.ToString();
            return n;
        }
    }
    /// <summary>
    /// GSV lists all task lists, with optional maxresults and pagetoken. It uses the same per-item
    /// loop as GSq, with the labels "List 1", "List 2" and so on.
    /// </summary>
    internal class GSV : GSM, yU {
        public void oC(SaO context) {
            string authorization, url, maxResults, pageToken, response, nextPageToken;
            int itemCount, index, field;
            string value;
            bool check = !SKh.m();
            if (!check) {
                SKh.Fs(context, null);
            }
            C = context;
            authorization = l(context, GSM.T);
            // This base URL has no query string, so whichever optional value comes first must
            // supply the '?'.
            url = GSM.a + "users/@me/lists";
            maxResults = context.ph("maxresults");
            pageToken = context.ph("pagetoken");
            check = SKh.KO(maxResults);
            if (!check) {
                url = url + "?maxResults=" + maxResults;
            }
            check = SKh.KO(pageToken);
            if (!check) {
                // IndexOf("?") > 0 tests whether maxResults already opened the query. Example:
                // maxresults=10 with pagetoken=abc gives "...lists?maxResults=10&pageToken=abc",
                // and pagetoken alone gives "...lists?pageToken=abc".
                url = url + (url.IndexOf("?") > 0 ? "&" : "?") + "pageToken=" + pageToken;
            }
            response = "";
            try {
                response = g(SNM.k, null, authorization, url);
            } catch (Sah ex) {
                check = SKh.KO(response);
                if (!check) {
                    throw new SKO(response);
                }
                this.R(ex);
            }
            this.K = new yh();
            this.K.a(true);
            this.K.y("CacheContent=true");
            this.K.y("ReturnRawString=false");
            this.K.l(response);
            // As in GSq, the token is read once and then added to every item record on this page.
            nextPageToken = B("/json/nextPageToken/");
            this.K.B("/json/items");
            itemCount = this.K.i();
            // The index is 1-based, as in GSq, and the same index appears in each "List n" label.
            for (index = 1; index <= itemCount; index++) {
                this.K.B("/json/items/[" + index + "]");
                for (field = 0; field < this.K.i(); field++) {
                    value = this.K.U(field);
                    context.EA(this.K.H(field), value);
                }
                context.EA("nextpagetoken", nextPageToken);
                context.EC("List " + index, null);
                this.K.B("/json/items/[" + index + "]");
            }
        }
        public string uQ() {
            SID b = new SID();
            b.Xp("<rsb:info desc='List all task lists in a Google account.'>");
            b.Xp(SNM.V);
            b.Xp(SNM.m);
            b.Xp(SNM.T);
            b.Xp(SNM.csw);
            b.Xp(SNM.cta);
            b.Xp(SNM.G);
            b.Xp(SNM.L);
            b.Xp("<input name=maxresults      desc='The maximum number of elements to return with this request.'/>");
            b.Xp("<input name=pagetoken       desc='Token specifying the result page to return.'/>");
            b.Xp("<output name=kind           desc='The type of the resource.'/>");
            b.Xp("<output name=id             desc='The task list identifier.'/>");
            b.Xp("<output name=title          desc='The title of the task list.'/>");
            b.Xp("<output name=updated        desc='The last modification time of the task list.'/>");
            b.Xp("<output name=selflink       desc='The URL pointing to this task list. Used to retrieve, update, or delete this task list.'/>");
            b.Xp("<output name=nextpagetoken  desc='The token that can be used to request the next page of this result.'/>");
            b.Xp("</rsb:info>");
            string n = b.ToString();
            return n;
        }
    }
    /// <summary>
    /// GSL updates a task list. The required id goes both into the URL and into the JSON body;
    /// title is added only when it is not null. The request goes through N with SNM.W, the same
    /// value GSN uses.
    /// </summary>
    internal class GSL : GSM, yU {
        public void oC(SaO context) {
            string authorization, url, listId, title;
            SJC body;
            string json, response;
            int fieldCount, field;
            string value;
            bool check = !SKh.m();
            if (!check) {
                SKh.Fs(context, null);
            }
            C = context;
            authorization = l(context, GSM.T);
            url = GSM.a + "users/@me/lists/";
            listId = context.ph("id");
            check = !SKh.KO(listId);
            if (!check) {
                throw new SKO("The 'id' parameter must be specified.");
            }
            url += listId;
            title = context.ph("title");
            body = new SJC();
            // title is tested only against null, not with SKh.KO, so any non-null value, including
            // an empty one, is written to the body.
            check = title == null;
            if (!check) {
                body.e("title", title);
            }
            // id is always added, after any title, so the body has either one or two members.
            body.e("id", listId);
            json = this.O(body);
            response = "";
            try {
                response = N(SNM.W, json, authorization, url, null, null, GSM.E);
            } catch (Sah ex) {
                check = SKh.KO(response);
                if (!check) {
                    throw new SKO(response);
                }
                this.R(ex);
            }
            this.K = new yh();
            this.K.a(true);
            this.K.y("CacheContent=true");
            this.K.y("ReturnRawString=false");
            this.K.l(response);
            this.K.B("/json/");
            fieldCount = this.K.i();
            // title is reset to empty so that the label shows the title from the reply, not the
            // input. If the reply has no title field, the label is just "Update List ".
            title = "";
            for (field = 0; field < fieldCount; field++) {
                value = this.K.U(field);
                context.EA(this.K.H(field), value);
                check = !this.K.H(field).Equals("title");
                if (!check) {
                    title = value;
                }
            }
            context.EC("Update List " + title, null);
        }
        public string uQ() {
            SID b = new SID();
            b.Xp("<rsb:info desc='Update a task list in a Google account.'>");
            b.Xp(SNM.V);
            b.Xp(SNM.m);
            b.Xp(SNM.T);
            b.Xp(SNM.csw);
            b.Xp(SNM.cta);
            b.Xp(SNM.G);
            b.Xp(SNM.L);
            b.Xp("<input name=id              desc='The task list identifier.' required='true'/>");
            b.Xp("<input name=title           desc='The task list title.' required='true'/>");
            b.Xp("<output name=kind           desc='The type of the resource.'/>");
            b.Xp("<output name=id             desc='The task list identifier.'/>");
            b.Xp("<output name=title          desc='The title of the task list.'/>");
            b.Xp("<output name=updated        desc='The last modification time of the task list.'/>");
            b.Xp("<output name=selflink       desc='The URL pointing to this task list. Used to retrieve, update, or delete this task list.'/>");
            b.Xp("<output name=etag           desc='The ETag of the resource.'/>");
            b.Xp("</rsb:info>");
            string n = b.ToString();
            return n;
        }
    }
    /// <summary>
    /// GSN updates one task inside a task list. Both tasklistid and taskid are required. Title,
    /// notes, due and status go into the body only when they are not null, and id is always added
    /// last. The reply's top-level fields are copied to the context.
    /// </summary>
    internal class GSN : GSM, yU {
        public void oC(SaO context) {
            string authorization, url, taskListId, taskId, title, notes, due, status;
            SJC body;
            string json, response;
            int fieldCount, field;
            string value;
            bool check = !SKh.m();
            if (!check) {
                SKh.Fs(context, null);
            }
            C = context;
            authorization = l(context, GSM.T);
            url = GSM.a + "lists/";
            taskListId = context.ph("tasklistid");
            taskId = context.ph("taskid");
            // Both ids must pass SKh.KO. A single message names both ids, whichever of them is
            // missing.
            check = !SKh.KO(taskListId) && !SKh.KO(taskId);
            if (!check) {
                throw new SKO("The 'tasklistid' and 'taskid' parameter must be specified.");
            }
            // Example: tasklistid "L1" and taskid "T9" give GSM.a + "lists/L1/tasks/T9". Unlike
            // the list classes, this path has no "users/@me/" segment.
            url = url + taskListId + "/tasks/" + taskId;
            title = context.ph("title");
            notes = context.ph("notes");
            due = context.ph("due");
            status = context.ph("status");
            // Each optional field is checked only for null, so a value that is present but empty
            // is still sent, and fields that were not given are left out entirely. Members are
            // added in the order title, notes, due, status, then id.
            body = new SJC();
            check = title == null;
            if (!check) {
                body.e("title", title);
            }
            check = notes == null;
            if (!check) {
                body.e("notes", notes);
            }
            check = due == null;
            if (!check) {
                body.e("due", due);
            }
            check = status == null;
            if (!check) {
                body.e("status", status);
            }
            body.e("id", taskId);
            json = this.O(body);
            response = "";
            try {
                response = N(SNM.W, json, authorization, url, null, null, GSM.E);
            } catch (Sah ex) {
                check = SKh.KO(response);
                if (!check) {
                    throw new SKO(response);
                }
                this.R(ex);
            }
            this.K = new yh();
            this.K.a(true);
            this.K.y("CacheContent=true");
            this.K.y("ReturnRawString=false");
            this.K.l(response);
            this.K.B("/json/");
            fieldCount = this.K.i();
            // title is reused and reset here, so the label shows the task title from the reply, or
            // just "Update Task " when the reply has none.
            title = "";
            for (field = 0; field < fieldCount; field++) {
                value = this.K.U(field);
                context.EA(this.K.H(field), value);
                check = !this.K.H(field).Equals("title");
                if (!check) {
                    title = value;
                }
            }
            context.EC("Update Task " + title, null);
        }
        public string uQ() {
            SID b = new SID();
            b.Xp("<rsb:info desc='Update a task in a Google account.'>");
            b.Xp(SNM.V);
            b.Xp(SNM.m);
            b.Xp(SNM.T);
            b.Xp(SNM.csw);
            b.Xp(SNM.cta);
            b.Xp(SNM.G);
            b.Xp(SNM.L);
            b.Xp("<input name=taskid          desc='The task identifier.' required='true'/>");
            b.Xp("<input name=tasklistid      desc='The task list identifier.' required='true'/>");
            b.Xp("<input name=title           desc='The title of the task.'/>");
            b.Xp("<input name=notes           desc='Notes describing the task.'/>");
            b.Xp("<input name=due             desc='Due date of the task (as an RFC 3339 timestamp). For instance: 2010-10-15T11:03:47.681Z'/>");
            // The descriptor limits status to needsAction or completed, while oC passes whatever
            // status value it reads.
            b.Xp("<input name=status          desc='Status of the task. This is either needsAction or completed.' values='needsAction,completed'/>");
            b.Xp("<output name=kind           desc='The type of the resource.'/>");
            b.Xp("<output name=id             desc='The task identifier.'/>");
            b.Xp("<output name=etag           desc='The ETag of the resource.'/>");
            b.Xp("<output name=title          desc='The title of the task.'/>");
            b.Xp("<output name=updated        desc='The last modification time of the task.'/>");
            b.Xp("<output name=selflink       desc='The URL pointing to this task. Used to retrieve, update, or delete this task.'/>");
            b.Xp("<output name=parent         desc='The parent task identifier. This field is omitted if it is a top-level task. This field is read-only.'/>");
            b.Xp("<output name=position       desc='String indicating the position of the task among its sibling tasks under the same parent task or at the top level.'/>");
            b.Xp("<output name=notes          desc='Notes describing the task.'/>");
            b.Xp("<output name=status         desc='Status of the task. This is either needsAction or completed.'/>");
            b.Xp("<output name=due            desc='Due date of the task (as an RFC 3339 timestamp).'/>");
            b.Xp("<output name=completed      desc='Completion date of the task (as an RFC 3339 timestamp).'/>");
            b.Xp("<output name=deleted        desc='Flag indicating whether the task has been deleted. The default is False.'/>");
            b.Xp("<output name=hidden         desc='Flag indicating whether the task is hidden.'/>");
            b.Xp("</rsb:info>");
            string n = b.ToString();
            return n;
        }
    }
}
