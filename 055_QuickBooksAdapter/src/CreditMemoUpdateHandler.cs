/*
 * Updates a credit memo. Handle configures the request and UpdateCreditMemo runs the round trip.
 * It queries the memo by id and adds header fields and then line items from the inputs. It sends a
 * modify request, adds custom fields and finishes with ProcessTransaction. Request XML is logged
 * in a finally around both submissions, and failures are rethrown wrapped in ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class CreditMemoUpdateHandler : CreditMemoMapper, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			CreditMemoRequest memo = new CreditMemoRequest();
			try
			{
				this.ConfigureCreditMemo(context, memo);
				this.UpdateCreditMemo(context, memo);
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
		private void UpdateCreditMemo(RequestContext context, CreditMemoRequest memo)
		{
			// A missing or empty id produces a bad-request error naming CreditMemo. Nothing is
			// queried.
			string id = context.GetInput("id");
			bool condition = !StringHelper2.IsNullOrEmpty(id);
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "CreditMemo";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			// IncludeRetElements is applied only when the input is non-empty.
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				memo.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			this.LogRequest(context, "CreditMemoQuery", id);
			System.Exception failure;
			try
			{
				memo.QueryById(id);
				this.SubmitCreditMemo(memo);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				// This is in a finally, so the outgoing query XML is logged even if
				// SubmitCreditMemo throws.
				this.LogRequest(context, (string)null, memo.GetRequestXml());
			}
			this.LogResponse(context, "CreditMemoQuery", memo.GetResponseXml());
			// Header fields are added before line items, and both are added after the query, so
			// they apply to the memo loaded by id.
			this.AddHeaderFields(context, memo);
			this.AddLineItems(context, memo);
			this.LogRequest(context, "CreditMemoMod", (string)null);
			try
			{
				memo.Modify();
				this.SubmitCreditMemo(memo);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, memo.GetRequestXml());
			}
			this.LogResponse(context, "CreditMemoQuery", (string)null);
			// Custom fields and ProcessTransaction run only after the modify submission succeeded.
			this.AddCustomFields(context, memo);
			this.ProcessTransaction(context, memo);
		}
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	}
}
