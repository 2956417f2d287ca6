/*
 * Updates a vendor credit on one QbTxnWriter in two named rounds, "VendorCreditQuery" with the id
 * and then "VendorCreditMod". FillVendorCredit runs between the rounds, and FillCustomFields and
 * WriteLinkedTxns follow. Each round is bracketed by v with its tag and, in finally, v with null
 * and the builder's result, then Y with the tag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class VendorCreditUpdateRequest : VendorCreditRequestBuilder, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			QbTxnWriter credit = new QbTxnWriter();
			try {
				this.Ei(context, credit);
				UpdateVendorCredit(context, credit);
			} catch (Exception ex) {
				// Every failure, including the missing-id error, is wrapped in
				// ProcessingException.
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
	
		private void UpdateVendorCredit(RequestContext context, QbTxnWriter credit)
		{
			string id = context.DZ("id");
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				credit.bM("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			// A missing id throws before v is called. The id read once above is reused for the
			// query.
			if (StringHelper2.No(id)) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"VendorCredit"
				});
			}
			v(context, "VendorCreditQuery", null);
			try {
				credit.ba(id);
				this.dt(credit);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, credit.d());
			}
			Y(context, "VendorCreditQuery", credit.m());
			// Values are filled after the query round, so they are applied before TG starts the
			// Mod round.
			FillVendorCredit(context, credit);
			v(context, "VendorCreditMod", null);
			try {
				credit.TG();
				this.dt(credit);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, credit.d());
			}
			Y(context, "VendorCreditMod", null);
			FillCustomFields(context, credit);
			WriteLinkedTxns(context, credit);
		}

	}
}
