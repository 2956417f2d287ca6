/*
 * Resolves a column, addressed by catalog, schema and table, through a primary or a secondary
 * lookup.
 */
namespace QueryEngine {
	internal interface IReferenceResolver {
		object ResolvePrimary(string catalog, string schema, string table, string column);
		object ResolveSecondary(string catalog, string schema, string table, string column);
	}
}
