/*
 * Updates one account in two round trips. Handle passes the version input to RequireVersion with
 * 6.0 and configures the record. UpdateAccount then queries the account by id, maps the request
 * inputs onto the loaded record, sends a modify request and writes all account fields out. Each
 * submission is bracketed by request and response logging, and every failure, including a missing
 * id, is rethrown wrapped in ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class AccountUpdateHandler : AccountRequestBuilder, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			AccountRecord account = new AccountRecord();
			try
			{
				// The value read here goes to RequireVersion with 6.0, and any exception it raises
				// is caught below and wrapped like any other error.
				string version = context.GetInput("");
				this.RequireVersion(version, 6.0);
				this.ConfigureAccount(context, account);
				this.UpdateAccount(context, account);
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
		private void UpdateAccount(RequestContext context, AccountRecord account)
		{
			// IncludeRetElements is set only when the input is non-empty, and before QueryById, so
			// it is already on the record when the query runs.
			bool condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				account.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			// A missing or empty id stops the update with a bad-request error naming Account
			// before anything is sent.
			condition = !StringHelper2.IsNullOrEmpty(context.GetInput("id"));
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "Account";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			this.LogRequest(context, "AccountQuery", (string)null);
			System.Exception failure;
			try
			{
				account.QueryById(context.GetInput("id"));
				this.SubmitAccount(account);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				// This is in a finally so the generated request XML is logged even when the query
				// submission throws.
				this.LogRequest(context, (string)null, account.GetRequestXml());
			}
			this.LogResponse(context, "AccountQuery", account.GetResponseXml());
			// FillAccount runs only after the query succeeded, so Modify is issued on the record
			// that was loaded by id with the inputs mapped onto it.
			this.FillAccount(context, account);
			this.LogRequest(context, "AccountMod", (string)null);
			try
			{
				account.Modify();
				this.SubmitAccount(account);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, account.GetRequestXml());
			}
			this.LogResponse(context, "AccountMod", (string)null);
			this.WriteAllAccountFields(context, account);
		}
	}
}
