/*
 * Base type whose virtual Initialize takes a connection and does nothing by default.
 */
namespace DataProvider
{
	internal class ProviderBase
	{
		public virtual void Initialize(MongoConnection connection)
		{
		}
	}
}
