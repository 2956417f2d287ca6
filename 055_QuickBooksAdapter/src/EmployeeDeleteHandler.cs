/*
 * Deletes one employee by id. ET prepares an EmployeeRecord, HW sends it for an EmployeeQuery
 * after es(id), and HW sends it again for a ListDel after df(). Each send is bracketed by v
 * logging and followed by Y, and Process wraps any exception in ProcessingException.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class EmployeeDeleteHandler : EmployeeMapper, IRequestHandler {
		public void Process(RequestContext context) {
			EmployeeRecord record = new EmployeeRecord();
			try {
				ET(context, record);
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
		
		private void DeleteRecord(RequestContext context, EmployeeRecord record) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				v(context, "EmployeeQuery", (string) null);
				try {
					record.es(id);
					HW(record);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so record.HK() reaches v even after a failed send.
					v(context, (string) null, record.HK());
				}
				Y(context, "EmployeeQuery", record.Hm());
				// The ListDel step starts only after the query step completes without an
				// exception.
				v(context, "ListDel", (string) null);
				try {
					record.df();
					HW(record);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, record.HK());
				}
				Y(context, "ListDel", record.Hm());
				// These are written only after both sends succeed, and context.FI() follows them.
				context.yw("id", id);
				context.yw("success", "true");
				context.FI();
			}
			else {
				string statusCode = "500";
				string message = "Please enter the ID of the {0} you want to delete.";
				object[] args = new object[1] {
"Employee"
				};
				// Taken when StringHelper2.No returns true for the id; {0} becomes "Employee".
				throw QueryErrorFactory.CreateBadRequest(statusCode, message, args);
			}
		}
	}
}
