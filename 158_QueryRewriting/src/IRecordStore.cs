/*
 * Get and set pair for a ConfigReader connection.
 */
namespace QueryRewriting {
	internal interface IRecordStore
	{
		void SetConnection(ConfigReader reader);

		ConfigReader GetConnection();
	}
}
