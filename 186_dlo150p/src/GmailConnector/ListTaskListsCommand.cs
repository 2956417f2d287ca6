/*
 * Lists the account's task lists one page at a time. The optional maxresults and pagetoken inputs
 * become query parameters, the reply is read as JSON, and each entry under 'items' is emitted as
 * its own row. The nextPageToken value is read once and repeated on every row, so a caller can
 * pass it back as pagetoken to fetch the following page.
 */
using System;

namespace GmailConnector {
	///////////////////////////////////////////////////////////////////
	// List all task lists in a Google account
	///////////////////////////////////////////////////////////////////
	class ListTaskListsCommand : TaskOperationBase, IOperation {
		public void Execute(IRequestContext context) {
			/* Parameters */
			if (OperationHelper.S())
				OperationHelper.KT(context, null);
			
			w = context;
			
			string scope = c(context, AuthScope);
			string url = ApiBaseUrl + "users/@me/lists";
			string maxResults = context.tE("maxresults");
			string pageToken = context.tE("pagetoken");
			// The query string is assembled by hand. maxresults '20' with pagetoken 'abc' gives
			// '...lists?maxResults=20&pageToken=abc', and pagetoken alone gives
			// '...lists?pageToken=abc'. IndexOf returns a value above zero only when maxResults
			// was added, because any '?' comes after the base URL.
			if (!OperationHelper.Bh(maxResults))
				url += "?maxResults=" + maxResults;
			if (!OperationHelper.Bh(pageToken))
				url += (url.IndexOf("?") > 0 ? "&" : "?") + "pageToken=" + pageToken;
			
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
			// The token is read from the whole reply before K is called on the items path. When
			// there are no items the loop never runs, so neither a row nor the token is emitted.
			string nextPageToken = ReadJsonPath("/json/nextPageToken/");
			JsonReader.K("/json/items");
			int count = JsonReader.V();
			// Item paths are 1-based: with count 3 the loop visits '/json/items/[1]' through
			// '[3]'. The inner loop reads that item's fields from index 0 up to the current V().
			for (int index = 1; index <= count; index++) {
				JsonReader.K("/json/items/[" + index + "]");
				for (int fieldIndex = 0; fieldIndex < JsonReader.V(); fieldIndex++) {
					string value = JsonReader.g(fieldIndex);
					context.ps(JsonReader.N(fieldIndex), value);
				}
			    // Every row repeats the same page token and is labelled 'List ' followed by its
			    // 1-based position.
			    context.ps("nextpagetoken", nextPageToken);
			    context.pv("List " + index, null);
			    JsonReader.K("/json/items/[" + index + "]");
			}
		}
		public string GetDescription() {
			/* Return protocol information */
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.Dt("<rsb:info desc='List all task lists in a Google account.'>");
			builder.Dt(DocsConstants.g);
			builder.Dt(DocsConstants.J);
			builder.Dt(DocsConstants.F);
			builder.Dt(DocsConstants.l);
			builder.Dt(DocsConstants.y);
			builder.Dt(DocsConstants.csz);
			builder.Dt(DocsConstants.cta);
			builder.Dt("<input name=maxresults      desc='The maximum number of elements to return with this request.'/>");
			builder.Dt("<input name=pagetoken       desc='Token specifying the result page to return.'/>");
			builder.Dt("<output name=kind           desc='The type of the resource.'/>");
			builder.Dt("<output name=id             desc='The task list identifier.'/>");
			builder.Dt("<output name=title          desc='The title of the task list.'/>");
			builder.Dt("<output name=updated        desc='The last modification time of the task list.'/>");
			builder.Dt("<output name=selflink       desc='The URL pointing to this task list. Used to retrieve, update, or delete this task list.'/>");
			builder.Dt("<output name=nextpagetoken  desc='The token that can be used to request the next page of this result.'/>");
			builder.Dt("</rsb:info>");
			string description = builder.ToString();
			return description;
		}
	}
}
