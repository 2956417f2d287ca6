/*
 * Deletes one task list. It builds the list URL from the required id input and sends a single
 * request through the inherited helper m, using the scope returned by c. It then reports a success
 * output and one row labelled with the id. The context is stored in the inherited field w before
 * the scope and request calls run, and GetDescription separately returns the rsb:info block that
 * declares the one input and one output.
 */
using System;

namespace GmailConnector {
	///////////////////////////////////////////////////////////////////
	// Delete a task list in a Google account
	///////////////////////////////////////////////////////////////////
	class DeleteTaskListCommand : TaskOperationBase, IOperation {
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
				response = m(DocsConstants.o, null, scope, url);
			} catch (GoogleApiException ex) {
				// Only GoogleApiException is caught and passed to HandleError; any other exception
				// from m leaves Execute unchanged.
				if (!OperationHelper.Bh(response))
					throw new OperationException(response);
				
				HandleError(ex);
			}
			
			ResponseStatus status = new ResponseStatus();
			// The success output comes from an exact, case-sensitive comparison of the W() text
			// with the literal 204 status line, so any other text passes false to BY.
			context.ps("success", OperationHelper.BY(status.W().Equals("HTTP/1.1 204 No Content")));
			context.pv("Delete List " + id, null);
		}
		public string GetDescription() {
			/* Return protocol information */
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.Dt("<rsb:info desc='Delete a task list in a Google account.'>");
			builder.Dt(DocsConstants.g);
			builder.Dt(DocsConstants.J);
			builder.Dt(DocsConstants.F);
			builder.Dt(DocsConstants.l);
			builder.Dt(DocsConstants.y);
			builder.Dt(DocsConstants.csz);
			builder.Dt(DocsConstants.cta);
			builder.Dt("<input name=id              desc='The task list identifier.' required='true'/>");
			builder.Dt("<output name=success        desc='Delete task list success or not.'/>");
			builder.Dt("</rsb:info>");
			string description = builder.ToString();
			return description;
		}
	}
}
