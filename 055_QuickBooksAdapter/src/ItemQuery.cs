/*
 * Looks up one item by id or, when no id is given, by name. ProcessRequest prepares a
 * ResponseBuilder with WarningCodes=500 and Eq. QueryById runs Hq between two v calls and passes
 * the builder to WriteItemResponse when that succeeds.
 */
using System;

namespace QuickBooksAdapter
{
	internal class ItemQuery : QbItemMapper, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			ResponseBuilder request = new ResponseBuilder();
			request.Ys("WarningCodes=500");
			this.Eq(context, request);
			this.QueryById(context, request);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, ResponseBuilder request)
		{
			string id = context.DZ("id");
			string name = context.DZ("name");
			if (StringHelper2.No(id) && StringHelper2.No(name))
			{
				throw QueryErrorFactory.CreateBadRequest("500", "Either id or name must be provided.", new object[0]);
			}
			this.v(context, "ItemQuery", null);
			try
			{
				// An id, when present, always takes precedence; the name goes to Ym only when no
				// id is present.
				if (!StringHelper2.No(id))
					request.Yt(context.DZ("id"));
				else
					request.Ym(context.DZ("name"));
				this.Hq(request);
			}
			catch (System.Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				this.v(context, null, request.dq());
			}
			this.Y(context, "ItemQuery", null);
			this.WriteItemResponse(context, request);
		}
	}
}
