/*
 * Updates a sales receipt on one SalesReceiptRequestBuilder in named rounds: "SalesReceiptQuery"
 * with the id, an optional "CustomerQuery", then "SalesReceiptMod" after address, request and line
 * values are applied. Each round is bracketed by v with its tag and, in finally, v with null and a
 * builder result, then Y with the tag. Execute tests the id after EM and before calling the
 * update.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class SalesReceiptUpdateRequest : SalesReceiptHandler, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			SalesReceiptRequestBuilder receipt = new SalesReceiptRequestBuilder();
			try {
				this.EM(context, receipt);
				// The id is tested here after EM has run, so EM's effects happen even when the
				// request is rejected.
				if (!StringHelper2.No(context.DZ("id"))) {
					UpdateSalesReceipt(context, receipt);
				} else {
					throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
						"SalesReceipt"
					});
				}
			} catch (Exception ex) {
				// The bad-request error thrown in the else branch is also wrapped by this handler.
				throw new ProcessingException(ex);
			}
		}

		public string GetRequestName()
		{
			string name = "";
			return name;
		}
	
		private void UpdateSalesReceipt(RequestContext context, SalesReceiptRequestBuilder receipt)
		{
			CustomerQueryBuilder customerQuery = new CustomerQueryBuilder();
			string billingAddress;
			string shippingAddress;
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				receipt.by("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			if (StringHelper2.No(context.DZ("id"))) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"SalesReceipt"
				});
			}
			v(context, "SalesReceiptQuery", null);
			try {
				receipt.be(context.DZ("id"));
				this.dd(receipt);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, receipt.KS());
			}
			Y(context, "SalesReceiptQuery", receipt.Kp());
			string customerName = context.DZ("customername");
			string customerId = context.DZ("customerid");
			// The customer round runs when either value is given. The name wins over the id, and
			// the id is passed on only when it passes the same check.
			if (!(StringHelper2.No(customerName) && StringHelper2.No(customerId))) {
				En(context, customerQuery);
				v(context, "CustomerQuery", null);
				try {
					if (!StringHelper2.No(customerName)) {
						customerQuery.Ym(customerName);
						receipt.n(customerName);
					} else {
						if (!StringHelper2.No(customerId)) {
							customerQuery.Yt(customerId);
							receipt.J(customerId);
						}
					}
					this.f(customerQuery);
				} catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, null, customerQuery.wt());
				}
				Y(context, "CustomerQuery", customerQuery.wp());
				// With a customer, the addresses come from customerQuery. Otherwise they come from
				// the receipt's own K and Kt values.
				billingAddress = customerQuery.f();
				shippingAddress = customerQuery.wd();
			} else {
				billingAddress = receipt.K();
				shippingAddress = receipt.Kt();
			}
			receipt.f(s(context, "billing", billingAddress));
			receipt.bJ(s(context, "shipping", shippingAddress));
			this.ApplyRequestFields(context, receipt);
			this.ProcessLineItems(context, receipt);
			v(context, "SalesReceiptMod", null);
			try {
				receipt.KG();
				this.dd(receipt);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, receipt.KS());
			}
			Y(context, "SalesReceiptMod", null);
			this.ApplyCustomFields(context, receipt);
			// ProcessAllFields runs after custom fields are applied and after the Mod round has
			// completed.
			this.ProcessAllFields(context, receipt);
		}

		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	}
}
