/*
 * Deletes a record whose request names come from the record itself. SetParameters runs first, Ef
 * prepares an AddressRecord, and TryExecuteQuery gets the first chance at it. When TryExecuteQuery
 * returns false, DeleteRecord runs a query step sent through VV and then a delete step prepared by
 * record.m(), and each step's answer goes out through SendResponse.
 */
using System;
namespace QuickBooksAdapter {
	
	internal class GenericDeleteHandler : QbRequestProcessor, IRequestHandler {
		public void Process(RequestContext context) {
			SetParameters(context);
			AddressRecord record = new AddressRecord();
			try {
				Ef(context, record);
				// When this returns true, DeleteRecord is skipped and Process ends.
				bool handled = TryExecuteQuery(record);
				if (!handled) {
					DeleteRecord(context, record);
				}
			}
			catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}
		
		public string GetOperationName() {
			string name = "";
			return name;
		}
		
		private void DeleteRecord(RequestContext context, AddressRecord record) {
			string id = context.DZ("id");
			bool hasId = !StringHelper2.No(id);
			if (hasId) {
				// The name is built by concatenation: if record.q() returned "Vendor", the logged
				// name would be "VendorQuery".
				v(context, record.q() + "Query", (string) null);
				try {
					record.n(id);
					VV(record, null);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, record.E());
				}
				SendResponse(context, record, false, "Query");
				// The suffix here is "Del" on record.f(); the query step uses record.q().
				v(context, record.f() + "Del", (string) null);
				try {
					record.m();
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, (string) null, record.E());
				}
				// No id or success fields are written here; the response depends on SendResponse
				// with "Del".
				SendResponse(context, record, false, "Del");
			}
			else {
				// Unlike the typed handlers, this message has no placeholder and gets an empty
				// argument array.
				throw QueryErrorFactory.CreateBadRequest("500", "The id must be specified.", new object[0]);
			}
		}
	}
}
