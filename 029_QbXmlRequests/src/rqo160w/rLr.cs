/*
 * Forwards error text, taken from an exception or given directly, with its level through the
 * shared context object.
 */
using System;
namespace rqo160w
{
	internal sealed class rLr : rLd
	{
		private rHC context;
		public rLr(rHC context)
		{
			this.context = context;
		}
		public void ME(Exception exception)
		{
			this.dx("error", exception.Message);
		}
		public void ME(string message)
		{
			this.dx("error", message);
		}
		public void dx(string level, string message)
		{
			// A null context value becomes an empty string.
			this.context.q.r((this.context.cvu.y == null) ? "" : this.context.cvu.y, level, message);
		}
	}
}
