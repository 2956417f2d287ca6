/*
 * Base for reply parsers: Feed takes raw reply bytes chunk by chunk, and parsed rows go to
 * batchTarget.
 */
namespace DataProvider
{
	internal abstract class ResponseFeeder
	{
		protected internal readonly IMessageQueue batchTarget;
		protected internal readonly ConnectionSettings context;

		public abstract void Feed (byte[] buffer, int offset, int count);

		protected internal ResponseFeeder (ConnectionSettings context, IMessageQueue batchTarget)
		{
			this.batchTarget = batchTarget;
			this.context = context;
		}
	}
}
