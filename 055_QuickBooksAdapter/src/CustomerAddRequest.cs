/*
 * Handles a customer-add request. It fills a CustomerQueryBuilder from the request context and
 * rejects a request with no "name". It then follows one of two paths, depending on the
 * "writetofile" input. Any exception from setup or building is rethrown wrapped in
 * ProcessingException.
 */
namespace QuickBooksAdapter
{
	using System;

	internal class CustomerAddRequest : CustomerRequestBuilder, IRequestHandler
	{
		public void Process(RequestContext bfs)
		{
			CustomerQueryBuilder bt = new CustomerQueryBuilder();
			bt.s((string)null);
			try
			{
				this.En(bfs, bt); AddCustomer(bfs, bt);
			}
			catch (Exception e)
			{
				throw new ProcessingException(e);
			}
		}

		public string RequestName()
		{
			string reqXml = "";
			return reqXml;
		}

		private void AddCustomer(RequestContext bfs, CustomerQueryBuilder bt)
		{
			if (StringHelper2.No(bfs.DZ("name")))
			{
				throw QueryErrorFactory.CreateBadRequest("500", "Customer name is missing.");
			}
			WriteCustomerFields(bfs, bt);
			WriteShipToAddresses(bfs, bt);
			WriteContacts(bfs, bt);
			WriteAdditionalNotes(bfs, bt);
			bt.q(s(bfs, "billing", ""));
			bt.Yj(s(bfs, "shipping", ""));
			v(bfs, "CustomerAdd", (string)null);
			if (StringHelper2.No(bfs.DZ("writetofile")))
			{
				try
				{
					try
					{
						bt.lQ();
						f(bt);
					}
					catch (Exception e)
					{
						throw new ProcessingException(e);
					}
				}
				finally
				{
					// Placed in finally, so v receives bt.wt() even when lQ or f throws.
					v(bfs, (string)null, bt.wt());
				}
				Y(bfs, "CustomerAdd", (string)null);

				WriteCustomFields(bfs, bt);
				ReadCustomers(bfs, bt);
			}
			else
			{
				// When writetofile is given, the builder is only marked "FullRequest=True" and its
				// wt() text is passed to fd; no custom fields or reads follow.
				bt.Ys("FullRequest=True");
				fd(bfs, bt.wt());
			}
		}

		protected internal override int SupportsItemUpdates()
		{
			int packscope = 0;
			return packscope;
		}
	}

}
