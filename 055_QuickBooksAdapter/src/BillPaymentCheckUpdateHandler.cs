/*
 * Updates a check bill payment. Handle sets payment type 1, passes the version input to
 * RequireVersion with 6.0 and configures the payment before calling UpdatePayment. UpdatePayment
 * queries the payment by id, maps the inputs with the "check" argument, sends a modify request,
 * applies custom fields and exports the result with a success message. Each exception, including
 * the bad-request error for a missing id, ends up wrapped in ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Web;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class BillPaymentCheckUpdateHandler : BillPaymentBase, IRequestHandler
	{
		public string GetQueryName()
		{
			string name = "";
			return name;
		}
		public void Handle(RequestContext context)
		{
			BillPaymentData payment = new BillPaymentData();
			try
			{
				string version = context.GetInput("");
				this.RequireVersion(version, 6.0);
				payment.SetPaymentType(1);
				this.ConfigureBillPayment(context, payment);
				this.UpdatePayment(context, payment);
			}
			catch (System.Exception error)
			{
				throw new ProcessingException(error);
			}
		}
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
		private void UpdatePayment(RequestContext context, BillPaymentData payment)
		{
			string version = context.GetInput("");
			this.RequireVersion(version, 6.0);
			payment.SetPaymentType(0);
			this.ConfigureBillPayment(context, payment);
			// The id is required. Without it a bad-request error naming BillPayment is thrown and
			// no query is sent.
			string id = context.GetInput("id");
			bool condition = !StringHelper2.IsNullOrEmpty(id);
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "BillPayment";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			this.LogRequest(context, "BillPaymentCheckQuery", (string)null);
			// IncludeRetElements is applied only when given, and before QueryById, so it is set on
			// the payment when the query is built.
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				payment.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			System.Exception failure;
			try
			{
				payment.QueryById(id);
				this.SubmitBillPayment(payment);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				// The request XML is logged in a finally so it is recorded even when the
				// submission fails.
				this.LogRequest(context, (string)null, payment.GetRequestXml());
			}
			this.LogResponse(context, "BillPaymentCheckQuery", payment.GetResponseXml());
			// The literal "check" is passed to MapPaymentFields; the credit-card update handler
			// calls the same method with "credit".
			this.MapPaymentFields(context, payment, "check");
			this.LogRequest(context, "BillPaymentCheckMod", (string)null);
			try
			{
				payment.Modify();
				this.SubmitBillPayment(payment);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, payment.GetRequestXml());
			}
			// The modify response is logged with null instead of response XML. ApplyCustomFields
			// and ExportPayment run only after both submissions succeeded.
			this.LogResponse(context, "BillPaymentCheckMod", (string)null);
			this.ApplyCustomFields(context, payment);
			this.ExportPayment(context, payment, "Update BillPayment Success.");
		}
	}
}
