/*
 * Marks each filtered response as cached through a decorator and hands it to the next operation
 * provider; with no next provider, the filter does nothing.
 */
namespace GmailConnector
{
	internal sealed class ChainedCacheFilter : IResponseFilter
	{
		
		private IOperationProvider next = null;
		
		public ChainedCacheFilter(IOperationProvider next)
		{
			this.next = next;
		} // end of constructor
		
		
		public void ApplyFilter(Context context, Response response)
		{
			bool missing = next == null;
			if (! missing) {
				ResponseDecorator decorator = new ResponseDecorator(response);
				decorator.SetCached(true);
				next.Process(decorator);
			}
		} // end of method ApplyFilter
	}
}
