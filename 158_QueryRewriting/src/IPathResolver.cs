/*
 * Resolves a catalog, schema and name, against a connection and table, into strings.
 */
namespace QueryRewriting {
	internal interface IPathResolver
	{
		string[] Resolve(DataConnection connection, DbObject table, string catalog, string schema, string name);
	}
}
