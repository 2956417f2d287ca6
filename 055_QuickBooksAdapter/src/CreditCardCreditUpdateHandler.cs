/*
 * Updates a credit-card credit. Handle configures the filter object and UpdateCreditCardCredit
 * performs a query-then-modify round trip. It loads the record by id and maps the inputs with
 * WriteCheckFields. After modifying it applies custom fields and ends with
 * ApplyRequestWithoutFilter. Each submission is logged before and, through a finally, after. Any
 * exception is rethrown wrapped in ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class CreditCardCreditUpdateHandler : CheckRequestMapper, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			CreditCardCreditFilter credit = new CreditCardCreditFilter();
			try
			{
				this.ConfigureCreditCardCredit(context, credit);
				this.UpdateCreditCardCredit(context, credit);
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
		private void UpdateCreditCardCredit(RequestContext context, CreditCardCreditFilter credit)
		{
			// An empty id leads to a bad-request error naming CreditCardCredit. Handle's catch
			// then wraps it in ProcessingException.
			string id = context.GetInput("id");
			bool condition = !StringHelper2.IsNullOrEmpty(id);
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "CreditCardCredit";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			// IncludeRetElements is set only when supplied, before QueryById.
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				credit.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			this.LogRequest(context, "CreditCardCreditQuery", (string)null);
			System.Exception failure;
			try
			{
				credit.QueryById(id);
				this.SubmitCreditCardCredit(credit);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				// The request XML is logged in the finally, so it is recorded on success and on
				// failure alike.
				this.LogRequest(context, (string)null, credit.GetRequestXml());
			}
			this.LogResponse(context, "CreditCardCreditQuery", credit.GetResponseXml());
			// WriteCheckFields from the base mapper fills the loaded credit record from the inputs
			// before the modify is built.
			this.WriteCheckFields(context, credit);
			this.LogRequest(context, "CreditCardCreditMod", (string)null);
			try
			{
				credit.Modify();
				this.SubmitCreditCardCredit(credit);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, credit.GetRequestXml());
			}
			this.LogResponse(context, "CreditCardCreditMod", (string)null);
			this.ApplyCustomFields(context, credit);
			// ApplyRequestWithoutFilter is reached only when both the query and the modify
			// submissions succeeded.
			this.ApplyRequestWithoutFilter(context, credit);
		}
	}
}
