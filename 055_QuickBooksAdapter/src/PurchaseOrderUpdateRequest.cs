/*
 * Updates a purchase order on one BillRequestBuilder. First comes a "PurchaseOrderQuery" round
 * with the id. Entries whose wf text contains "%" are then dropped, and an optional "VendorQuery"
 * round runs. Ship-to, header and line values are set, and a "PurchaseOrderMod" round follows.
 * Each round is bracketed by v with its tag and, in finally, v with null and a builder result,
 * then Y with the tag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class PurchaseOrderUpdateRequest : PurchaseOrderAdapter, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			BillRequestBuilder order = new BillRequestBuilder();
			try {
				this.Ej(context, order);
				this.UpdatePurchaseOrder(context, order);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}

		public string GetRequestName()
		{
			string name = "";
			return name;
		}
	
		private void UpdatePurchaseOrder(RequestContext context, BillRequestBuilder order)
		{
			VendorLookupQuery vendorQuery = new VendorLookupQuery();
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				order.lr("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			if (StringHelper2.No(context.DZ("id"))) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"PurchaseOrder"
				});
			}
			v(context, "PurchaseOrderQuery", null);
			try {
				order.ly(context.DZ("id"));
				HY(order);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, order.R());
			}
			Y(context, "PurchaseOrderQuery", order.si());
			// The bound d() is re-read every pass. Stepping index back after f makes the loop look
			// at the same position again. For entries A, "5%", B, position 1 is removed and B is
			// examined next at index 1 rather than being skipped.
			for (int index = 0; index < order.d(); index++) {
				if (order.wf(index).Contains("%")) {
					order.f(index);
					index--;
				}
			}
			string vendorId = context.DZ("vendorid");
			string vendorName = context.DZ("vendorname");
			// The vendor round runs when either value is given. The name wins over the id when
			// both are present.
			if (!(StringHelper2.No(vendorName) && StringHelper2.No(vendorId))) {
				this.EO(context, vendorQuery);
				v(context, "VendorQuery", null);
				try {
					if (!StringHelper2.No(vendorName)) {
						vendorQuery.sq(vendorName);
						order.lX(vendorName);
					} else {
						vendorQuery.sA(vendorId);
						order.lt(vendorId);
					}
					this.Hz(vendorQuery);
				} catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, null, vendorQuery.pL());
				}
				Y(context, "VendorQuery", vendorQuery.pa());
			}
			// s receives "" as its third argument here, while the customer-based handlers pass an
			// address taken from a query.
			order.lV(this.s(context, "vendor", ""));
			// SetShipToAddress is given the mode "update".
			this.SetShipToAddress(context, order, "update");
			base.SetHeaderFields(context, order);
			this.SetLineItems(context, order);
			v(context, "PurchaseOrderMod", null);
			try {
				order.so();
				HY(order);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, order.R());
			}
			Y(context, "PurchaseOrderMod", null);
			SetCustomFields(context, order);
			this.ExportDefault(context, order);
		}

		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	}
}
