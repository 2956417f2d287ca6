/*
 * Updates an item on one ResponseBuilder in two named rounds, "ItemQuery" with the id and then
 * "ItemMod". An optional new name and BuildItemRequest are applied in between, and AddCustomFields
 * and WriteItemResponse follow. Each round is bracketed by v with its tag and, in finally, v with
 * null and the builder's result, then Y with the tag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class ItemUpdateRequest : QbItemMapper, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			ResponseBuilder item = new ResponseBuilder();
			try {
				this.Eq(context, item);
				UpdateItem(context, item);
			} catch (Exception ex) {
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
	
		private void UpdateItem(RequestContext context, ResponseBuilder item)
		{
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				// Appends fixed names to the caller's list. An input of "X" becomes
				// "IncludeRetElements=X,IncomeAccountRef,ExpenseAccount,SalesOrPurchase,SalesAndPurchase".
				item.Ys("IncludeRetElements=" + context.DZ("includeretelements") + ",IncomeAccountRef,ExpenseAccount,SalesOrPurchase,SalesAndPurchase");
			}
			if (StringHelper2.No(context.DZ("id"))) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"Item"
				});
			}
			v(context, "ItemQuery", null);
			try {
				item.Yt(context.DZ("id"));
				this.Hq(item);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, item.dq());
			}
			Y(context, "ItemQuery", item.ds());
			// Only null is tested here, not StringHelper2.No, so an empty newname is still passed
			// to x.
			if (context.DZ("newname") != null) {
				item.x(context.DZ("newname"));
			}
			BuildItemRequest(context, item);
			v(context, "ItemMod", null);
			try {
				item.dB();
				this.Hq(item);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, item.dq());
			}
			Y(context, "ItemMod", null);
			AddCustomFields(context, item);
			WriteItemResponse(context, item);
		}

	}

}
