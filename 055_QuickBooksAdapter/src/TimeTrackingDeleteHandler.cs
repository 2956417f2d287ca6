/*
 * Deletes one time-tracking entry. Execute runs EX setup on a new TimeTrackingRequestBuilder.
 * DeleteTimeTracking rejects an id for which StringHelper2.No holds, then runs pU(id) and dC under
 * "TimeTrackingQuery", and wA and dC under "TxnDel". Failures anywhere are rewrapped in
 * ProcessingException by Execute.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class TimeTrackingDeleteHandler: TimeTrackingMapper, IRequestHandler
	{
		public void Execute(RequestContext context) {
			TimeTrackingRequestBuilder request = new TimeTrackingRequestBuilder();
			try {
				this.EX(context, request);
				this.DeleteTimeTracking(context, request);
			} catch (Exception ex) 
			{
				throw new ProcessingException(ex);
			}
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
		
		private void DeleteTimeTracking(RequestContext context, TimeTrackingRequestBuilder request) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (!hasId) {
				string code = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = { "TimeTracking" };
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			v(context, "TimeTrackingQuery",null);
			try {
				try {
					request.pU(id);
					this.dC(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.ww());
			}
			Y(context, "TimeTrackingQuery", request.wl());
			// This step is reached only when the lookup did not throw. wA gets no arguments and
			// works on the same request that pU(id) set. Both phases close with request.ww() in
			// their finally blocks.
			v(context, "TxnDel",null);
			try {
				try {
					request.wA();
					this.dC(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.ww());
			}
			Y(context, "TxnDel", request.wl());
			context.yw("id", id);
			context.yw("success", "true");
			context.FI();
		}
	}
}
