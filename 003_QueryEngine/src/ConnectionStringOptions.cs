/*
 * Declares an empty options type with only a default constructor.
 */
namespace QueryEngine
{
	internal class ConnectionStringOptions
	{
		public ConnectionStringOptions()
		{
		}
	}
}
