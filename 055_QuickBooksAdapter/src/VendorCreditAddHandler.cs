/*
 * Adds a vendor credit. Ei prepares a QbTxnWriter and FillVendorCredit fills it. The writetofile
 * parameter then decides between sending the request, followed by FillCustomFields and
 * WriteLinkedTxns, and adding "FullRequest=True" to the writer and handing writer.d() to fd.
 */
using System;
namespace QuickBooksAdapter {
	internal class VendorCreditAddHandler : VendorCreditRequestBuilder, IRequestHandler {
		public void Process(RequestContext context) {
			QbTxnWriter writer = new QbTxnWriter();
			try {
				Ei(context, writer);
				AddVendorCredit(context, writer);
			}
			catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}
		
		public string GetOperationName() {
			string name = "";
			return name;
		}
		
		private void AddVendorCredit(RequestContext context, QbTxnWriter writer) {
			FillVendorCredit(context, writer);
			v(context, "VendorCreditAdd", (string) null);
			// True when StringHelper2.No returns false for the writetofile value.
			bool writeToFile = !StringHelper2.No(context.DZ("writetofile"));
			if (!writeToFile) {
				try {
					writer.Tc();
					dt(writer);
				}
				catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					// This runs in finally, so writer.d() is passed to v even when dt threw.
					v(context, (string) null, writer.d());
				}
				Y(context, "VendorCreditAdd", (string) null);
				// These two run only after the send succeeds, because an exception above leaves
				// the method first.
				FillCustomFields(context, writer);
				WriteLinkedTxns(context, writer);
			}
			else {
				writer.bM("FullRequest=True");
				fd(context, writer.d());
			}
		}
		
		protected internal override int VF() {
			int value = 0;
			return value;
		}
	}
}
