/*
 * Deletes one check by id. EB prepares a RecordAccessor, a CheckQuery step sends it after Nq(id),
 * and a TxnDel step sends it again after qG(). Each send is bracketed by v and Y logging, and
 * Process turns every exception into ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class CheckDeleteHandler : CheckRequestBuilder, IRequestHandler {
		public void Process(RequestContext context) {
			RecordAccessor record = new RecordAccessor();
			try {
				EB(context, record);
				DeleteRecord(context, record);
			}
			catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}
		
		/// <summary>
		/// Returns an empty string, so this handler reports no operation name.
		/// </summary>
		public string GetOperationName() {
			string name = "";
			return name;
		}
		
		private void DeleteRecord(RequestContext context, RecordAccessor record) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "CheckQuery", (string) null);
				try {
					record.Nq(id);
					Hd(record);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so record.qu() reaches v even after a failed send.
					v(context, (string) null, record.qu());
				}
				Y(context, "CheckQuery", record.qq());
				v(context, "TxnDel", (string) null);
				try {
					record.qG();
					Hd(record);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// In the delete step, this finally passes the label "Check Delete Request:" to
					// v; the query step passes null in the same position.
					v(context, "Check Delete Request:", record.qu());
				}
				Y(context, "TxnDel", record.qq());
				// These are written only after both sends succeed, and context.FI() follows them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"Check"
				};
				// Reached when StringHelper2.No returns true for the id; {0} is "Check".
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
