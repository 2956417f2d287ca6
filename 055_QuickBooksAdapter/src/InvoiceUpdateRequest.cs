/*
 * Updates an invoice on one QbxmlMessage in named rounds: "InvoiceQuery" with the id, then an
 * optional "CustomerQuery", then "InvoiceMod" once header, line and address values are mapped.
 * Each round calls v with its tag, runs the builder inside try, and calls v with null and the
 * builder's result in finally. Y is then called with the same tag. Errors are wrapped in
 * ProcessingException, except those Execute swallows by message text.
 */
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class InvoiceUpdateRequest : InvoiceQbxmlMapper, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			QbxmlMessage invoice = new QbxmlMessage();
			try {
				this.EC(context, invoice);
				UpdateInvoice(context, invoice);
			} catch (Exception ex) {
				// An error whose message carries this text ends Execute without an exception, so
				// the caller sees success even though later steps may not have run.
				if (!ex.Message.Contains("The field \"IsTaxIncluded\" is not supported by this implementation.")) {
					throw new ProcessingException(ex);
				}
			}

		}
	
		public string GetRequestName()
		{
			string name = "";
			return name;
		}
	
		private void UpdateInvoice(RequestContext context, QbxmlMessage invoice)
		{
			CustomerQueryBuilder customerQuery = new CustomerQueryBuilder();
			string id = context.DZ("id");
			string billingAddress;
			string shippingAddress;
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				invoice.fW("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			// The id is checked after the includeretelements option is set but before any round,
			// so a missing id throws without any call to v.
			if (StringHelper2.No(id)) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"Invoice"
				});
			}
			v(context, "InvoiceQuery", null);
			try {
				invoice.fP(id);
				Hf(invoice);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, invoice.mc());
			}
			Y(context, "InvoiceQuery", invoice.mj());
			string customerName = context.DZ("customername");
			string customerId = context.DZ("customerid");
			// The customer round runs when either value is given. The name wins over the id when
			// both are present. Without a customer, the addresses come from the invoice's own
			// values instead of customerQuery.
			if (!(StringHelper2.No(customerName) && StringHelper2.No(customerId))) {
				En(context, customerQuery);
				v(context, "CustomerQuery", null);
				try {
					if (!StringHelper2.No(customerName)) {
						customerQuery.Ym(customerName);
						invoice.A(customerName);
					} else {
						customerQuery.Yt(customerId);
						invoice.E(customerId);
					}
					this.f(customerQuery);
				} catch (Exception ex) {
					throw new ProcessingException(ex);
				}
				finally {
					v(context, null, customerQuery.wt());
				}
				Y(context, "CustomerQuery", customerQuery.wp());
				billingAddress = customerQuery.f();
				shippingAddress = customerQuery.wd();
			} else {
				billingAddress = invoice.g();
				shippingAddress = invoice.mq();
			}
			if (!StringHelper2.No(context.DZ("template"))) {
				invoice.fq(context.DZ("template"));
			}
			// Culture starts as CultureInfo.CurrentCulture and is replaced only when an rcculture
			// value is given. It is used only by ExportResponse.
			CultureInfo culture = CultureInfo.CurrentCulture;
			if (!StringHelper2.No(context.DZ("rcculture"))) {
				culture = BaseRequestBuilder.W(context.DZ("rcculture"));
			}
			invoice.f(s(context, "billing", billingAddress));
			invoice.fT(s(context, "shipping", shippingAddress));
			this.MapHeaderFields(context, invoice);
			this.MapLineItems(context, invoice);
			v(context, "InvoiceMod", null);
			try {
				invoice.Un();
				Hf(invoice);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, invoice.mc());
			}
			Y(context, "InvoiceMod", null);
			// Custom fields are mapped only after the InvoiceMod round has completed.
			this.MapCustomFields(context, invoice);
			ExportResponse(context, invoice, culture);
		}
	
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	}
}
