/*
 * Declares query runs by name and text, optionally with QueryOptions. Both return an
 * IConnectionHost, the same type ApplyQueryResult accepts.
 */
namespace QueryRewriting
{
	internal interface IQueryRunner
	{
		IConnectionHost RunQuery(string name, string text);

		IConnectionHost RunQueryWithOptions(string name, string text, QueryOptions options);

		void ApplyQueryResult(IConnectionHost host);

		void RunQueryByName(string name);

		void ResetQuery();
	}
}
