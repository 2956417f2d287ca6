/*
 * Updates a bill. There is no version check: Handle configures the options object and UpdateBill
 * queries the bill by id, fills the request from the inputs, sends the modify request, fills
 * custom fields and writes the response. Each of the two submissions logs its request XML in a
 * finally and its response afterwards, and all errors are rethrown wrapped in ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class BillUpdateHandler : BillRequestWriter, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			BillQueryOptions bill = new BillQueryOptions();
			try
			{
				this.ConfigureBill(context, bill);
				this.UpdateBill(context, bill);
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
		private void UpdateBill(RequestContext context, BillQueryOptions bill)
		{
			// The id must be non-empty. Otherwise a bad-request error naming Bill is thrown, and
			// Handle wraps it again.
			string id = context.GetInput("id");
			bool condition = !StringHelper2.IsNullOrEmpty(id);
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "Bill";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				bill.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			this.LogRequest(context, "BillQuery", (string)null);
			System.Exception failure;
			try
			{
				// QueryById reads the id input again instead of using the local variable. Both
				// hold the same value.
				bill.QueryById(context.GetInput("id"));
				this.SubmitBill(bill);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				// This runs even on a failed submission, so the outgoing XML is always logged.
				this.LogRequest(context, (string)null, bill.GetRequestXml());
			}
			this.LogResponse(context, "BillQuery", bill.GetResponseXml());
			this.FillBillRequest(context, bill);
			this.LogRequest(context, "BillMod", (string)null);
			try
			{
				bill.Modify();
				this.SubmitBill(bill);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, bill.GetRequestXml());
			}
			this.LogResponse(context, "BillMod", (string)null);
			// Custom fields and the response are written only after the modify round trip
			// succeeded.
			this.FillCustomFields(context, bill);
			this.WriteResponse(context, bill);
		}
	}
}
