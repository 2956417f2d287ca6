/*
 * Updates a statement charge on one ChargeRequestBuilder in two named rounds, "ChargeQuery" with
 * the id and then "ChargeMod". MapRequestFields runs between the rounds, and AddCustomFields and
 * WriteResponse follow. Each round is bracketed by v with its tag and, in finally, v with null and
 * the builder's result, then Y with the tag.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;
using Microsoft.Win32;

namespace QuickBooksAdapter
{
	internal class StatementChargeUpdateRequest : StatementChargeMapper, IRequestHandler
	{
		public void Execute(RequestContext context)
		{
			ChargeRequestBuilder charge = new ChargeRequestBuilder();
			try {
				Ek(context, charge);
				UpdateCharge(context, charge);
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
	
		private void UpdateCharge(RequestContext context, ChargeRequestBuilder charge)
		{
			string id = context.DZ("id");
			if (!StringHelper2.No(context.DZ("includeretelements"))) {
				charge.OB("IncludeRetElements=" + context.DZ("includeretelements"));
			}
			// The id is read once and reused for both the check and the query. A missing id throws
			// before v is ever called.
			if (StringHelper2.No(id)) {
				throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] {
					"StatementCharge"
				});
			}
			v(context, "ChargeQuery", null);
			try {
				charge.Op(id);
				ds(charge);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, charge.qi());
			}
			Y(context, "ChargeQuery", charge.qq());
			// Request fields are mapped after the query round, so they are applied to the builder
			// before qR starts the Mod round.
			MapRequestFields(context, charge);
			v(context, "ChargeMod", null);
			try {
				charge.qR();
				ds(charge);
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
			finally {
				v(context, null, charge.qi());
			}
			Y(context, "ChargeMod", null);
			AddCustomFields(context, charge);
			WriteResponse(context, charge);
		}

		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	}
}
