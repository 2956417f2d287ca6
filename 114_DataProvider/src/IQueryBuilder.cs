/*
 * Builds a StatementBase from a connection, int options and command text.
 */
namespace DataProvider
{
	internal interface IQueryBuilder
	{
		StatementBase Build(MongoConnection connection, int options, string commandText);
	}
}
