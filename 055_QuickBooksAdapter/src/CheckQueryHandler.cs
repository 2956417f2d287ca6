/*
 * Fetches one check by id. Execute prepares a RecordAccessor with WarningCodes=500 and the EB
 * setup. GetCheck throws a code-500 bad-request error when StringHelper2.No holds for the id.
 * Otherwise it passes the id to Nq, runs Hd and writes the lines to the context.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class CheckQueryHandler: CheckRequestBuilder, IRequestHandler
	{
		public void Execute(RequestContext context) {
			RecordAccessor request = new RecordAccessor();
			request.Ng("WarningCodes=500");
			this.EB(context, request);
			GetCheck(context, request);
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void GetCheck(RequestContext context, RecordAccessor request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to retrieve.";
				object[] args = { "Check" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "CheckQuery",null);
			// The finally guarantees the closing v call with request.qu() even on failure. Errors
			// surface as ProcessingException.
			try {
				try {
					request.Nq(context.DZ("id"));
					this.Hd(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.qu());
			}
			Y(context, "CheckQuery", null);
			WriteLines(context, request);
		}
	}
}
