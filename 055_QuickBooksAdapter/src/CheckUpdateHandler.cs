/*
 * Updates a check. Handle passes the version input to RequireVersion with 6.0 and configures the
 * record. UpdateCheck requires an id, queries the check, writes the input fields onto the loaded
 * record, sends a modify request, and then writes custom fields and lines. Request XML is logged
 * in a finally around both submissions, and any failure is rethrown as ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class CheckUpdateHandler : CheckRequestBuilder, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			RecordAccessor check = new RecordAccessor();
			try
			{
				// The version value goes to RequireVersion with 6.0 before any configuration. An
				// exception it raises is wrapped by the catch below.
				string version = context.GetInput("");
				this.RequireVersion(version, 6.0);
				this.ConfigureCheck(context, check);
				this.UpdateCheck(context, check);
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
		private void UpdateCheck(RequestContext context, RecordAccessor check)
		{
			// A missing or empty id raises a bad-request error naming Check. No query is built.
			string id = context.GetInput("id");
			bool condition = !StringHelper2.IsNullOrEmpty(id);
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "Check";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				check.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			this.LogRequest(context, "CheckQuery", (string)null);
			System.Exception failure;
			try
			{
				check.QueryById(id);
				this.SubmitCheck(check);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, check.GetRequestXml());
			}
			this.LogResponse(context, "CheckQuery", check.GetResponseXml());
			// WriteCheckFields runs only after the query response is logged, so the modify uses
			// the record loaded by id.
			this.WriteCheckFields(context, check);
			this.LogRequest(context, "CheckMod", (string)null);
			try
			{
				check.Modify();
				this.SubmitCheck(check);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, check.GetRequestXml());
			}
			this.LogResponse(context, "CheckMod", (string)null);
			// WriteCustomFields and WriteLines follow only a successful modify, in that order.
			this.WriteCustomFields(context, check);
			this.WriteLines(context, check);
		}
	}
}
