/*
 * Updates one task identified by the required tasklistid and taskid. The optional title, notes,
 * due and status inputs go into the JSON body only when they are not null, together with the task
 * id. The body is sent through the inherited helper k with the JSON content type. The reply's
 * top-level fields become the output row, which is labelled with the title the reply returns.
 */
using System;

namespace GmailConnector {
	///////////////////////////////////////////////////////////////////
	// Update a task in a Google account
	///////////////////////////////////////////////////////////////////
	class UpdateTaskCommand : TaskOperationBase, IOperation {
		public void Execute(IRequestContext context) {
			/* Parameters */
			if (OperationHelper.S())
				OperationHelper.KT(context, null);
			
			w = context;
			
			string scope = c(context, AuthScope);
			string url = ApiBaseUrl + "lists/";
			string taskListId = context.tE("tasklistid");
			string taskId = context.tE("taskid");
			// Both identifiers are checked together, so a single message covers either one being
			// missing. With tasklistid 'L1' and taskid 'T1' the URL becomes ApiBaseUrl +
			// 'lists/L1/tasks/T1'.
			if (OperationHelper.Bh(taskListId) || OperationHelper.Bh(taskId))
				throw new OperationException("The 'tasklistid' and 'taskid' parameter must be specified.");
			url += taskListId + "/tasks/" + taskId;
			string title = context.tE("title");
			string notes = context.tE("notes");
			string due = context.tE("due");
			string status = context.tE("status");
			
			// Fields are included on a null test rather than Bh, so any value that is not null,
			// even an empty string, is written. With only title 'Buy milk' given, the body has
			// just the 'title' and 'id' keys.
			JsonObject body = new JsonObject();
			if (title != null)
			    body.g("title", title);
			if (notes != null)
			    body.g("notes", notes);
			if (due != null)
			    body.g("due", due);
			if (status != null)
			    body.g("status", status);
			// The id is always written, repeating in the body the taskid already present in the
			// URL.
			body.g("id", taskId);
			string json = SerializeToJson(body);
			
			/* Request */
			string response = "";
			
			try {
				// DocsConstants.ctc is the same first argument that the task-list update passes to
				// k, so both update commands send their bodies the same way.
				response = k(DocsConstants.ctc, json, scope, url, null, null, JsonContentType);
			} catch (GoogleApiException ex) {
				// Only GoogleApiException is caught and handed to HandleError; other exceptions
				// leave Execute directly.
				if (!OperationHelper.Bh(response))
					throw new OperationException(response);
				
				HandleError(ex);
			}
			
			JsonReader = new JsonDocument();
			JsonReader.S(true);
			JsonReader.j("CacheContent=true");
			JsonReader.j("ReturnRawString=false");
			JsonReader.F(response);
			JsonReader.K("/json/");
			int count = JsonReader.V();
			// title is reset to empty so the row label reflects only the reply: the value of its
			// 'title' field, or just 'Update Task ' when the reply has none.
			title = "";
			for (int index = 0; index < count; index++) {
				string value = JsonReader.g(index);
				context.ps(JsonReader.N(index), value);
				if (JsonReader.N(index).Equals("title"))
					title = value;
			}
			
			context.pv("Update Task " + title, null);
		}
		/// <summary>
		/// Only taskid and tasklistid are marked required. status advertises the two values
		/// needsAction and completed, and Execute forwards whatever status value it receives into
		/// the body as given.
		/// </summary>
		public string GetDescription() {
			/* Return protocol information */
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.Dt("<rsb:info desc='Update a task in a Google account.'>");
			builder.Dt(DocsConstants.g);
			builder.Dt(DocsConstants.J);
			builder.Dt(DocsConstants.F);
			builder.Dt(DocsConstants.l);
			builder.Dt(DocsConstants.y);
			builder.Dt(DocsConstants.csz);
			builder.Dt(DocsConstants.cta);
			builder.Dt("<input name=taskid          desc='The task identifier.' required='true'/>");
			builder.Dt("<input name=tasklistid      desc='The task list identifier.' required='true'/>");
			builder.Dt("<input name=title           desc='The title of the task.'/>");
			builder.Dt("<input name=notes           desc='Notes describing the task.'/>");
			builder.Dt("<input name=due             desc='Due date of the task (as an RFC 3339 timestamp). For instance: 2010-10-15T11:03:47.681Z'/>");
			builder.Dt("<input name=status          desc='Status of the task. This is either needsAction or completed.' values='needsAction,completed'/>");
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
			builder.Dt("</rsb:info>");
			string description = builder.ToString();
			return description;
		}
	}
}
