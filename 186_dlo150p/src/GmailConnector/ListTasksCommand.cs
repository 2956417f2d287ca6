/*
 * Lists the tasks of one task list page by page, with optional filters. The required tasklistid
 * goes into the path, three boolean flags are always sent, and seven optional string inputs are
 * appended only when present. The reply is read the same way as in the task-list listing. The page
 * token is read once, and each entry under 'items' becomes a row that carries that token and is
 * labelled with its 1-based position. GetDescription declares the inputs and the task fields that
 * can come back.
 */
using System;

namespace GmailConnector {
	///////////////////////////////////////////////////////////////////
	// List all tasks in a Google account
	///////////////////////////////////////////////////////////////////
	class ListTasksCommand : TaskOperationBase, IOperation {
		public void Execute(IRequestContext context) {
			/* Parameters */
			if (OperationHelper.S())
				OperationHelper.KT(context, null);
			
			w = context;
			
			string scope = c(context, AuthScope);
			string url = ApiBaseUrl + "lists/";
			string taskListId = context.tE("tasklistid");
			if (OperationHelper.Bh(taskListId))
				throw new OperationException("The 'tasklistid' parameter must be specified.");
			// With tasklistid 'abc' the path is ApiBaseUrl + 'lists/abc/tasks'. This path has no
			// 'users/@me' segment, unlike the task-list commands.
			url += taskListId + "/tasks";
			string maxResults = context.tE("maxresults");
			string pageToken = context.tE("pagetoken");
			string completedMax = context.tE("completedmax");
			string completedMin = context.tE("completedmin");
			string dueMax = context.tE("duemax");
			string dueMin = context.tE("duemin");
			string updatedMin = context.tE("updatedmin");
			// The second argument to OperationHelper.j is true for showcompleted and false for
			// showdeleted and showhidden, matching the defaults GetDescription advertises.
			bool showCompleted = OperationHelper.j(context.tE("showcompleted"), true);
			bool showDeleted = OperationHelper.j(context.tE("showdeleted"), false);
			bool showHidden = OperationHelper.j(context.tE("showhidden"), false);
			// These three flags are always appended, and showCompleted always opens the query with
			// '?', so every optional parameter after them starts with '&'.
			url += "?showCompleted=" + OperationHelper.BY(showCompleted);
			url += "&showDeleted=" + OperationHelper.BY(showDeleted);
			url += "&showHidden=" + OperationHelper.BY(showHidden);
			// Each optional filter is added only when Bh returns false for it, always in this
			// fixed order. For example, maxresults '50' with duemin '2010-10-15T00:00:00Z' adds
			// '&maxResults=50&dueMin=2010-10-15T00:00:00Z' after the flags. Input names are lower
			// case, while the query names use the API's camel case.
			if (!OperationHelper.Bh(maxResults))
				url += "&maxResults=" + maxResults;
			if (!OperationHelper.Bh(pageToken))
				url += "&pageToken=" + pageToken;
			if (!OperationHelper.Bh(completedMax))
				url += "&completedMax=" + completedMax;
			if (!OperationHelper.Bh(completedMin))
				url += "&completedMin=" + completedMin;
			if (!OperationHelper.Bh(dueMax))
				url += "&dueMax=" + dueMax;
			if (!OperationHelper.Bh(dueMin))
				url += "&dueMin=" + dueMin;
			if (!OperationHelper.Bh(updatedMin))
				url += "&updatedMin=" + updatedMin;
			
			/* Request */
			string response = "";
			
			try {
				response = m(DocsConstants.P, null, scope, url);
			} catch (GoogleApiException ex) {
				if (!OperationHelper.Bh(response))
					throw new OperationException(response);
				
				HandleError(ex);
			}
			
			JsonReader = new JsonDocument();
			JsonReader.S(true);
			JsonReader.j("CacheContent=true");
			JsonReader.j("ReturnRawString=false");
			JsonReader.F(response);
			// nextPageToken is read from the whole reply before the loop starts. An empty page
			// yields no rows, so the token is emitted only alongside at least one task.
			string nextPageToken = ReadJsonPath("/json/nextPageToken/");
			JsonReader.K("/json/items");
			int count = JsonReader.V();
			// Each item is addressed by its 1-based path, so with count 2 the loop reads
			// '/json/items/[1]' and then '[2]'. The field loop re-evaluates V() for the current
			// item, so items whose field sets differ produce rows with different outputs.
			for (int index = 1; index <= count; index++) {
				JsonReader.K("/json/items/[" + index + "]");
				for (int fieldIndex = 0; fieldIndex < JsonReader.V(); fieldIndex++) {
					string value = JsonReader.g(fieldIndex);
					context.ps(JsonReader.N(fieldIndex), value);
				}
			    context.ps("nextpagetoken", nextPageToken);
			    // Rows are labelled 'Task 1', 'Task 2' and so on, in the order of the reply.
			    context.pv("Task " + index, null);
			    JsonReader.K("/json/items/[" + index + "]");
			}
		}
		/// <summary>
		/// The block opens with the same seven shared DocsConstants entries, in the same order, as
		/// every other command in this document. It then lists the task-specific inputs and the
		/// task fields returned per row, plus nextpagetoken.
		/// </summary>
		public string GetDescription() {
			/* Return protocol information */
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.Dt("<rsb:info desc='List all tasks in a Google account.'>");
			builder.Dt(DocsConstants.g);
			builder.Dt(DocsConstants.J);
			builder.Dt(DocsConstants.F);
			builder.Dt(DocsConstants.l);
			builder.Dt(DocsConstants.y);
			builder.Dt(DocsConstants.csz);
			builder.Dt(DocsConstants.cta);
			builder.Dt("<input name=tasklistid      desc='The task list identifier.' required='true'/>");
			builder.Dt("<input name=maxresults      desc='The maximum number of elements to return with this request.'/>");
			builder.Dt("<input name=pagetoken       desc='Token specifying the result page to return.'/>");
			builder.Dt("<input name=completedmax    desc='Upper bound for a task&apos;s completion date (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
			builder.Dt("<input name=completedmin    desc='Lower bound for a task&apos;s completion date (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
			builder.Dt("<input name=dueMax          desc='Upper bound for a task&apos;s due date (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
			builder.Dt("<input name=dueMin          desc='Lower bound for a task&apos;s due date (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
			builder.Dt("<input name=showcompleted   desc='Flag indicating whether completed tasks are returned in the result. Optional. The default is True.' />");
			builder.Dt("<input name=showdeleted     desc='Flag indicating whether deleted tasks are returned in the result. Optional. The default is False.' />");
			builder.Dt("<input name=showhidden      desc='Flag indicating whether hidden tasks are returned in the result. Optional. The default is False.' />");
			builder.Dt("<input name=updatedmin      desc='Lower bound for a task&apos;s last modification time (as a RFC 3339 timestamp) to filter by. For instance: 2010-10-15T11:03:47.681Z'/>");
			builder.Dt("<output name=kind           desc='The type of the resource.'/>");
			builder.Dt("<output name=id             desc='The task identifier.'/>");
			builder.Dt("<output name=etag           desc='The ETag of the resource.'/>");
			builder.Dt("<output name=title          desc='The title of the task.'/>");
			builder.Dt("<output name=updated        desc='The last modification time of the task.'/>");
			builder.Dt("<output name=selflink       desc='The URL pointing to this task. Used to retrieve, update, or delete this task.'/>");
			builder.Dt("<output name=parent         desc='The parent task identifier. This field is omitted if it is a top-level task. This field is read-only.'/>");
			builder.Dt("<output name=position       desc='String indicating the position of the task among its sibling tasks under the same parent task or at the top level.'/>");
			builder.Dt("<output name=notes          desc='Notes describing the task.'/>");
			builder.Dt("<output name=status         desc='Status of the task. This is either needsAction or completed.'/>");
			builder.Dt("<output name=due            desc='Due date of the task (as an RFC 3339 timestamp).'/>");
			builder.Dt("<output name=completed      desc='Completion date of the task (as an RFC 3339 timestamp).'/>");
			builder.Dt("<output name=deleted        desc='Flag indicating whether the task has been deleted. The default is False.'/>");
			builder.Dt("<output name=hidden         desc='Flag indicating whether the task is hidden.'/>");
			builder.Dt("<output name=nextpagetoken  desc='The token that can be used to request the next page of this result.'/>");
			builder.Dt("</rsb:info>");
			string description = builder.ToString();
			return description;
		}
	}
}
