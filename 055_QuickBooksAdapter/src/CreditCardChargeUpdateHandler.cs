/*
 * Updates a credit-card charge. Handle configures the request and UpdateCharge does the rest. It
 * requires an id and queries the charge. It applies the account fields from the inputs, sends a
 * modify request, applies custom fields and writes the output rows. Request XML is logged in a
 * finally around each submission, and every exception is rethrown wrapped in ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class CreditCardChargeUpdateHandler : TransactionXmlBuilder, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			ChargeQueryRequest charge = new ChargeQueryRequest();
			try
			{
				this.ConfigureCharge(context, charge);
				this.UpdateCharge(context, charge);
			}
			catch (System.Exception error)
			{
				throw new ProcessingException(error);
			}
		}
		public string GetQueryName()
		{
			string name = "";
			return name;
		}
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
		private void UpdateCharge(RequestContext context, ChargeQueryRequest charge)
		{
			// Without an id a bad-request error naming CreditCardCharge is thrown before anything
			// is sent.
			string id = context.GetInput("id");
			bool condition = !StringHelper2.IsNullOrEmpty(id);
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "CreditCardCharge";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			// IncludeRetElements is added only for a non-empty input and before the query is
			// built.
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				charge.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			this.LogRequest(context, "CreditCardChargeQuery", (string)null);
			System.Exception failure;
			try
			{
				charge.QueryById(id);
				this.SubmitCharge(charge);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				// The finally logs the request XML even when SubmitCharge throws.
				this.LogRequest(context, (string)null, charge.GetRequestXml());
			}
			this.LogResponse(context, "CreditCardChargeQuery", charge.GetResponseXml());
			// ApplyAccountFields runs after the query succeeded, so the modify starts from the
			// charge loaded by id.
			this.ApplyAccountFields(context, charge);
			this.LogRequest(context, "CreditCardChargeMod", (string)null);
			try
			{
				charge.Modify();
				this.SubmitCharge(charge);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, charge.GetRequestXml());
			}
			this.LogResponse(context, "CreditCardChargeMod", (string)null);
			this.ApplyCustomFields(context, charge);
			// WriteRows runs last, only after custom fields were applied to the successfully
			// modified charge.
			this.WriteRows(context, charge);
		}
	}
}
