/*
 * Wraps caller state in a context whose handlers are new DefaultContextHandler instances bound to
 * it.
 */
namespace ConcurDriver
{
	internal sealed class DefaultContext : ContextBase
	{
		public DefaultContext(object state) : base(null, state)
		{
		}
	#region (Overrides)

		protected internal override ContextHandler CreateHandler()
		{
			// Each call makes a fresh handler, passing false and this context.
			ContextHandler handler = new DefaultContextHandler(false, this);
			return handler;
		}
	#endregion
	}
}
