/*
 * Updates a price level on one PriceLevelBuilder in two named rounds, "PriceLevelQuery" with the
 * id and then "PriceLevelMod". Fields and item lines are loaded between the rounds, and
 * AppendLineItems follows them. Each round is bracketed by v with its tag and, in finally, v with
 * null and the builder's result, then Y with the tag. Execute calls fl and Vn before the update
 * begins.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class PriceLevelUpdateRequest : PriceLevelBase, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			PriceLevelBuilder priceLevel = new PriceLevelBuilder();
			try {
				string id = context.DZ("");
				fl(id, 4.0);
				Vn(context, priceLevel);
				this.UpdatePriceLevel(context, priceLevel);
			} catch (Exception ex) {
				// Any failure here, including one from fl or Vn before the id is checked, is
				// wrapped in ProcessingException.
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
	
		private void UpdatePriceLevel(RequestContext context, PriceLevelBuilder priceLevel)
		{
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				priceLevel.Y("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			// A missing id throws before either round, so v is never called.
			if (StringHelper2.No(context.DZ("id"))) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"PriceLevel"
				});
			}
			v(context, "PriceLevelQuery", null);
			try {
				priceLevel.R(context.DZ("id"));
				db(priceLevel);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, priceLevel.v());
			}
			Y(context, "PriceLevelQuery", priceLevel.t());
			// Fields are loaded before item lines, and both are loaded after the query round so
			// they land in the builder before q starts the Mod round.
			LoadFields(context, priceLevel);
			LoadItemLines(context, priceLevel);
			v(context, "PriceLevelMod", null);
			try {
				priceLevel.q();
				db(priceLevel);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, priceLevel.v());
			}
			Y(context, "PriceLevelMod", null);
			AppendLineItems(context, priceLevel, "");
		}

	}
}
