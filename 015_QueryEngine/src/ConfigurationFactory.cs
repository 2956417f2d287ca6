/*
 * Wraps a new ResultRecord in a BagAdapter, calls e(true) on it and returns it.
 */
namespace QueryEngine
{
	class ConfigurationFactory
	{
		public static IEntry CreateSession()
		{
			ResultRecord connection = new ResultRecord();

			BagAdapter statement = new BagAdapter(connection);
			statement.e(true);
			return statement;
		}
	}
}
