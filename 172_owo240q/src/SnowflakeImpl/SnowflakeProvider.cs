/*
 * Builds a new session tied to this provider each time one is requested.
 */
namespace SnowflakeImpl
{
	internal sealed class SnowflakeProvider : ProviderBase
	{
		public SnowflakeProvider(object settings) : base(null, settings)
		{
		}
		protected internal override ProviderSession CreateSession()
		{
			// No session is cached, so every call returns a separate instance.
			ProviderSession session = new SnowflakeSession(false, (ProviderBase)this);
			return session;
		}
	}
}
