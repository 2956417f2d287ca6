/*
 * Looks up one customer by id or, failing that, by name. ProcessRequest prepares a
 * CustomerQueryBuilder with WarningCodes=500 and En. QueryById picks the key, runs f between two v
 * calls, and passes the request to ReadCustomers only on success.
 */
using System;

namespace QuickBooksAdapter
{
	internal class CustomerQuery : CustomerRequestBuilder, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			CustomerQueryBuilder request = new CustomerQueryBuilder();
			request.Ys("WarningCodes=500");
			this.En(context, request);
			this.QueryById(context, request);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, CustomerQueryBuilder request)
		{
			string id = context.DZ("id");
			string name = context.DZ("name");
			if (StringHelper2.No(id) && StringHelper2.No(name))
			{
				// Raised only when neither id nor name is present; the argument array is empty
				// because this message has no placeholder.
				throw QueryErrorFactory.CreateBadRequest("500", "Either id or name must be provided.", new object[0]);
			}
			this.v(context, "CustomerQuery", null);
			try
			{
				// When both values are given, only the id is used through Yt; Ym receives the name
				// only when StringHelper2.No reports the id absent.
				if (!StringHelper2.No(id))
					request.Yt(context.DZ("id"));
				else
					request.Ym(context.DZ("name"));
				this.f(request);
			}
			catch (System.Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				this.v(context, null, request.wt());
			}
			this.Y(context, "CustomerQuery", null);
			this.ReadCustomers(context, request);
		}
	}
}
