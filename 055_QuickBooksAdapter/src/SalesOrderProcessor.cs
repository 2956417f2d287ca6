using System;

namespace QuickBooksAdapter
{
	internal class SalesOrderProcessor : SalesOrderAdapter, IRequestHandler
	{
		public void Submit(RequestContext context)
		{
			SalesOrderRequestBuilder order = new SalesOrderRequestBuilder();

			// Any exception from either step reaches the caller rethrown as a ProcessingException
			// wrapping it.
			try
			{
				base.EP(context, order);
				ProcessOrder(context, order);
			}
			catch (Exception ex)
			{
				throw new ProcessingException(ex);
			}
		}

		public string DefaultLabel()
		{
			string text = "";
			return text;
		}

		private void ProcessOrder(RequestContext context, SalesOrderRequestBuilder order)
		{
			CustomerQueryBuilder customerQuery = new CustomerQueryBuilder();
			base.En(context, customerQuery);
			string text = context.DZ("customername");
			string text2 = context.DZ("customerid");

			// The request needs a non-empty customer name or customer id; when both are given, the
			// name is used and the id is ignored.
			if (StringHelper2.No(text) && StringHelper2.No(text2))
			{
				throw QueryErrorFactory.CreateBadRequest("500", "Customer name or id is missing.", new object[0]);
			}

			v(context, "CustomerQuery", null);

			try
			{
				if (!StringHelper2.No(text))
				{
					customerQuery.Ym(text);
					order.ae(text);
					f(customerQuery);
				}
				else
				{
					customerQuery.Yt(text2);
					order.aS(text2);
					f(customerQuery);
				}
			}
			catch (Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				// Because this runs in finally, v receives customerQuery.wt() whether the lookup
				// succeeded or threw.
				v(context, null, customerQuery.wt());
			}

			Y(context, "CustomerQuery", customerQuery.wp());
			order.aU(base.s(context, "billing", customerQuery.f()));
			order.QI(base.s(context, "shipping", customerQuery.wd()));
			ReadHeaderFields(context, order);
			ReadLineItems(context, order);
			v(context, "SalesOrderAdd", null);

			// A non-empty "writetofile" value sends the request text to fd and returns early, so
			// Nc, dH, custom fields and the response are all skipped.
			if (!StringHelper2.No(context.DZ("writetofile")))
			{
				order.QL("FullRequest=True");
				fd(context, order.NK());
				return;
			}

			try
			{
				order.Nc();
				dH(order);
			}
			catch (Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				v(context, null, order.NK());
			}

			// Reached only when Nc and dH completed without throwing.
			Y(context, "SalesOrderAdd", null);
			ApplyCustomFields(context, order);
			WriteResponse(context, order);
		}

		/// <summary>
		/// Overrides the base value with a fixed zero for this processor.
		/// </summary>
		protected internal override int RetryCount()
		{
			int result = 0;
			return result;
		}
	}
}
