/*
 * Updates a customer. Handle configures the builder and UpdateCustomer queries the customer by id.
 * It writes the customer fields, ship-to addresses, contacts and additional notes, then rebuilds
 * the billing and shipping addresses. It sends a modify request, writes custom fields and reads
 * the customers for output. Both submissions log their request XML in a finally, and every error
 * is rethrown wrapped in ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class CustomerUpdateHandler : CustomerRequestBuilder, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			CustomerQueryBuilder customer = new CustomerQueryBuilder();
			try
			{
				this.ConfigureCustomer(context, customer);
				this.UpdateCustomer(context, customer);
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
		private void UpdateCustomer(RequestContext context, CustomerQueryBuilder customer)
		{
			// The id is required. An empty one raises a bad-request error naming Customer before
			// any logging.
			string id = context.GetInput("id");
			bool condition = !StringHelper2.IsNullOrEmpty(id);
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "Customer";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			// IncludeRetElements is set only for a non-empty input, before the query.
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				customer.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			this.LogRequest(context, "CustomerQuery", (string)null);
			System.Exception failure;
			try
			{
				customer.QueryById(id);
				this.SubmitCustomer(customer);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, customer.GetRequestXml());
			}
			this.LogResponse(context, "CustomerQuery", customer.GetResponseXml());
			// These writers all run after the query succeeded, on the customer loaded by id, and
			// before Modify.
			this.WriteCustomerFields(context, customer);
			this.WriteShipToAddresses(context, customer);
			this.WriteContacts(context, customer);
			this.WriteAdditionalNotes(context, customer);
			// Each address is passed to BuildAddress together with the customer's current address,
			// and the result is set back: billing first, then shipping.
			customer.SetBillAddress(this.BuildAddress(context, "billing", customer.GetBillAddress()));
			customer.SetShipAddress(this.BuildAddress(context, "shipping", customer.GetShipAddress()));
			this.LogRequest(context, "CustomerMod", (string)null);
			try
			{
				customer.Modify();
				this.SubmitCustomer(customer);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				// The request XML is logged whether or not the modify submission threw.
				this.LogRequest(context, (string)null, customer.GetRequestXml());
			}
			this.LogResponse(context, "CustomerMod", (string)null);
			this.WriteCustomFields(context, customer);
			// ReadCustomers produces the output and runs only after the modify and custom fields
			// succeeded.
			this.ReadCustomers(context, customer);
		}
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	}
}
