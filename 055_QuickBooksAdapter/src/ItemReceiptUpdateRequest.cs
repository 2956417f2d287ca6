/*
 * Updates an item receipt on one RequestMessage in two named rounds, "ItemReceiptQuery" with the
 * id and then "ItemReceiptMod". ApplyHeaderFields runs between the two rounds, and
 * ApplyCustomFields and ReadResponse run after them. Each round is bracketed by v with its tag
 * and, in finally, v with null and the builder's result, then followed by Y with the tag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class ItemReceiptUpdateRequest : ItemReceiptXmlBuilder, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			RequestMessage receipt = new RequestMessage();
			try {
				Vg(context, receipt);
				UpdateItemReceipt(context, receipt);
			} catch (Exception ex) {
				// Every failure reaches the caller wrapped in ProcessingException, including the
				// bad-request error for a missing id.
				throw new ProcessingException(ex);
			}
		}

		public string GetRequestName()
		{
			string name = "";
			return name;
		}
	
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	
		private void UpdateItemReceipt(RequestContext context, RequestMessage receipt)
		{
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				receipt.eA("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			// A missing id is rejected before either round, so v is never called.
			if (StringHelper2.No(context.DZ("id"))) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"ItemReceipt"
				});
			}
			v(context, "ItemReceiptQuery", null);
			try {
				receipt.eq(context.DZ("id"));
				dW(receipt);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, receipt.ss());
			}
			Y(context, "ItemReceiptQuery", receipt.sX());
			this.ApplyHeaderFields(context, receipt);
			v(context, "ItemReceiptMod", null);
			try {
				receipt.sY();
				dW(receipt);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, receipt.ss());
			}
			Y(context, "ItemReceiptMod", null);
			ApplyCustomFields(context, receipt);
			ReadResponse(context, receipt);
		}

	}
}
