/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace EvdeFen.ODBC.Workday
{
	internal class QueryProcessor
	{
	}
}
