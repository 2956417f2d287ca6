/*
 * Updates one task list identified by the required id. A JSON body holding the id, plus the title
 * when the title input is not null, is sent through k with the same first argument the task update
 * uses. The returned top-level fields fill the output row, which is labelled with the title taken
 * from the reply.
 */
using System;

namespace GmailConnector {
	///////////////////////////////////////////////////////////////////
	// Update a task list.
	///////////////////////////////////////////////////////////////////
	class UpdateTaskListCommand : TaskOperationBase, IOperation {
		public void Execute(IRequestContext context) {
			/* Parameters */
			if (OperationHelper.S())
				OperationHelper.KT(context, null);
			
			w = context;
			
			string scope = c(context, AuthScope);
			string url = ApiBaseUrl + "users/@me/lists/";
			string id = context.tE("id");
			if (OperationHelper.Bh(id))
				throw new OperationException("The 'id' parameter must be specified.");
			// With id 'abc' the URL becomes ApiBaseUrl + 'users/@me/lists/abc', and the same id is
			// repeated inside the body.
			url += id;
			string title = context.tE("title");
			
			JsonObject body = new JsonObject();
			// A null title leaves the body holding only the id, while any title that is not null,
			// even an empty one, is written.
			if (title != null)
			    body.g("title", title);
			body.g("id", id);
			string json = SerializeToJson(body);
			
			/* Request */
			string response = "";
			
			try {
				response = k(DocsConstants.ctc, json, scope, url, null, null, JsonContentType);
			} catch (GoogleApiException ex) {
				// Only GoogleApiException is caught and passed to the inherited HandleError; other
				// exceptions leave Execute directly.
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
			// Clearing title before the loop makes the label depend only on the reply, so a reply
			// without a 'title' field gives the label 'Update List '.
			title = "";
			for (int index = 0; index < count; index++) {
				string value = JsonReader.g(index);
				context.ps(JsonReader.N(index), value);
				if (JsonReader.N(index).Equals("title"))
					title = value;
			}
			
			context.pv("Update List " + title, null);
		}
		/// <summary>
		/// The block repeats the seven shared DocsConstants entries in the common order, then
		/// declares id and title as inputs and the same task-list outputs as the get and insert
		/// commands.
		/// </summary>
		public string GetDescription() {
			/* Return protocol information */
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.Dt("<rsb:info desc='Update a task list in a Google account.'>");
			builder.Dt(DocsConstants.g);
			builder.Dt(DocsConstants.J);
			builder.Dt(DocsConstants.F);
			builder.Dt(DocsConstants.l);
			builder.Dt(DocsConstants.y);
			builder.Dt(DocsConstants.csz);
			builder.Dt(DocsConstants.cta);
			builder.Dt("<input name=id              desc='The task list identifier.' required='true'/>");
			builder.Dt("<input name=title           desc='The task list title.' required='true'/>");
			builder.Dt("<output name=kind           desc='The type of the resource.'/>");
			builder.Dt("<output name=id             desc='The task list identifier.'/>");
			builder.Dt("<output name=title          desc='The title of the task list.'/>");
			builder.Dt("<output name=updated        desc='The last modification time of the task list.'/>");
			builder.Dt("<output name=selflink       desc='The URL pointing to this task list. Used to retrieve, update, or delete this task list.'/>");
			builder.Dt("<output name=etag           desc='The ETag of the resource.'/>");
			builder.Dt("</rsb:info>");
			string description = builder.ToString();
			return description;
		}
	}
}
