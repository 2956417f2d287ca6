/*
 * Updates a received payment on one ReceivePaymentRequestBuilder in two named rounds,
 * "ReceivePaymentQuery" with the id and then "ReceivePaymentMod". ApplyRequestFields runs between
 * the rounds, and ApplyCustomFields and ReadPayments follow. Each round is bracketed by v with its
 * tag and, in finally, v with null and the builder's result, then Y with the tag. Execute first
 * calls fl and EW.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class ReceivePaymentUpdateRequest : ReceivePaymentResponseBase, IRequestHandler
	{
		public string GetRequestName()
		{
			string name = "";
			return name;
		}
	
		public void Execute(RequestContext context)
		{
			ReceivePaymentRequestBuilder payment = new ReceivePaymentRequestBuilder();
			try {
				string id = context.DZ("");
				fl(id, 6.0);
				EW(context, payment);
				this.UpdateReceivePayment(context, payment);
			} catch (Exception ex) {
				// Failures from fl, EW or the update are all wrapped in ProcessingException.
				throw new ProcessingException(ex);
			}
		}
	
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	
		private void UpdateReceivePayment(RequestContext context, ReceivePaymentRequestBuilder payment)
		{
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				payment.ye("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			if (StringHelper2.No(context.DZ("id"))) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"ReceivePayment"
				});
			}
			// Unlike every other opening v call in these handlers, this one passes
			// BaseRequestBuilder.gii rather than null.
			v(context, "ReceivePaymentQuery", BaseRequestBuilder.gii);
			try {
				payment.yT(context.DZ("id"));
				dg(payment);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, payment.JY());
			}
			Y(context, "ReceivePaymentQuery", payment.JB());
			this.ApplyRequestFields(context, payment);
			v(context, "ReceivePaymentMod", null);
			try {
				payment.Jr();
				dg(payment);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, payment.JY());
			}
			Y(context, "ReceivePaymentMod", null);
			ApplyCustomFields(context, payment);
			this.ReadPayments(context, payment, "");
		}

	}
}
