/*
 * Base handler whose PrepareQuery does nothing and whose CanHandle returns false; subclasses
 * supply ExecuteQuery.
 */
using dlb211e;
namespace QueryEngine
{
	internal abstract class QueryHandlerBase : HandlerBase
	{
		
		public abstract void ExecuteQuery(DataConnection p,SqlText v, RequestContext p_RB);
		
		public void PrepareQuery(IItemSource v, RequestContext X)
		{
		}
		
		public bool CanHandle(RequestContext X)
		{
			bool i = false;
			return i;
		}
		protected QueryHandlerBase()
		{
		}
	}
}
