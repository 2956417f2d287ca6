/*
 * Creates a task list from the required title input. The title is wrapped in a one-field
 * JsonObject, serialized, and sent through the inherited helper k with the JSON content type.
 * Every top-level field of the reply is copied to the output row, and that row is labelled with
 * the caller's title rather than the returned one. GetDescription lists the same outputs as the
 * get command.
 */
namespace GmailConnector {
	///////////////////////////////////////////////////////////////////
	// Insert a new task list
	///////////////////////////////////////////////////////////////////
	class InsertTaskListCommand : TaskOperationBase, IOperation {
		public void Execute(IRequestContext context) {
			/* Parameters */
			if (OperationHelper.S())
				OperationHelper.KT(context, null);
			
			w = context;
			
			string scope = c(context, AuthScope);
			// Unlike the other task-list URLs in this document, no id is appended here, so the
			// request goes to the collection path itself.
			string url = ApiBaseUrl + "users/@me/lists/";
			string title = context.tE("title");
			if (OperationHelper.Bh(title))
				throw new OperationException("The 'title' parameter must be specified.");
			
			// The body holds only the title, so an input of 'Groceries' is serialized from a
			// single-entry object keyed 'title'.
			JsonObject body = new JsonObject();
			body.g("title", title);
			string json = SerializeToJson(body);
			
			/* Request */
			string response = "";
			
			try {
				// The serialized body and JsonContentType are passed to k here, while the commands
				// in this document that send no body call m with null.
				response = k(DocsConstants.ctb, json, scope, url, null, null, JsonContentType);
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
			JsonReader.K("/json/");
			int count = JsonReader.V();
			// Every top-level reply field becomes an output, but the label below still uses the
			// input title and not the one returned.
			for (int index = 0; index < count; index++) {
				string value = JsonReader.g(index);
				context.ps(JsonReader.N(index), value);
			}
			
			context.pv("Insert List " + title, null);
		}
		public string GetDescription() {
			/* Return protocol information */
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.Dt("<rsb:info desc='Insert a task list in a Google account.'>");
			builder.Dt(DocsConstants.g);
			builder.Dt(DocsConstants.J);
			builder.Dt(DocsConstants.F);
			builder.Dt(DocsConstants.l);
			builder.Dt(DocsConstants.y);
			builder.Dt(DocsConstants.csz);
			builder.Dt(DocsConstants.cta);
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
