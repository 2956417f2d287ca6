/*
 * Updates a deposit. Handle creates the request, passes the version input to RequireVersion with
 * 7.0 and configures it. UpdateDeposit then queries the deposit by id, adds the cash-back
 * information, sends a modify request, adds custom fields and adds the response items. The request
 * XML of both submissions is logged in a finally, and all exceptions end up inside
 * ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class DepositUpdateHandler : DepositRequestBase, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			try
			{
				DepositRequest deposit = new DepositRequest();
				string version;
				// This handler checks against 7.0 rather than the 6.0 used by the other versioned
				// update handlers.
				version = context.GetInput("");
				this.RequireVersion(version, 7.0);
				this.ConfigureDeposit(context, deposit);
				this.UpdateDeposit(context, deposit);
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
		private void UpdateDeposit(RequestContext context, DepositRequest deposit)
		{
			// Without an id a bad-request error naming Deposit is thrown. Handle wraps it.
			string id = context.GetInput("id");
			bool condition = !StringHelper2.IsNullOrEmpty(id);
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "Deposit";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				deposit.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			this.LogRequest(context, "DepositQuery", (string)null);
			System.Exception failure;
			try
			{
				deposit.QueryById(id);
				this.SubmitDeposit(deposit);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				// The finally logs the generated XML even for a failed query.
				this.LogRequest(context, (string)null, deposit.GetRequestXml());
			}
			this.LogResponse(context, "DepositQuery", deposit.GetResponseXml());
			// AddCashBackInfo runs on the deposit loaded by the query and before Modify.
			this.AddCashBackInfo(context, deposit);
			this.LogRequest(context, "DepositMod", (string)null);
			try
			{
				deposit.Modify();
				this.SubmitDeposit(deposit);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, deposit.GetRequestXml());
			}
			this.LogResponse(context, "DepositMod", (string)null);
			// Custom fields and response items are added only after the modify succeeded.
			this.AddCustomFields(context, deposit);
			this.AddResponseItems(context, deposit);
		}
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	}
}
