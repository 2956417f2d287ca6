/*
 * Deletes one account by id in two steps, a query and then a delete, both sent through q(record)
 * on the same AccountRecord. Process first hands the record to EH, then runs DeleteRecord, and
 * wraps any exception in ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class AccountDeleteHandler : AccountRequestBuilder, IRequestHandler {
		public void Process(RequestContext context) {
			AccountRecord record = new AccountRecord();
			try {
				EH(context, record);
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
		
		private void DeleteRecord(RequestContext context, AccountRecord record) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				// The query step must succeed before the ListDel step starts, because any failure
				// here propagates out of DeleteRecord.
				v(context, "AccountQuery", (string) null);
				try {
					record.we(id);
					q(record);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so v still receives record.q() when the send above
					// threw.
					v(context, (string) null, record.q());
				}
				Y(context, "AccountQuery", record.s());
				v(context, "ListDel", (string) null);
				try {
					record.P();
					q(record);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, record.q());
				}
				Y(context, "ListDel", record.s());
				// These are reached only after both steps succeed, and context.FI() comes after
				// the id and success values are written.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				// This branch runs when StringHelper2.No returns true for the id, and it yields
				// "Please enter the ID of the Account you want to delete."
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to delete.", new object[1] {
"Account"
				});
			}
		}
	}
}
