/*
 * Updates a sales order on one SalesOrderRequestBuilder in named rounds: "SalesOrderQuery" with
 * the id, an optional "CustomerQuery", then "SalesOrderMod" after address, header and line values
 * are read in. Each round is bracketed by v with its tag and, in finally, v with null and a
 * builder result, then Y with the tag. ApplyCustomFields and WriteResponse run last.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class SalesOrderUpdateRequest : SalesOrderAdapter, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			SalesOrderRequestBuilder order = new SalesOrderRequestBuilder();
			try {
				EP(context, order);
				UpdateSalesOrder(context, order);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}

		public string GetRequestName()
		{
			string name = "";
			return name;
		}
	
		private void UpdateSalesOrder(RequestContext context, SalesOrderRequestBuilder order)
		{
			CustomerQueryBuilder customerQuery = new CustomerQueryBuilder();
			string billingAddress;
			string shippingAddress;
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				// Appends the two line-return names to the caller's list. "X" becomes
				// "IncludeRetElements=X,SalesOrderLineRet,SalesOrderLineGroupRet".
				order.QL("IncludeRetElements=" + context.DZ("includeretelements") + ",SalesOrderLineRet,SalesOrderLineGroupRet");
			}
			if (StringHelper2.No(context.DZ("id"))) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"SalesOrder"
				});
			}
			v(context, "SalesOrderQuery", null);
			try {
				order.Qe(context.DZ("id"));
				this.dH(order);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, order.NK());
			}
			Y(context, "SalesOrderQuery", order.NQ());
			string customerName = context.DZ("customername");
			string customerId = context.DZ("customerid");
			// The customer round runs when either value is given. The name wins over the id when
			// both are present.
			if (!(StringHelper2.No(customerName) && StringHelper2.No(customerId))) {
				En(context, customerQuery);
				v(context, "CustomerQuery", null);
				try {
					if (!StringHelper2.No(customerName)) {
						customerQuery.Ym(customerName);
						order.ae(customerName);
					} else {
						customerQuery.Yt(customerId);
						order.aS(customerId);
					}
					f(customerQuery);
				} catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, null, customerQuery.wt());
				}
				Y(context, "CustomerQuery", customerQuery.wp());
				// With a customer, the addresses come from customerQuery. Otherwise the else
				// branch takes them from the order itself.
				billingAddress = customerQuery.f();
				shippingAddress = customerQuery.wd();
			} else {
				billingAddress = order.h();
				shippingAddress = order.Ny();
			}
			// Both addresses pass through s before header and line fields are read, so the later
			// steps see them already set.
			order.aU(this.s(context, "billing", billingAddress));
			order.QI(this.s(context, "shipping", shippingAddress));
			ReadHeaderFields(context, order);
			ReadLineItems(context, order);
			v(context, "SalesOrderMod", null);
			try {
				order.hi();
				this.dH(order);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, order.NK());
			}
			Y(context, "SalesOrderMod", null);
			base.ApplyCustomFields(context, order);
			WriteResponse(context, order);
		}

		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	}
}
