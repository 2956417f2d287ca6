/*
 * Fetches one task list by its required id and copies every top-level field of the JSON reply into
 * one output row. The request goes through the inherited helper m, and the reply is loaded into a
 * fresh JsonDocument held in the inherited JsonReader field. The fields are then read by index,
 * and the list's title, when the reply has one, labels the single row pushed with pv.
 */
using System;

namespace GmailConnector {
	///////////////////////////////////////////////////////////////////
	// Return the authenticated user's specified task list
	///////////////////////////////////////////////////////////////////
	class GetTaskListCommand : TaskOperationBase, IOperation {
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
			// With id 'abc' the URL becomes ApiBaseUrl + 'users/@me/lists/abc'.
			url += id;
			
			/* Request */
			string response = "";
			
			try {
				response = m(DocsConstants.P, null, scope, url);
			} catch (GoogleApiException ex) {
				if (!OperationHelper.Bh(response))
					throw new OperationException(response);
				
				HandleError(ex);
			}
			
			// A new JsonDocument replaces the inherited reader on every call. S(true) and the two
			// option strings are applied before the reply text is handed to F, and K receives
			// '/json/' before V and the indexed reads below.
			JsonReader = new JsonDocument();
			JsonReader.S(true);
			JsonReader.j("CacheContent=true");
			JsonReader.j("ReturnRawString=false");
			JsonReader.F(response);
			JsonReader.K("/json/");
			int count = JsonReader.V();
			string title = "";
			// Indices run from 0 to count-1, and each name from N becomes an output holding its
			// value. title keeps the value of the field named exactly 'title'; if there is no such
			// field it stays empty and the row label is just 'Get List '.
			for (int index = 0; index < count; index++) {
				string value = JsonReader.g(index);
				context.ps(JsonReader.N(index), value);
				if (JsonReader.N(index).Equals("title"))
					title = value;
			}
			
			context.pv("Get List " + title, null);
		}
		public string GetDescription() {
			/* Return protocol information */
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.Dt("<rsb:info desc='Get a task list in a Google account.'>");
			builder.Dt(DocsConstants.g);
			builder.Dt(DocsConstants.J);
			builder.Dt(DocsConstants.F);
			builder.Dt(DocsConstants.l);
			builder.Dt(DocsConstants.y);
			builder.Dt(DocsConstants.csz);
			builder.Dt(DocsConstants.cta);
			builder.Dt("<input name=id              desc='The task list identifier.' required='true'/>");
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
