/*
 * Runs a query either directly or through a paged iterator kept in the request's state store. oz
 * asks the registry from FeatureSwitches.M() for a handler and runs it directly unless its
 * CanHandle accepts the context. RunPaged creates and stores the iterator on first use, wrapping
 * the handler in ResultPageHandler. It then calls PrepareQuery on that first call or whenever a
 * next-rows link is present. A SinkException from PrepareQuery removes the stored iterator before
 * being rethrown, so the next request starts over.
 */
using System;
using dlb211e;
using dlb235f;
namespace QueryEngine
{
	internal class PagedQueryHandler : ICommand
	{
		public String ms()
		{
			String i = null;
			return i;
		}
		
		public void oz(RequestContext2 k)
		{
			RequestContext g = new RequestContext(k);
			HandlerRegistry s = FeatureSwitches.M();
			HandlerBase u = s.IK(g.GetConnection(), g.GetQuery(), g);
			if(u.CanHandle(g))
			{
				RunPaged(g, u);
			}
			else
			{
				u.ExecuteQuery(g.GetConnection(), g.GetQuery(), g);
			}
		}
		
		private void RunPaged(RequestContext k, HandlerBase r)
		{
			StateStore i = ColumnBinder.xr(k.GetRequest());
			IteratorState r_A = (IteratorState) i.sN("iterator");
			bool created = r_A == null;
			if(created)
			{
				r_A = new IteratorState();
				r_A.v = k.GetRequest().Hl(new PagedQueryHandler.ResultPageHandler(r), k.GetRequest().Nm());
				r_A.v.eU(5);
				r_A.v.Nj(k.GetConnection().Gj("Timeout", 120));
				ColumnBinder.xr(k.GetRequest()).ID("iterator", r_A);
			}
			if(created || !StringUtil.yv(k.GetNextRowsLink()))
			{
				try
				{
					r.PrepareQuery(r_A.v, k);
				}
				catch(SinkException)
				{
					i.sU("iterator");
					throw ;
				}
			}
		}

		public PagedQueryHandler()
		{
		}

		/// <summary>
		/// Wraps a handler so that each call to oz runs the handler's ExecuteQuery with a
		/// RequestContext built from that call's request.
		/// </summary>
		sealed public class ResultPageHandler:ICommand
		{
			public ResultPageHandler(HandlerBase E)
			{
				this.handler = E;
			}
			public String ms()
			{
				String i = null;
				return i;
			}
			
			public void oz(RequestContext2 k)
			{
				RequestContext g = new RequestContext(k);
				handler.ExecuteQuery(g.GetConnection(), g.GetQuery(), g);
			}
			private HandlerBase handler;
		}
	}
}
